/*
 * Collection menu layer that binds each numbered button to a handler by name and shows a badge
 * with the count of new novels. Only one button press is handled per layer instance; it either
 * loads another navigation layer or the prologue scene.
 */
using UnityEngine;
using System.Collections;
using SampleClassLibrary;
using Beebyte.Obfuscator;

public class UICollection : UIGNBLayer
{
	Transform trans;

	bool is_click;

	void Awake()
	{
		trans = transform;

		Transform btn_group = trans.FindChild("btn_group");
		{
			string num;
			for(int i=0; i<btn_group.childCount; i++)
			{
				// Child i maps to "btn_" plus i in two digits and to the handler with the same
				// suffix. For example, i = 3 gives btn_03 and OnClickButton03, so the children
				// must be named in that sequence.
				num = string.Format("{0:00}", i);

				Transform btn = btn_group.FindChild("btn_" + num);
	
				UIEventTrigger trigger = btn.gameObject.AddComponent<UIEventTrigger>();
				trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + num));
			}
		}
	}
	
	void Start()
	{
		CheckNovelCount();

		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_unit_book", GNBTitleType.SubTitle);
	}

	void CheckNovelCount()
	{
		UILabel txt_noti = trans.FindChild("noti_collection").GetComponent<UILabel>();
		int novelNewCount = Singleton<DataManager>.Instance.GetNovelNewCount();
		if (novelNewCount > 0)
		{
			txt_noti.gameObject.SetActive(true);
			txt_noti.text = string.Format("{0}", novelNewCount);
		}
		else
		{
			txt_noti.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reached only through the name string built in Awake, so its name must stay as it is.
	/// </summary>
	[SkipRename]
	void OnClickButton00()
	{
		// The first handled press sets is_click and nothing here clears it, which stops a double
		// tap from starting two loads.
		if (is_click) return;
		
		is_click = true;
		
		ClickSound();
		
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UnitBook);
	}

	[SkipRename]
	void OnClickButton01()
	{
		if (is_click) return;
		
		is_click = true;
		
		ClickSound();
		
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_TeamEmblem);
	}

	[SkipRename]
	void OnClickButton02()
	{
		if (is_click) return;
		
		is_click = true;
		
		ClickSound();
		
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MiniNovel);
		AppManager.OnEventButtonUI(ButtonEvent.MINI_NOVEL.ToString());
	}

	[SkipRename]
	void OnClickButton03()
	{
		if (is_click) return;
		
		is_click = true;
		
		Singleton<FGSoundManager>.Instance.StopAll();

		ClickSound();

		StartCoroutine(LoadScenePrologue());
	}

	void ClickSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
	}

	/// <summary>
	/// Holds activation until the load reaches 0.9 progress and at least 0.35 s of unscaled time
	/// has passed. For example, a load ready after 0.1 s waits 0.25 s more.
	/// </summary>
	IEnumerator LoadScenePrologue()
	{
		float delta_time = 0;
		
		MainGNBScene.loadGNBLayer = GNBLayerMode.Unit_Collection;
		
		AsyncOperation async = SceneHelper.LoadSceneAsync(SceneMode.Prologue);
		async.allowSceneActivation = false;
		
		while (async.progress < 0.9f)
		{
			delta_time += Time.unscaledDeltaTime;
			
			yield return null;
		}
		
		while (delta_time < 0.35f)
		{
			delta_time += Time.unscaledDeltaTime;
			
			yield return null;
		}
		
		async.allowSceneActivation = true;
	}
}
