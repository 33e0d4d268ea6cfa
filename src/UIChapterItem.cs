/*
 * Fills one chapter row of a quest list from an ExChapterData and passes clicks on it to a
 * callback. Awake caches the child widgets by path. SetChapterData then sets the name, picks a
 * ChapterState from the unlock and clear flags, draws the chapter reward as either a sprite with a
 * count or a unit slot, and shows the lowest clear rank. SetChapterState stores the chosen state
 * in itemState, which GetChapterState returns, and recolours the icons. SetEventDungeon must be
 * called after SetChapterData, because SetChapterData hides the countdown label on every call.
 */
using UnityEngine;
using System;
using System.Text;

public class UIChapterItem : MonoBehaviour
{

	/// <summary>
	/// Child widgets are found once in Awake by fixed hierarchy paths; if a child is missing,
	/// GetComponent is called on null and Awake throws.
	/// </summary>
	private UISprite ui_icon ;
	private UISprite ui_mark ;
	private UISprite ui_accent ;
	private UISprite ui_new ;
	private UILabel ui_name ;
	private UILabel ui_event_time ;
	private UISprite ui_rank ;
	private GameObject ui_get ;
	private UISprite ui_reward_icon ;
	private UIUnitSlot unitslot;
	private UILabel count ;
	
	/// <summary>
	/// Holds the last state passed to SetChapterState; it keeps the enum default until
	/// SetChapterData runs with non-null data.
	/// </summary>
	private ChapterState itemState;
	
	private ExChapterData chapterInfo;
	
	public ExChapterData ChapterInfo {
		get { return chapterInfo; }
	}
	
	/// <summary>
	/// Only SetEventDungeon sets this; SetChapterData does not clear it.
	/// </summary>
	public ApiSpecialDungeon eventInfo;
	
	/// <summary>
	/// OnClick calls this with the row itself; while it is null, clicks are ignored.
	/// </summary>
	public Action<UIChapterItem> onClickItem;
	
	void Awake()
	{
		Transform item = transform;
		
		ui_icon = item.FindChild("ui_icon").GetComponent<UISprite>();
		ui_mark = item.FindChild("ui_icon/ui_mark").GetComponent<UISprite>();
		ui_accent = item.FindChild ("ui_accent").GetComponent<UISprite>();
		ui_new = item.FindChild ("ui_new").GetComponent<UISprite>(); 
		ui_name = item.FindChild ("ui_name").GetComponent<UILabel>(); 
		ui_event_time = item.FindChild ("ui_event_time").GetComponent<UILabel>(); 
		ui_rank = item.FindChild ("ui_rank").GetComponent<UISprite>();
		ui_reward_icon = item.FindChild("reward/ui_icon").GetComponent<UISprite>();
		
		ui_get = item.FindChild ("reward/ui_get").gameObject;
		
		unitslot = item.FindChild ("reward/ui_unit_slot").GetComponent<UIUnitSlot>();
		// The unit slot starts hidden and is shown only for a reward that is a plain unit.
		unitslot.gameObject.SetActive (false);
		
		count = item.FindChild ("reward/count").GetComponent<UILabel>();
	}
	
	/// <summary>
	/// NGUI sends the click as a message by name to the object that has the collider, so the method
	/// can stay private.
	/// </summary>
	private void OnClick()
	{
		if (onClickItem == null) return;
		
		onClickItem(this);
	}

