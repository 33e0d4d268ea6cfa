/*
 * Plays a language-specific prologue animation, then moves to the MainGNB scene. OnAwake picks a
 * prologue prefab by language, adds it under this object, assigns its background and character
 * textures, and enters NormalState. Tapping skip or reaching the animation's end switches to
 * LoadMainGNBSceneState. That state's enter coroutine fades the skip image in and the audio out
 * over one second, then loads MainGNB. OnDestroy unloads the prefab by the name kept in
 * prologue_string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Beebyte.Obfuscator;

public class PrologueScene : StateMachineBase
{
	[SkipAttribute]
	enum PrologueState
	{
		NormalState,
		SkipState,
		LoadMainGNBSceneState,
	}
	
	Transform trans;
	
	/// <summary>
	/// Holds the prefab name used both to load the prologue in OnAwake and to unload it in
	/// OnDestroy.
	/// </summary>
	string prologue_string;
	
	protected override void OnAwake()
	{
		// Languages without a case get the English prefab; China and Taiwan share one prefab.
		switch((LanguageCode)AppManager.LanguageType)
		{
		case LanguageCode.Korea:
			prologue_string="ui_prologue_kr";
			break;
		case LanguageCode.China:
		case LanguageCode.Taiwan:
			prologue_string="ui_prologue_tw";
			break;
		case LanguageCode.Thailand:
			prologue_string="ui_prologue_th";
			break;
		default:
			prologue_string="ui_prologue_en";
			break;
		}
		
		
		GameObject obj = NGUITools.AddChild(this.gameObject, ResourceHelper.LoadPrologue(prologue_string));
		trans=obj.transform;
		
		GameObject skip_btn = trans.FindChild("skip_object/btn_skip").gameObject;
		FGEventListener.Get(skip_btn).onClick = () =>{
			// Turning off the collider first keeps repeated taps from entering the load state
			// again.
			skip_btn.GetComponent<BoxCollider2D>().enabled =false;
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH,1f);
			
			CurrentState=PrologueState.LoadMainGNBSceneState;
			
			Singleton<NativeManager>.Instance.ADBrixFirstTimeExperience(ADBrixEvent.PROLOGUE_COMPLETE);
		};
		
		AnimationEventTrigger etrigger = trans.GetComponent<AnimationEventTrigger>();
		etrigger.onAnimationEnd.Add(new EventDelegate(delegate(){
			// The skip button is also disabled here, so a tap after the animation ends cannot
			// start the transition a second time.
			skip_btn.GetComponent<BoxCollider2D>().enabled =false;
			CurrentState=PrologueState.LoadMainGNBSceneState;
		}));

		UITexture from = trans.FindChild("scene_02/ui_prologue_bg_02").GetComponent<UITexture>();
		from.mainTexture=ResourceHelper.LoadStageImage("bg_tokyogate_01");

		from = trans.FindChild("scene_03/ui_prologue_bg_03").GetComponent<UITexture>();
		from.mainTexture=ResourceHelper.LoadStageImage("bg_shibuya_01");

		from = trans.FindChild("scene_04/ui_prologue_bg_03").GetComponent<UITexture>();
		from.mainTexture=ResourceHelper.LoadStageImage("bg_tokyodome_01");

		from = trans.FindChild("scene_05/ui_prologue_bg_04").GetComponent<UITexture>();
		from.mainTexture=ResourceHelper.LoadStageImage("bg_arttheater_01");
		
		from = trans.FindChild("scene_object/character_img_01").GetComponent<UITexture>();
		from.mainTexture=ResourceHelper.LoadCutsceneImage("cutsc_10230003");
		
		from = trans.FindChild("scene_object/character_img_02").GetComponent<UITexture>();
		from.mainTexture=ResourceHelper.LoadCutsceneImage("cutsc_10730015");

		from = trans.FindChild("scene_object/character_img_03").GetComponent<UITexture>();
		from.mainTexture=ResourceHelper.LoadCutsceneImage("cutsc_18020046");
		
		// NormalStateEnter does nothing; until a skip or the end event, the prefab plays on its
		// own.
		CurrentState=PrologueState.NormalState;
	}
	
	void OnDestroy()
	{
		// Releases the prefab loaded in OnAwake, using the same name.
		ResourceHelper.UnLoadPrefab(prologue_string);
	}
	
	[SkipRename]
	IEnumerator NormalStateEnter()
	{
		yield break;
	}
	
	[SkipRename]
	IEnumerator SkipStateEnter()
	{
		yield break;
	}
	
	[SkipRename]
	IEnumerator SkipStateExit()
	{
		yield break;
	}
	
	[SkipRename]
	IEnumerator LoadMainGNBSceneStateEnter()
	{
		NativeManager nativeManagerBase = Singleton<NativeManager>.Instance;
		nativeManagerBase.ADBrixFirstTimeExperience(ADBrixEvent.PROLOGUE_COMPLETE);
		nativeManagerBase.ADBrixRetention(ADBrixEvent.PROLOGUE_COMPLETE);
		
		// Stops every running tween so that none is still playing when the scene changes.
		HOTween.Kill();
		float fadeTime = 1f;
		UIWidgetAlpha skip_img = trans.FindChild("skip_object/skip_img").GetComponent<UIWidgetAlpha>();
		// The skip image's alpha goes to 1 over fadeTime. Only when that finishes are all sounds
		// stopped and MainGNB loaded, so the load waits about one second.
		HOTween.To(skip_img, fadeTime, 
		           new TweenParms()
		           .Prop("alpha", 1f)
		           .OnComplete(delegate(){
			Singleton<FGSoundManager>.Instance.StopAll();
			SceneHelper.LoadScene(SceneMode.MainGNB);
		}));		
		// Uses the same fadeTime, so the audio fade ends together with the image fade.
		Singleton<FGSoundManager>.Instance.FadeAllAudioSource(fadeTime);
		
		yield break;
	}
	
}
