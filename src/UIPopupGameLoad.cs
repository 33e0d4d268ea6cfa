/*
 * Loading popup that shows either a plain progress icon or a bundle download bar with rotating
 * game tips. SetTipPopup switches between the two; turning tips on loads the tip list, wires
 * background taps and shows the first tip at once. Tips come from a shuffled copy that is drained
 * before being refilled, so no tip repeats until all have appeared. A tip changes every 5 seconds
 * or on tap, and each change restarts the timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPopupGameLoad : UIPopupBase 
{
	UIProgressBar ui_progress;
	
	GameObject ui_progress_icon;
	UILabel ui_count;
	
	GameObject ui_gametip_obj;
	UILabel ui_gametip;

	[SerializeField]
	List<ExportGameTip> gameTipList;

	[SerializeField]
	List<ExportGameTip> gameTipRandom = new List<ExportGameTip>();

	int bundleMaxCount;

	Coroutine gameTipRoutine;

	public float progress
	{
		get
		{
			return ui_progress.value;
		}
		set
		{
			ui_progress.value = value;
		}
	}
	
	protected override void OnAwake()
	{
		bundleMaxCount = Singleton<DataManager>.Instance.allBundleCount;
		
		
		Transform trans = transform;
		ui_progress_icon = trans.FindChild("ui_progress_icon").gameObject;
		ui_progress = trans.FindChild("ui_progress").GetComponent<UIProgressBar>();
		ui_count = trans.FindChild("ui_progress/ui_count").GetComponent<UILabel>();
		
		ui_gametip_obj = trans.FindChild("ui_gametip").gameObject;
		ui_gametip = ui_gametip_obj.GetComponent<UILabel>();
		progress = 0;
		ui_count.text = null;
	}
	
	protected override void OnStart()
	{

		SetTipPopup = false;
	}

	public override bool OnKeyBack()
	{

		return true;
	}

	public bool SetTipPopup{

		set{
			ui_progress_icon.SetActive(!value);
			ui_progress.gameObject.SetActive(value);
			ui_count.gameObject.SetActive(value);
			ui_gametip_obj.SetActive(value);
			
			if(value)
			{
				onClickBackground = OnClickBackground;
				gameTipList = Singleton<AppManager>.Instance.GetSystemGameTipList();
				OnClickBackground();
			}
			else
			{
				onClickBackground = null;
			}
		}
	}

	void OnClickBackground()
	{
		if(gameTipList == null || gameTipList.Count == 0)
		{
			return;
		}

		// The copy is refilled and reshuffled only once it is empty.
		if(gameTipRandom.Count == 0)
		{
			gameTipRandom.AddRange(gameTipList);
			gameTipRandom.Shuffle();
		}

		ui_gametip.text = gameTipRandom[0].Text;
		gameTipRandom.RemoveAt(0);

		if(gameTipRoutine != null)
		{
			StopCoroutine(gameTipRoutine);
		}

		gameTipRoutine = StartCoroutine(GameTipWaitCoroutine());
	}

	IEnumerator GameTipWaitCoroutine()
	{
		yield return new WaitForSeconds(5f);
		OnClickBackground();
	}

	public void SetDownloadCount(int current)
	{
		// Example: 3 of 12 bundles shows "3 / 12" with the count in NGUI colour markup and sets
		// progress to 0.25.
		ui_count.text = string.Format("[c][00C0FFFF]{0}[-][/c] / {1}", current, bundleMaxCount);
		progress = (float)current / (float)bundleMaxCount;
	}
}
