/*
 * Shows one special dungeon entry: the target chapter's boss icon, element, grade and name, the
 * chapter name, a state badge, an event icon and the time left until closing. SetSpecialChapter
 * stores the dungeon and fills the chapter part through SetChapterData, which picks a state for
 * SetChapterState. ChapterInfo and SpecialDataInfo read back the stored data. A tap raises onClick
 * with this item.
 */
using UnityEngine;

public class UISpecialItem : MonoBehaviour {

	private UITexture ui_unit_icon;
	private UISprite bg_icon;
	private UISprite ui_grade;
	private UISprite ui_property;
	private UISprite ui_new;
	private UISprite ui_event_icon;
	private UILabel ui_event_time;
	private UILabel ui_unit_name;
	private UILabel ui_chapter_name;
	
	
	public System.Action<UISpecialItem> onClick;
	
	/// <summary>
	/// This is null when no dungeon is set; otherwise it is the dungeon's targetChapter.
	/// </summary>
	public ExChapterData ChapterInfo{
		get{
			return specialData==null? null:specialData.targetChapter;
		}
	}

	public ApiSpecialDungeon SpecialDataInfo{
		get{ return specialData;}
	}

	void Awake(){
		Transform trans = transform;
		ui_unit_icon = trans.FindChild("ui_unit/ui_icon").GetComponent<UITexture>();
		bg_icon = trans.FindChild("ui_unit/bg_icon").GetComponent<UISprite>();
		ui_grade = trans.FindChild("ui_unit/ui_grade").GetComponent<UISprite>();
		ui_property = trans.FindChild("ui_unit/ui_property").GetComponent<UISprite>();
		ui_new = trans.FindChild("ui_new").GetComponent<UISprite>();
		ui_event_icon = trans.FindChild("ui_event_icon").GetComponent<UISprite>();
		ui_unit_name = trans.FindChild("ui_unit_name").GetComponent<UILabel>();
		ui_chapter_name = trans.FindChild("ui_chapter_name").GetComponent<UILabel>();
		ui_event_time = trans.FindChild("ui_event_time").GetComponent<UILabel>();
	}
	
	private void OnClick(){
		if(onClick == null){
			return ;
		}
		onClick(this);
	}

	private ApiSpecialDungeon specialData;

	public void SetSpecialChapter(ApiSpecialDungeon specialDungeon, bool eventUI = true){
		specialData = specialDungeon;
		if(specialData == null){
			SetChapterData(null);
			ui_event_icon.gameObject.SetActive(false);
			ui_event_time.gameObject.SetActive(false);
		}else{
			// eventUI only decides whether the time label is visible. Its text is refreshed either
			// way.
			ui_event_time.gameObject.SetActive(eventUI);
			SetChapterData(specialData.targetChapter);
			SetEventDateTime();
			if(specialDungeon.icon_type == ApiSpecialDungeon.IconType.None){
				ui_event_icon.gameObject.SetActive(false);
			}else{
				ui_event_icon.gameObject.SetActive(true);
				ui_event_icon.MakePixelPerfect();
			}

		}
	}
	
	/// <summary>
	/// Public so callers can refresh the countdown; it does nothing when no dungeon is set. The
	/// time left is close_date minus TimeManager's Now. With at least one whole day left, days are
	/// shown: 1 day, 3 hours and 5 minutes gives "1d 03:05" after the exp_forward text. With less
	/// than a day left, only "03:05" is shown.
	/// </summary>
	public void SetEventDateTime(){
		if (specialData != null) {
			System.TimeSpan span = specialData.close_date.Subtract(Singleton<TimeManager>.Instance.Now);
			if(span.Days > 0){
				ui_event_time.text = string.Format("{0} {1}d {2:00}:{3:00}",Singleton<DataManager>.Instance.GetGameText("exp_forward"),span.Days,span.Hours,span.Minutes);
			}else{
				ui_event_time.text = string.Format("{0} {1:00}:{2:00}",Singleton<DataManager>.Instance.GetGameText("exp_forward"),span.Hours,span.Minutes);			
			}
		}
	}

	private void SetChapterData(ExChapterData chapterData){
		if(chapterData == null){
			ui_unit_icon.mainTexture =null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
			ui_grade.spriteName = null;
			ui_unit_name.text = null;
			SetChapterState(ChapterState.Lock);
			return;
		}
		
		DataManager dataMgr = Singleton<DataManager>.Instance;
		ExCharacterData boss_unit=null;
		// A boss_unit_id of zero or less skips the lookup, and the unit fields are then cleared
		// the same way as for a missing boss.
		if(chapterData.boss_unit_id >0){
			boss_unit = dataMgr.GetExportCharacter(chapterData.boss_unit_id);
		}
		if(boss_unit == null){
			ui_unit_icon.mainTexture =null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
			ui_grade.spriteName = null;
			ui_unit_name.text = null;
		}else{
			ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(boss_unit.resourceData.resIcon);
			bg_icon.enabled = false;
			ui_property.spriteName = SpriteNameHelper.GetElementName(boss_unit.element);
			ui_grade.spriteName = SpriteNameHelper.GetGradeNameEX(boss_unit.grade_ex);
			ui_grade.MakePixelPerfect();
			ui_grade.transform.localScale = new Vector3(0.8f,0.8f);
			ui_unit_name.text = boss_unit.Name;
		}
		
		ui_chapter_name.text = chapterData.Name;
		// Locked chapters get Lock. For unlocked chapters, Perfect is checked before Clear, so a
		// chapter that passes both checks shows Perfect; anything else shows New.
		if(chapterData.IsUnlock){
			if(chapterData.IsStageAllPerfect){
				SetChapterState(ChapterState.Perfect);
			}else if(chapterData.IsStageAllClear){
				SetChapterState(ChapterState.Clear);
			}else{
				SetChapterState(ChapterState.New);
			}
		}else{
			SetChapterState(ChapterState.Lock);
		}
	}

	private void SetChapterState(ChapterState state){
		// The tween is disabled and the alpha reset first, so a badge that was blinking as New
		// stops at full opacity when reused for another state. Only New turns the tween back on.
		TweenAlpha anim = ui_new.GetComponent<TweenAlpha>();
		anim.enabled = false;
		ui_new.alpha =1;
		if(state == ChapterState.Lock){
			ui_new.gameObject.SetActive(false);
		}else{
			ui_new.gameObject.SetActive(true);
			if(state == ChapterState.Clear){
				ui_new.spriteName = "quest_icon_clear";
			}else if(state == ChapterState.Perfect){
				ui_new.spriteName = "quest_icon_perfect";
			}else{
				ui_new.spriteName = "quest_icon_new";
				anim.enabled = true;
			}
			ui_new.MakePixelPerfect();
			ui_event_icon.MakePixelPerfect();
		}
	}
}
