/*
 * Shows the login attendance reward board: up to ten reward slots, the event title, the number of
 * completed days and a stamp on each completed day. The event comes from
 * AppManager.AttendanceEvent, and the day of year of its regdate is kept in encrypted player prefs
 * as LastAttendanceDay. IsAttendance compares the two to tell whether this is the first showing
 * for that date, which decides whether today's stamp is animated. Start reads IsAttendance before
 * saving the new day, then fills the title, slots and stamps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPopupAttendance : UIPopupBase {
	/// <summary>
	/// Cached widgets of one reward slot under rewards/itemN.
	/// </summary>
	class AttendanceItem
	{
		public UISprite icon;
		public GameObject attendance_check;
		public UILabel ui_name;
		public UILabel count;
		public TweenRotation bg_light;
		public GameObject tomorrow;
	}

	private UILabel title;
	private UILabel period;
	private UILabel day;
	private List<AttendanceItem> attendanceList;
	private AppManager appManager;
	private ApiAttendanceEvent attendanceEventData;

	/// <summary>
	/// Set in Start from IsAttendance; true makes SetStempIcon animate the stamp on today's slot.
	/// </summary>
	private bool IS_STEMP_ANI = false;

	public static int LastAttendanceDay
	{
		get
		{
			// Returns 0 when the key is missing, empty or not an integer, since TryParse leaves 0
			// on failure.
			int lastDay = 0;
			
			if (lastDay == 0)
			{
				string prefKey = AppManager.GetPlayerPrefsCrypt("AttendanceInfo");
				if (string.IsNullOrEmpty(prefKey) == false)
				{		
					int.TryParse(prefKey, out lastDay);
				}
			}
			
			return lastDay;
		}
		set
		{
			// Negative values are stored as 0.
			int curDay = Mathf.Max(0, value);
			
			AppManager.SetPlayerPrefsCrypt("AttendanceInfo", curDay.ToString());
		}
	}

	public static bool IsAttendance {
		get {
			ApiAttendanceEvent attendance = Singleton<AppManager>.Instance.AttendanceEvent;
			
			// True when an event exists and its day of year differs from the stored one, e.g.
			// regdate day 45 against stored 44; false when there is no event.
			if (attendance != null && attendance.regdate.DayOfYear != LastAttendanceDay) {
				return true;
			}
			return false;
		}
	}

	public static UIPopupAttendance ShowPopupAttendance ()
	{
		UIPopupAttendance popup = UIPopupBase.Push ("ui_popup_attendance") as UIPopupAttendance;
		// Any popup message simply pops this popup.
		popup.onPopupMessage = (UIPopupBase popupbase) => {
			UIPopupBase.Pop (popupbase);
		};

		return popup;
	}
	
	private void Awake()
	{
		Transform trans = this.transform;
		appManager = Singleton<AppManager>.Instance;
		attendanceEventData = Singleton<AppManager>.Instance.AttendanceEvent;

		title = trans.FindChild("title").GetComponent<UILabel>();
		period = trans.FindChild("period").GetComponent<UILabel>();
		day = trans.FindChild ("day").GetComponent<UILabel>();

		attendanceList = new List<AttendanceItem> ();
		// Builds ten slots, item0 to item9. The first Format keeps {0} as a placeholder, so for i
		// 3 nodeFormat is rewards/item3/{0}, and the second Format adds the child name.
		for (int i = 0; i < 10; i++)
		{
			string nodeFormat = string.Format ("rewards/item{0}/{1}", i,"{0}");

			AttendanceItem item = new AttendanceItem ();
			item.icon = trans.FindChild (string.Format(nodeFormat,"icon")).GetComponent<UISprite> ();
			item.attendance_check = trans.FindChild (string.Format(nodeFormat,"attendance_check")).gameObject;
			item.ui_name = trans.FindChild (string.Format(nodeFormat,"name")).GetComponent<UILabel> ();
			item.count = trans.FindChild (string.Format(nodeFormat,"count")).GetComponent<UILabel> ();
			item.bg_light = trans.FindChild (string.Format(nodeFormat,"bg/bg_light")).GetComponent<TweenRotation> ();
			item.tomorrow = trans.FindChild(string.Format(nodeFormat,"tomorrow")).gameObject;

			attendanceList.Add(item);
		}

		UIEventListener.Get (trans.FindChild ("btn_ok").gameObject).onClick = OnClickBtnOk;
	}

	private void OnClickBtnOk (GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		OnPopupOk();
	}
	
	private void Start()
	{
		// Must be read before LastAttendanceDay is overwritten below, or it would compare the
		// event against its own day and the stamp animation would never play.
		IS_STEMP_ANI = UIPopupAttendance.IsAttendance;

		if (attendanceEventData != null)
		{
			// Records this event date so later openings on the same date skip the animation.
			LastAttendanceDay = attendanceEventData.regdate.DayOfYear;
			
			SetTitle ();
			SetAttendanceInfo ();
			StartCoroutine (SetStempIcon ());
		}
	}

	private void SetTitle ()
	{
		ApiAttendance info = attendanceEventData.attendance;
		if (info != null)
		{
			title.text = info.title;
			day.text = attendanceEventData.complete_count.ToString ();
		}
	}

	private void SetAttendanceInfo ()
	{
		// Slot i shows reward i; the loop stops at the end of the reward array, and rewards beyond
		// the ten slots are not shown.
		for (int i = 0; i < attendanceList.Count; i++) {
			if (attendanceEventData == null || attendanceEventData.reward == null || attendanceEventData.reward.Length < i) {
				continue;
			}

			if (attendanceEventData.reward.Length <= i) {
				break;
			}

			// name
			attendanceList [i].ui_name.text = attendanceEventData.reward [i].days_comment;

			// count
			attendanceList [i].count.text = string.Format ("x{0}",
			                                               attendanceEventData.reward [i].days_reward_value);

			// icon
			switch ((RewardType)attendanceEventData.reward [i].days_reward_type) {
			case RewardType.CRYSTAL:
				attendanceList [i].icon.spriteName = "icon_crystal";
				attendanceList [i].icon.MakePixelPerfect ();
				break;
			case RewardType.GOLD:
				attendanceList [i].icon.spriteName = "icon_gold_l";
				attendanceList [i].icon.MakePixelPerfect ();
				break;
			case RewardType.FRIENDPOINT:
				attendanceList [i].icon.spriteName = "icon_f-point";
				attendanceList [i].icon.MakePixelPerfect ();
				break;
			case RewardType.AP:
				attendanceList [i].icon.spriteName = "icon_ap";
				attendanceList [i].icon.MakePixelPerfect ();
				break;
			case RewardType.Gacha:
				attendanceList [i].icon.spriteName = "gnb_botton_icon_gatcha";
				attendanceList [i].icon.MakePixelPerfect ();
				break;
			default :
				// Other ids are a unit tag, shown as a grade icon, or a unit id, shown as a unit
				// slot. Tag grades come from the id's second and third decimal digits: 1350 gives
				// 3 and 5 for a range icon, 1030 gives a single grade 3 icon.
				if (appManager.IsUnitTag (attendanceEventData.reward [i].days_reward_type)) {
					int firstGrade = int.Parse (attendanceEventData.reward [i].days_reward_type.ToString ().Substring (1, 1));
					int secondGrade = int.Parse (attendanceEventData.reward [i].days_reward_type.ToString ().Substring (2, 1));

					if (firstGrade == 0 || secondGrade == 0) {
						int grade = firstGrade;
						if (firstGrade == 0) {
							grade = secondGrade;
						}
						attendanceList [i].icon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig ((CharacterGrade)grade);
					} else {
						attendanceList [i].icon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig (
							(CharacterGrade)firstGrade,
							(CharacterGrade)secondGrade
							);
					}
					attendanceList [i].icon.MakePixelPerfect ();
				}else {
					// The slot's own sprite is hidden and a unit slot scaled to 0.6 is added as
					// its child instead.
					attendanceList [i].icon.enabled = false;
					ExCharacterData unitData = Singleton<DataManager>.Instance.GetExportCharacter(attendanceEventData.reward [i].days_reward_type);
					UIUnitSlot unitSlot = NGUITools.AddChild (
						attendanceList [i].icon.gameObject,
						ResourceHelper.LoadPrefab ("prefabs/Unit/ui_unit_slot")
						).GetComponent<UIUnitSlot>();
					unitSlot.infoType = UIUnitSlot.InfoType.None;
					unitSlot.SetUserCharacter(new UserCharacter(unitData), true);
					unitSlot.transform.localScale = new Vector3 (0.6f, 0.6f, 0.6f);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Stamps completed days: with complete_count 3, slots 0 and 1 get checks at once, slot 2 is
	/// today's stamp and slot 3 shows the tomorrow marker. Nothing is stamped when there is no
	/// event or the count is below 1.
	/// </summary>
	private IEnumerator SetStempIcon ()
	{
		if (attendanceEventData == null || attendanceEventData.complete_count < 1) {
			yield break;
		}

		int getRewardCount = attendanceEventData.complete_count - 1;
		for (int i = 0; i < getRewardCount; i++) {
			attendanceList [i].attendance_check.SetActive (true);
		}

		// The tomorrow marker is skipped when today's slot is the last one.
		if (getRewardCount + 1 < attendanceList.Count) {
			attendanceList [getRewardCount + 1].tomorrow.SetActive (true);
		}

		// First showing for this date: spawn the shine effect, light and enlarge the slot
		// background, wait, then show the check at triple size and shrink it to normal over 0.2
		// seconds.
		if (IS_STEMP_ANI) {
			GameObject eff = NGUITools.AddChild (
				attendanceList [getRewardCount].attendance_check.transform.parent.gameObject,
				ResourceHelper.LoadPrefab ("UI/ef_login_check_shine"));
			attendanceList [getRewardCount].bg_light.enabled = true;
			attendanceList [getRewardCount].bg_light.GetComponent<UISprite> ().color = new Color (130f / 255f, 184f / 255f, 236f / 255f);
			attendanceList [getRewardCount].bg_light.transform.localScale = new Vector3 (1.4f, 1.4f);
			
			// Waits the Particle_Ting01 start delay minus 0.2 seconds, so the check appears just
			// before that particle starts.
			yield return new WaitForSeconds (eff.transform.FindChild ("Particle_Ting01").GetComponent<ParticleSystem> ().startDelay - 0.2f);
			attendanceList [getRewardCount].attendance_check.SetActive (true);
			// Unlike the plain path below, this hides the check's black child.
			attendanceList [getRewardCount].attendance_check.transform.FindChild ("black").gameObject.SetActive (false);
			attendanceList [getRewardCount].attendance_check.transform.localScale = new Vector3 (3f, 3f, 3f);
			Holoville.HOTween.HOTween.To (
				attendanceList [getRewardCount].attendance_check.transform,
				0.2f,
				new Holoville.HOTween.TweenParms ().Prop ("localScale", Vector3.one).Ease (Holoville.HOTween.EaseType.EaseInOutBack));
		} else {
			attendanceList [getRewardCount].attendance_check.SetActive (true);
		}
	}
}
