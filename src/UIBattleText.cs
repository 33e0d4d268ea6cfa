/*
 * Shows battle messages as a short stack of labels. ShowText takes a hidden pooled object, and
 * Update slides each one in from the right, moves older ones upward, and fades them after a delay.
 * It then hides finished entries so the pool can reuse them. The pool and the visible list hold
 * the same Entry objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class UIBattleText:MonoBehaviour
{

	public GameObject textObject;

	Queue<String> textQueue	= new Queue<String>();

	List<UIBattleText.Entry> pool	= new List<UIBattleText.Entry>();
	List<UIBattleText.Entry> list	= new List<UIBattleText.Entry>();
	class Entry
	{

		public enum State
		{
			Enter,
			Wait,
			Exit,
			End,
		}
		
		public float		time;
		public State		state	;
		public GameObject	go		;
	};

	void Awake()
	{
		for(int i = 0;i < 4;i++)
		{
			Entry entry		= new Entry();
			entry.go		= NGUITools.AddChild(gameObject,textObject);
			entry.go.SetActive(false);
			pool.Add(entry);
		}
	}

	void Update()
	{
		float pos = 0f;
		// Entries with an index below Count - 3 are ended at once, so at most three stay visible;
		// with five shown, indexes 0 and 1 end this frame.
		int remove = list.Count - 3;
		for(int i=0; i<list.Count; i++)
		{
			// The newest entry is last and targets y 0, and each older one sits 30 higher; with
			// three shown, index 0 targets 60.
			pos = (list.Count - 1 - i) * 30;
			Entry e = list[i];
			if (e.state == Entry.State.Enter)
			{
				float x = 400;
				x = Mathf.Lerp(400,0, Mathf.Clamp(e.time,0,0.2f) / 0.2f);
				e.go.transform.localPosition = new Vector3(x, e.go.transform.localPosition.y,0);
				if(e.time >= 0.2f)
					e.state = Entry.State.Wait;
			}
			// 表示位置がposより下なら上へ寄せる
			if(e.go.transform.localPosition.y < pos)
			{
				// Moving halfway to the target each frame halves the remaining gap per frame.
				float y = Mathf.Lerp(e.go.transform.localPosition.y , pos,0.5f);
				e.go.transform.localPosition = new Vector3(e.go.transform.localPosition.x, y,0);
			}
			// 時間経過でExitステートへ移行
			if(e.time >= 2.5f)
				e.state = Entry.State.Exit;
			// 抜け出す
			if (e.state == Entry.State.Exit)
			{
				UIWidget widget = e.go.GetComponent<UIWidget>();
				// The fade runs from time 2.5 to 2.7, and the entry ends once alpha reaches 0.
				float fade = Mathf.Lerp(1, 0, Mathf.Clamp(e.time-2.5f,0,0.2f) / 0.2f);
				widget.alpha	= fade;
				if(fade == 0)
					e.state = Entry.State.End;
			}
			if(i < remove)
			{
				e.state	= Entry.State.End;
			}
			e.time	+= Time.deltaTime;
		}
		// 消えるべきStateで死んで貰う
		List<Entry> dies	= list.FindAll(delegate(Entry e)
		{
			return e.state == Entry.State.End;
		});
		for(int i = 0;i < dies.Count;i++)
		{
			var obs	= dies[i];
			obs.go.SetActive(false);
			list.Remove(obs);

		}
	}
	
	public void ShowText(String text, Color color)
	{
		Entry entry	= GetEntry();
		entry.go.SetActive(true);
		entry.go.GetComponentInChildren<UILabel>().text	= text;
		entry.go.GetComponentInChildren<UILabel>().color	= color;
		entry.go.transform.localPosition	= new Vector3(400,0);
		entry.time							= 0;
		entry.go.GetComponent<UIWidget>().alpha			= 1;
		entry.state							= Entry.State.Enter;
		list.Add(entry);
	}

	/// <summary>
	/// Reuses the first inactive pooled object, and adds a new one when every pooled object is
	/// active.
	/// </summary>
	Entry GetEntry()
	{
		Entry entry	= pool.Find(delegate(Entry x)
		{
			return !x.go.activeSelf;
		});
		if(entry == null)
		{
			entry		= new Entry();
			entry.go	= NGUITools.AddChild(gameObject,textObject);
			pool.Add(entry);
		}
		return entry;
	}

}
