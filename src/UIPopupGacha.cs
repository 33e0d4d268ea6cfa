/*
 * Plays the gacha gate animation before showing the pulled characters. The caller fills the result
 * list, then start-up picks the highest grade and may set a reversal, and swipe gestures scrub the
 * Animator through its Speed parameter. The public colour and mark methods switch door, tunnel and
 * full-mark child objects to match productionGrade. A reversal lowers that grade by one, and
 * ReversalUnitColor raises it again. The skip button hands the list and VIP points to the
 * illustration popup and closes this one. Gacha music plays while the popup exists, and main music
 * is restored when it is destroyed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIPopupGacha : UIPopupBase
{
	/// <summary>
	/// Percent chance of a reversal: Random.Range(1, 101) yields 1 to 100 and values 1 to 30 pass,
	/// so 30 of 100.
	/// </summary>
	public const int ReversalRate = 30;

	bool primium;

	private int vip_point_gacha;
	private int vip_point_retake;

	public bool Primium { set { primium = value; } get { return primium; } }
	
	public UIGNBGacha.GachaType Gacha_Type { get; set; } 
	
	private Animator gachaAni;
	
	private Transform trans;
	
	private Transform lighting_door_01;
	private Transform lighting_door_02;
	
	private Transform tunnel_scene_01;
	private Transform tunnel_scene_02;

	List<UserCharacter> gachaList;
	CharacterGrade productionGrade;
	
	private UIEventListener UserInteraction;
	
	private Coroutine AniReverse;
	
	
	protected override void OnAwake()
	{		
		trans = transform;
		gachaAni = trans.GetComponent<Animator>();
		
		lighting_door_01 = trans.FindChild ("gate/lighting_door_01");
		lighting_door_02 = trans.FindChild ("gate/lighting_door_02");
		
		tunnel_scene_01 = trans.FindChild("tunnel_scene/tunnel_scene_01");
		tunnel_scene_02 = trans.FindChild ("tunnel_scene/tunnel_scene_02");

		UserInteraction = UIEventListener.Get(trans.FindChild("UserInteraction").gameObject);
		
		UserInteraction.onPress = OnTouchPress;
		UserInteraction.onDrag = OnTouchDrag;
		UserInteraction.onDragEnd = OnTouchDragEnd;
		
		Singleton<FGSoundManager>.Instance.StopAll();
		Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_GACHA, true, 0.7f);

		FGEventListener.Get(trans.FindChild("skip").gameObject).onClick = GachaIllustPopup;
	}

	/// <summary>
	/// OnTouchDrag leaves deltaY equal to the Speed it set, so while the finger is down Speed is
	/// reset to zero after each frame's input. A drag's speed does not carry on by itself once drag
	/// events stop.
	/// </summary>
	private void LateUpdate()
	{
		if(deltaY == gachaAni.GetFloat("Speed")
		   && gachaAni.GetBool("Press"))
		{
			gachaAni.SetFloat("Speed", 0);
		}
	}

	protected override void OnStart()
	{
		gachaAni.SetBool("Primium", Primium);
		SelectProductionUnit();
	}

	public override bool OnKeyBack()
	{

		return true;
	}
	
	protected override void OnDestoryPopup()
	{
		Singleton<FGSoundManager>.Instance.StopAll();
		Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 0.7f);
	}
	
	public void SetTunnelColor()
	{
		string color = productionGrade.ToString().ToLower();
		
		// SSR has no tunnel objects of its own and reuses the SR ones.
		if(productionGrade == CharacterGrade.SSR)
		{
			color = CharacterGrade.SR.ToString().ToLower();
		}
		
		tunnel_scene_01.FindChild(
			"tunnel_scene_01_bg/tunnel_scene_01_"+color).gameObject.SetActive(true);

		tunnel_scene_02.FindChild(
			"tunnel_scene_02_bg/tunnel_scene_02_"+color).gameObject.SetActive(true);
	}

	/// <summary>
	/// Name of the last door child switched on; ResultUnitColor uses it to hide that pair before
	/// showing the final grade.
	/// </summary>
	private string targetGrade;

	/// <summary>
	/// Hides the door children for the current grade, raises productionGrade by one and shows that
	/// grade's children. Names are the door name plus "_" and the lowercase grade, e.g.
	/// lighting_door_01_sr, and the second door's name comes from replacing "01" with "02".
	/// </summary>
	public void ReversalUnitColor()
	{
		string color = "_"+productionGrade.ToString().ToLower();
		targetGrade = lighting_door_01.name + color;
		lighting_door_01.FindChild(targetGrade).gameObject.SetActive(false);

		targetGrade = targetGrade.Replace("01", "02");
		lighting_door_02.FindChild(targetGrade).gameObject.SetActive(false);

		productionGrade++;

		color = "_"+productionGrade.ToString().ToLower();
		targetGrade = lighting_door_01.name + color;
		lighting_door_01.FindChild(targetGrade).gameObject.SetActive(true);
		
		targetGrade = targetGrade.Replace("01", "02");
		lighting_door_02.FindChild(targetGrade).gameObject.SetActive(true);

	}

	public void ResultUnitColor()
	{
		// After a reversal targetGrade holds the second door's name, so that child is hidden first
		// and "02" is swapped back to reach the first door's child.
		if(targetGrade != null)
		{
			lighting_door_02.FindChild(targetGrade).gameObject.SetActive(false);
			targetGrade = targetGrade.Replace("02", "01");
			lighting_door_01.FindChild(targetGrade).gameObject.SetActive(false);
		}

		targetGrade = lighting_door_01.name +"_"+ productionGrade.ToString().ToLower();
		lighting_door_01.FindChild(targetGrade).gameObject.SetActive(true);
		targetGrade = targetGrade.Replace("01", "02");
		lighting_door_02.FindChild(targetGrade).gameObject.SetActive(true);
	}

	public void FullMarkCheck()
	{
		// The full mark appears only for exactly ten results.
		if(gachaList.Count == 10)
		{
			trans.FindChild("gate/full_marks/full_mark").gameObject.SetActive(true);
		}
	}

	void OnClickButtonPress()
	{
		gachaAni.SetBool("Press", true);
	}
	
	void OnClickButtonRelease()
	{
		trans.FindChild("gacha_button").GetComponent<Collider2D>().enabled = false;
		gachaAni.SetBool("Press", false);
	}

	public void GachaIllustPopup ()
	{
		StartCoroutine (PopupChange());
	}

	/// <summary>
	/// PopupGachaResult yields once, so this popup closes one frame after the illustration popup is
	/// pushed.
	/// </summary>
	IEnumerator PopupChange (){

		yield return StartCoroutine(PopupGachaResult(gachaList, vip_point_gacha, vip_point_retake));

		OnPopupCancel();
	}

	/// <summary>
	/// Must run before OnStart, which reads gachaList[0] and throws on an empty or missing list.
	/// </summary>
	public void SetGachaList(List<UserCharacter> list, int vpoint_gacha = 0, int vpoint_retake = 0)
	{
		gachaList = list;
		vip_point_gacha = vpoint_gacha;
		vip_point_retake = vpoint_retake;
	}
	
	/// <summary>
	/// Scans for the highest grade and keeps productionGrade equal to it. Example: R, SR, R gives
	/// SR.
	/// </summary>
	void SelectProductionUnit()
	{
		CharacterGrade grade = gachaList[0].grade;
		productionGrade = gachaList[0].grade;
						
		if(gachaList.Count > 1)
		{
			for(int i = 1; i < gachaList.Count; i++)
			{
				if(grade < gachaList[i].grade)
				{
					grade = gachaList[i].grade;
					productionGrade = gachaList[i].grade;
				}
			}
		}

		// An N top grade or a VIP gacha never reverses.
		if(grade == CharacterGrade.N
		   		|| Gacha_Type == UIGNBGacha.GachaType.VIP)
		{
			gachaAni.SetBool("Reversal", false);
			return;
		}

		int reversalProb = UnityEngine.Random.Range(1, 101);
		
		if(reversalProb <= ReversalRate 
		   && !Singleton<DataManager>.Instance.IsTutorialMode)
		{
			// Premium pulls whose best is R do not reverse; otherwise productionGrade drops one
			// step so the gate first shows a lower grade.
			if(Primium && productionGrade == CharacterGrade.R)
			{
				gachaAni.SetBool("Reversal", false);
			}
			else
			{
				gachaAni.SetBool("Reversal", true);
				productionGrade--;
			}
		}
		else 
		{
			gachaAni.SetBool("Reversal", false);
		}

	}

	float deltaY = 0;
	/// <summary>
	/// Pressing freezes the clip at its current point. Releasing before 20% of the clip snaps back
	/// to the idle state for the gacha type. Later releases lock input and rewind at speed -10.
	/// </summary>
	void OnTouchPress(GameObject go, bool pressed)
	{
		if(pressed)
		{
			gachaAni.SetBool("Press", true);
			gachaAni.SetFloat("Speed", 0);
		}
		else			
		{
			if (gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.2)
			{
				gachaAni.SetBool("Press", false);
				deltaY = 0;
				gachaAni.SetFloat("Speed", 1);

				if(gachaAni.GetBool("Primium"))
				{
					gachaAni.Play("ui_gacha_premium_idle");
				}
				else
				{
					gachaAni.Play("ui_gacha_friend_idle");
				}			
				return;
			}

			UserInteraction.GetComponent<Collider2D>().enabled = false;
			gachaAni.SetFloat ("Speed", -10);
			
			// Press release and drag end can both fire, and this handle keeps a single rewind
			// running.
			if(AniReverse == null)
			{
				AniReverse = StartCoroutine(DragAniReverse());
			}
		}
	}

	/// <summary>
	/// Only downward drags advance the clip, at drag distance times (0.5 - progress) clamped to
	/// 0.1..1. Example: delta.y -4 at progress 0.3 gives 4 × 0.2 = 0.8. At 0.45 the factor clamps
	/// to 0.1, giving 0.4, so the pull slows past the middle.
	/// </summary>
	void OnTouchDrag(GameObject go, Vector2 delta)
	{
		if(delta.y < 0)
		{
			deltaY = Mathf.Abs(delta.y);
		
			float progress = gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime;
			
			if(progress < 1)
			{
				gachaAni.SetFloat("Speed", deltaY * Mathf.Clamp ((0.5f - progress), 0.1f, 1f));
			}
			else	
			{
				gachaAni.SetFloat("Speed", 0);
			}

		}
		else	
		{
			gachaAni.SetFloat("Speed", 0);
		}
		
		deltaY = gachaAni.GetFloat("Speed");
	}

	/// <summary>
	/// Same 20% threshold and rewind as releasing the press.
	/// </summary>
	void OnTouchDragEnd(GameObject go)
	{
		if (gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.2)
		{
			gachaAni.SetBool("Press", false);
			deltaY = 0;
			gachaAni.SetFloat("Speed", 1);

			if(gachaAni.GetBool("Primium"))
			{
				gachaAni.Play("ui_gacha_premium_idle");
			}
			else
			{
				gachaAni.Play("ui_gacha_friend_idle");
			}			
			return;
		}
	
		UserInteraction.GetComponent<Collider2D>().enabled = false;
		gachaAni.SetFloat ("Speed", -10);

		if(AniReverse == null)
		{
			AniReverse = StartCoroutine(DragAniReverse());
		}
	}
	
	/// <summary>
	/// Polls every 0.1 s until the rewound clip reaches its start, then resumes normal playback and
	/// clears the handle so a later rewind can start.
	/// </summary>
	IEnumerator DragAniReverse()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.1f);

			// 드래그 애니메이션이 초기화 됬으면.
			if(gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0)
			{
				gachaAni.SetFloat ("Speed", 1);
				gachaAni.SetBool("Press", false);
				AniReverse = null;
				break;
			}
		}
	}

	IEnumerator PopupGachaResult(List<UserCharacter> list, int vpoint_gacha = 0, int vpoint_retake = 0)
	{
		// Shows the illustration popup fully opaque without a tween and pops it when it reports a
		// result.
		UIPopupGachaIllust popup = (UIPopupGachaIllust)UIPopupBase.Push("ui_popup_gacha_illust");
		popup.BGAlpha = 1;
		popup.popupTween = UIPopupTween.None;
		popup.SetGachaList(list, vpoint_gacha, vpoint_retake);
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
		};
		
		yield return null;
	}
}
