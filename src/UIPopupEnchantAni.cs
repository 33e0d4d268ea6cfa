/*
 * Plays the enchant animation: material icons fly into one point and fade out, then the character
 * animator runs and a result effect appears. SetEnchantUnit supplies the base image, the icons and
 * the result state. OnStart launches PlayEnchantAniamtion, which reads unitMatList and resultState
 * only after its first 1.7 seconds of delay, so SetEnchantUnit must have run by then. The
 * animator's enabled flag is shared state: the coroutine turns it on and waits, and the animation
 * end event turns it off again. Afterwards the popup either shows a result banner and waits for a
 * background tap, or closes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

// 합성 애니메이션
public class UIPopupEnchantAni : UIPopupBase
{
	/// <summary>
	/// Filled in OnAwake with every child of "ui_group". Material icon i is parented under entry i.
	/// </summary>
	[SerializeField] List<Transform> inchantGruopList = new List<Transform>();
	/// <summary>
	/// Icon instances created by SetEnchantUnit. They are destroyed and rebuilt on every call, then
	/// tweened by the coroutine.
	/// </summary>
	[SerializeField] List<GameObject> unitMatList = new List<GameObject>();
	/// <summary>
	/// Hidden template cloned for each material icon. Its world position is also the point every
	/// icon flies to.
	/// </summary>
	private GameObject prefab_unit_icon;
	private UITexture 		unit_image;
	private Animator 		characterAnimator;
	private int starIndex;
	
	[SerializeField] private UserCharacter userChracter;
	private ResultState resultState;
	private Transform trans;
	/// <summary>
	/// Effect child shown under "enchant_material". It keeps the normal name unless ResultStateinit
	/// picks Great or Fantastic.
	/// </summary>
	private string ef_result_composite = "ef_result_composite_normal";
	private GameObject   ui_bg;
	/// <summary>
	/// When true, the coroutine does not close the popup in the no-result branch; AnimationEffect
	/// closes it instead.
	/// </summary>
	public bool EVOLUTION_ANI = false;
	/// <summary>
	/// Kept so the skip button can stop the sequence before it calls OnPopupOk on its own.
	/// </summary>
	private Coroutine PlayEnchantroutine;
	
	protected override void OnAwake()
	{
		trans = transform;
		ui_bg = trans.FindChild("ui_bg").gameObject;
		// The background stays untappable until the coroutine re-enables its collider after the
		// result is shown.
		ui_bg.GetComponent<Collider2D>().enabled = false;
		
		FGEventListener.Get(trans.FindChild("btn_skip").gameObject).onClick = OnClickBtnSkip;
		
		prefab_unit_icon = trans.FindChild("ui_unit_icon").gameObject;
		prefab_unit_icon.SetActive(false);
		
		unit_image = trans.FindChild("enchant_character/character/character_01/character_02").GetComponent<UITexture>();
		
		Transform group = trans.FindChild("ui_group");
		for (int i = 0; i < group.childCount; i++)
		{
			inchantGruopList.Add(group.GetChild(i));
		}

		characterAnimator = trans.FindChild("enchant_character").GetComponent<Animator>();
		// Disabled until the coroutine starts it; enabled then means the character animation is
		// still running.
		characterAnimator.enabled = false;
		
		AnimationEventTrigger eventTriggerWave = characterAnimator.GetComponent<AnimationEventTrigger>();
		// The end event disables the animator, which releases the wait loop in
		// PlayEnchantAniamtion.
		eventTriggerWave.onAnimationEnd.Add (new EventDelegate(OnEnchantEffectEnd));

		if(inchantGruopList != null)
		{
			starIndex = UnityEngine.Random.Range(0,inchantGruopList.Count);
		}
	}

	protected override void OnStart()
	{
		PlayEnchantroutine = StartCoroutine(PlayEnchantAniamtion());
	}
	
	void TestPlay()
	{
	}
	void OnClick()
	{
	}
	
	/// <summary>
	/// Matches against enum names exactly. For example, "Great" sets Great and the "greate" effect.
	/// Any other string, including other casing, gives None, and None makes the coroutine
	/// auto-close instead of waiting for a tap.
	/// </summary>
	void ResultStateinit(string _resultState)
	{
		if(_resultState == ResultState.Success.ToString())
		{
			resultState = ResultState.Success;
		}
		else if(_resultState == ResultState.Great.ToString())
		{
			resultState = ResultState.Great;
			ef_result_composite = "ef_result_composite_greate";
		}
		else if(_resultState == ResultState.Fantastic.ToString())
		{
			resultState = ResultState.Fantastic;
			ef_result_composite = "ef_result_composite_ultgreate";
		}
		else
		{
			resultState = ResultState.None;
		}

	}
	
	public void SetEnchantUnit(UserCharacter baseUnit, List<UserCharacter> matList, string _resultState = null)
	{
		userChracter  = baseUnit;
		// A null result string leaves resultState as it was (None unless set earlier).
		if(_resultState != null)
		{
			ResultStateinit(_resultState);
		}
		
		for(int i = 0; i < unitMatList.Count; i++)
		{
			// Old icons are destroyed first so repeated calls do not stack them.
			NGUITools.Destroy(unitMatList[i].gameObject);
		}
		unitMatList.Clear();

		

		if(userChracter != null)
		{
			unit_image.mainTexture = ResourceHelper.LoadCharacterImage(userChracter.resImage);
			unit_image.MakePixelPerfect();
			// Set after MakePixelPerfect, which resizes the widget to the texture's size.
			unit_image.transform.localScale = new Vector3(1.18f, 1.18f);
		}
		

		if(matList != null)
		{
			for (int i = 0; i < matList.Count; i++)
			{
				int groupIndex = GetIndexInchant(i); 
				GameObject unitIcon = NGUITools.AddChild(inchantGruopList[groupIndex].gameObject, prefab_unit_icon);
				// The index is zero-padded. Group 3 becomes "unit_icon_03", so the name sort below
				// keeps "unit_icon_10" after "unit_icon_09".
				unitIcon.name = string.Format("unit_icon_{0:00}",groupIndex);
				unitIcon.GetComponent<UITexture>().mainTexture = ResourceHelper.LoadCharacterIcon(matList[i].resIcon);
				unitIcon.SetActive(true);
				
				unitMatList.Add(unitIcon);
			}
			
			unitMatList.Sort(SortCompare);
		}
	}
	
	private int SortCompare(GameObject a, GameObject b)
	{
		return string.Compare(a.name, b.name);
	}
	
	private int GetIndexInchant(int matIndex)
	{
		// One-to-one mapping: material i goes into group i.
		return matIndex;
	}

	private IEnumerator PlayEnchantAniamtion()
	{
		yield return new WaitForSeconds(1.0f);

		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUILDUP_RESOURCES, 1f);
		// A world position, so icons under different groups all converge on the same spot.
		Vector3 targetPosition = prefab_unit_icon.transform.position;	
		yield return new WaitForSeconds(0.7f);
		
		float duration_delay = 1.0f;
		
		for (int i = 0; i < unitMatList.Count; i++)
		{
			GameObject unitIcon = unitMatList[i];
			Transform transUnit = unitIcon.transform;
			UIWidget widget   = unitIcon.GetComponent<UIWidget>();
			GameObject tail = NGUITools.AddChild(unitIcon, ResourceHelper.LoadFX("ef_particle_trail"));
			tail.SetActive(false);
			tail.transform.localPosition = Vector3.zero;
			tail.SetActive(true);
			
			// All icons start together. Each moves and shrinks to 0.7 over one second; the
			// completion callback gets the icon back through the params array and hides it.
			HOTween.To(transUnit, duration_delay, new TweenParms()
				.Prop("position", targetPosition)
				.Prop("localScale", new Vector3(0.7f, 0.7f))
				.OnComplete( (p_callbackData) => {
					var refTrans = (GameObject)((object[])p_callbackData.parms)[0];
					refTrans.SetActive(false);
				}, new object[]{unitIcon}));
			
			// The fade runs in parallel with the same duration, so each icon vanishes as it
			// arrives.
			HOTween.To(widget, duration_delay, new TweenParms()
			           .Prop("alpha",0.0f));
		}
		
		characterAnimator.enabled = true;
		// 1.0 / 2 - 0.2 = 0.3 seconds into the flight, the chosen result effect is switched on.
		yield return new WaitForSeconds(duration_delay/2  - 0.2f);
		trans.FindChild (string.Format("enchant_material/{0}", ef_result_composite)).gameObject.SetActive (true);
		
		
		// Waits frame by frame until OnEnchantEffectEnd disables the animator.
		while(characterAnimator.enabled)
			yield return null;

		if(resultState != ResultState.None)
		{
			ResultStateUISetting();
			
			// The tap handler is attached now, but the collider is enabled only one second later,
			// so an early tap does not close the banner.
			UIEventListener.Get (ui_bg).onClick = ClosePopup;

			yield return new WaitForSeconds(1.0f);
			ui_bg.GetComponent<Collider2D>().enabled = true;

		}
		else if(!EVOLUTION_ANI)
		{
			yield return new WaitForSeconds(1.0f);
			OnPopupOk();


		}
	}

	void OnClickBtnSkip()
	{	

		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		if(PlayEnchantroutine != null)
		{
			// Stopping the coroutine first prevents it from calling OnPopupOk a second time later.
			StopCoroutine(PlayEnchantroutine);
		}

		OnPopupOk();
	}

	void ClosePopup(GameObject obj)
	{
		OnPopupOk();
	}
	
	public void Img_ScaleControll()
	{
		characterAnimator.Play("enchant_character_01");
	}
	
	public void Img_ScaleFinish()
	{
		characterAnimator.CrossFade("enchant_character_02", 0.1f);
	}

	public void AnimationEffect()
	{

		trans.FindChild("Effect").gameObject.SetActive(true);
		ui_bg.transform.GetChild(0).gameObject.SetActive(false);
		ui_bg.GetComponent<UITexture>().enabled = true;
		// In evolution mode the popup closes here instead of in the coroutine.
		if(EVOLUTION_ANI)
		{
			OnPopupOk();	
		}
	}
	
	void ResultStateUISetting()
	{
		// The enum's integer value picks the child: a value of 2 selects "success/success_02".
		trans.FindChild(string.Format("success/success_{0:00}", (int)resultState)).gameObject.SetActive(true);
		trans.FindChild("success/ef_result_shine").gameObject.SetActive(true);
		
		if (userChracter.soundData != null)
		{
			string sound = userChracter.soundData.GetRandomUpgradeSound();
			if (sound != null)
			{
				Singleton<FGSoundManager>.Instance.PlayOneChanel(sound);
			}
		}
	}

	IEnumerator EnchantEffect(bool is_final) 
	{
		characterAnimator.enabled = true;
		
		if (is_final)
		{
			characterAnimator.Play("enchant_character_02"); 
		}
		else
		{
			characterAnimator.Play("unit_enchant_01");
		}
		
		// One frame is needed so the animator reports the newly played state before its length is
		// read.
		yield return null;
		
		AnimatorStateInfo currentState = characterAnimator.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForSeconds(currentState.length);
		
		characterAnimator.enabled = false;
	}	

	void OnEnchantEffectEnd()
	{
		characterAnimator.enabled = false;
	}
	
}