	public void SetChapterData(ExChapterData chapterData)
	{
		chapterInfo = chapterData;
		
		// Null data is still stored, so ChapterInfo then reads null, but every widget keeps what
		// the previous chapter put there.
		if (chapterInfo == null) return;
		
		ui_name.text = chapterInfo.Name;
		
		// The countdown label is hidden on every refresh; call SetEventDungeon afterwards to show
		// it.
		ui_event_time.gameObject.SetActive(false);
		// Perfect is tested before Clear, so a chapter with both flags shows as Perfect; the
		// reward checkmark object is shown in both cases.
		if (chapterInfo.IsUnlock == true)
		{
			if (chapterInfo.IsStageAllPerfect == true)
			{
				SetChapterState(ChapterState.Perfect);
				ui_get.SetActive (true);
			}
			else if (chapterInfo.IsStageAllClear == true)
			{
				SetChapterState(ChapterState.Clear);
				ui_get.SetActive (true);
			}
			else
			{
				SetChapterState(ChapterState.New);
				ui_get.SetActive (false);
			}
			
			ui_reward_icon.enabled = true;
			unitslot.gameObject.SetActive (false);
			// reward_id holds either a RewardType value or an id; any value that matches none of
			// the listed RewardType cases goes to default.
			switch ((RewardType)chapterData.reward_id)
			{
			case RewardType.CRYSTAL: /** クリスタル */
				ui_reward_icon.spriteName = "crystal" ;
				ui_reward_icon.MakePixelPerfect();
				// Crystal and unit-tag counts get an x prefix, so 5 shows as x5; gold, friend
				// points and AP show the bare number.
				count.text = string.Format ("x{0}", chapterData.reward_value);
				break ;
			case RewardType.GOLD : /** ゴールド */
				ui_reward_icon.spriteName = "icon_gold_l" ;
				ui_reward_icon.MakePixelPerfect();
				count.text = string.Format ("{0}", chapterData.reward_value);
				break ;
			case RewardType.FRIENDPOINT : /** F */
				ui_reward_icon.spriteName = "icon_f-point" ;
				ui_reward_icon.MakePixelPerfect();
				count.text = string.Format ("{0}", chapterData.reward_value);
				break ;
			case RewardType.AP : /** AP */
				ui_reward_icon.spriteName = "icon_ap" ;
				ui_reward_icon.MakePixelPerfect();
				count.text = string.Format ("{0}", chapterData.reward_value);
				break ;
			case RewardType.NOBLE : /** 貴族の血 */
				ui_reward_icon.spriteName = "icon_unit-btn_nevel";
				ui_reward_icon.MakePixelPerfect();
				// For noble rewards the count label is hidden instead of filled.
				count.gameObject.SetActive(false);
				break ;
			
			default :	/** unit_id */
				// For unit tags, the second and third decimal digits of the id are read as grades.
				// An id written 1030 gives fst 0 and lst 3; because one of them is zero, the
				// single-grade tag for grade 3 is used. An id written 1350 gives fst 3 and lst 5,
				// and the range tag is used. If both digits are zero, the single tag gets grade 0.
				// An id shorter than three digits makes Substring throw.
				if (Singleton<AppManager>.Instance.IsUnitTag(chapterData.reward_id)) {
					int fst = int.Parse(chapterData.reward_id.ToString().Substring(1,1));
					int lst = int.Parse(chapterData.reward_id.ToString().Substring(2,1));
					if (fst == 0 || lst == 0) {
						int i = fst;
						if (fst == 0) {
							i = lst;
						}
						ui_reward_icon.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)i);
					} else {
						ui_reward_icon.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)fst, (CharacterGrade)lst);
					}
					ui_reward_icon.MakePixelPerfect();
					count.text = string.Format ("x{0}", chapterData.reward_value);
				} else {
					// The reward icon is turned off here; it is turned back on before the switch
					// when the row gets another chapter.
					ui_reward_icon.enabled = false;
					// Any other id is looked up as a character and drawn in the unit slot with no
					// info overlay.
					ExCharacterData character = Singleton<DataManager>.Instance.GetExportCharacter(chapterData.reward_id);
					unitslot.gameObject.SetActive (true);
					unitslot.infoType = UIUnitSlot.InfoType.None;
					unitslot.SetUserCharacter (new UserCharacter(character), true);
					// Normal units show their name, and a reward_value above 1 goes on the slot as
					// luck points, so 3 gives luck 3. Other character types show the name with the
					// amount on a second line, such as the name and then x2.
					switch (character.char_type) {
					case CharacterType.Normal :
						if (chapterData.reward_value > 1) {
							unitslot.SetLuckPoint(chapterData.reward_value);
						}
						count.text = character.Name;
						break;
					default :
						StringBuilder sb = new StringBuilder();
						sb.AppendLine (character.Name);
						sb.Append (string.Format("x{0}", chapterData.reward_value));
						count.text = sb.ToString();
						break;
					
					}
					// The slot's collider is turned off so the slot itself takes no touches.
					unitslot.GetComponent<BoxCollider2D>().enabled = false;
				}
				
				break ;
			}
			
			// With no clear rank, the rank sprite is emptied and the mark on the icon is shown;
			// with a rank, the mark is hidden. For rank S the fade tween on the rank sprite is
			// stopped and its colour set to white; for other ranks the tween is left as it is.
			StageRank rank = chapterData.GetMinClearRank;
			if (rank == StageRank.None)
			{
				ui_rank.spriteName = null;
				ui_mark.gameObject.SetActive (true);
			}
			else
			{
				ui_rank.spriteName = SpriteNameHelper.GetStageRankNameSmall(rank);
				ui_mark.gameObject.SetActive (false);
				ui_rank.MakePixelPerfect();
				
				if (rank == StageRank.S)
				{
					ui_rank.GetComponent<TweenAlpha>().enabled = false;
					ui_rank.color = Color.white;
				}
			}
			
			ui_accent.gameObject.SetActive (false);
		}
		else
		{
			// A locked chapter keeps its earlier reward widgets; only the state, rank and mark
			// change.
			SetChapterState(ChapterState.Lock);
			ui_rank.spriteName = null;
			ui_mark.gameObject.SetActive (true);
		}
	}
	
	public void SetEventDungeon(ApiSpecialDungeon specialData)
	{
		eventInfo = specialData;
		
		ui_event_time.gameObject.SetActive (true);
		
		// The remaining time is close_date minus TimeManager's clock, with seconds dropped. For
		// example, 1 day 5 h 7 min 30 s shows Event 1d 05:07, and 4 h 9 min shows Event 04:09.
		TimeSpan calcTime = eventInfo.close_date.Subtract(Singleton<TimeManager>.Instance.Now);
		if (calcTime.Days > 0) {
			ui_event_time.text = string.Format ("Event {0}d {1:00}:{2:00}", calcTime.Days, calcTime.Hours, calcTime.Minutes);
		} else {
			ui_event_time.text = string.Format ("Event {0:00}:{1:00}", calcTime.Hours, calcTime.Minutes);
		}
	}
	
	public ChapterState GetChapterState()
	{
		return itemState;
	}
	
	private void SetChapterState(ChapterState state)
	{
		// Colours are written as 0–255 channel values divided by 255 to fit Color's 0–1 range.
		Color newColor = new Color (17/255f, 97/255f, 157/255f);
		Color clearColor = new Color (93/255f, 93/255f, 93/255f);
		itemState = state;
		
		// The badge tween is stopped and alpha reset to full first, so only the last branch, which
		// restarts the tween, leaves the badge fading.
		TweenAlpha tween = ui_new.GetComponent<TweenAlpha>();
		tween.enabled = false;
		ui_new.alpha = 1f ;
		
		// None hides the badge and the accent, greys the icons, and returns before
		// MakePixelPerfect.
		if (itemState == ChapterState.None)
		{
			ui_new.gameObject.SetActive(false);
			ui_accent.gameObject.SetActive(false);
			ui_icon.color = clearColor;
			ui_mark.color = clearColor;
			return;
		}
		else if (itemState == ChapterState.Clear)
		{
			ui_new.gameObject.SetActive(true);
			ui_accent.gameObject.SetActive(false);
			ui_icon.color = clearColor;
			ui_mark.color = clearColor;
			ui_new.spriteName = "quest_icon_clear";
		}
		else if (itemState == ChapterState.Perfect)
		{
			ui_new.gameObject.SetActive(true);
			ui_accent.gameObject.SetActive(false);
			ui_icon.color = clearColor;
			ui_mark.color = clearColor;
			ui_new.spriteName = "quest_icon_perfect";
		}
		else
		{
			// Every other state, Lock included, ends up here: blue icons, the accent shown, and
			// the new badge with its tween running.
			ui_new.gameObject.SetActive(true);
			ui_accent.gameObject.SetActive(true);
			ui_icon.color = newColor;
			ui_mark.color = newColor;
			ui_new.spriteName = "quest_icon_new";
			tween.enabled = true;
		}
		
		ui_new.MakePixelPerfect();
	}
}
