/*
 * Displays one stage entry of a floor list. Awake caches child widgets by fixed paths under
 * "rotation", then SetOutCellItem fills them from an ExOutCellStage plus an optional boss and
 * reward character. Call order inside SetOutCellItem matters: SetRewardIcon overrides the
 * reward_frame state set by SetItemColor, and SetBossIcon sets boss_icon visibility before
 * SetClearInfo reads it to pick between hiding the clear mark and showing the "new" mark.
 * LineFriendIcon then fills the friend picture slots from the ranking list held by DataManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIOutCellItem : MonoBehaviour {

    DataManager dataManager;
    UISprite ui_trans;

    UILabel label_blue;
    UILabel label_red;

    UILabel ui_ap;
    UILabel reward_name;
    UILabel reward_count;

    Transform change_color;

    List<UISprite> colorList;
    List<UIFriendProfile> lineProfileList;
    UISprite ui_clear;
    TweenAlpha ui_clear_alpha;

    /// <summary>
    /// Colors are given as 0–255 RGB divided by 255; red marks every fifth floor and blue all
    /// others.
    /// </summary>
    Color color_blue = new Color(6f / 255f, 212f / 255f, 237f / 255f);
    Color color_red = new Color(245f / 255f, 29f / 255f, 142f / 255f);

    GameObject friendsObj;
    GameObject ui_get;
    GameObject ui_lock;

    UISprite boss_bg;
    UISprite boss_icon;
    UISprite boss_property;
    UITexture boss_texture;

    UITexture reward_texture;
    UISprite reward_property;
    UISprite reward_icon;
    GameObject reward_frame;
    GameObject reward_ui;
    GameObject no_countinue;
    /// <summary>
    /// Kept so later calls such as SetClearInfo and LineFriendIcon can read the stage after
    /// SetOutCellItem.
    /// </summary>
    public ExOutCellStage outCellStageData;
    public bool OnClick;

    void Awake()
    {
        dataManager = Singleton<DataManager>.Instance;

        // Every lookup below hangs off this child; Transform.FindChild returns null for a missing
        // path, so the chained GetComponent calls would throw.
        var ui_rotaion = transform.FindChild("rotation");
        ui_trans = GetComponent<UISprite>();

        label_blue = ui_rotaion.FindChild("label_blue").GetComponent<UILabel>();
        label_red = ui_rotaion.FindChild("label_red").GetComponent<UILabel>();

        ui_ap = ui_rotaion.FindChild("ui_ap").GetComponent<UILabel>();
        reward_name = ui_rotaion.FindChild("reward_name").GetComponent<UILabel>();
        reward_count = ui_rotaion.FindChild("reward_count").GetComponent<UILabel>();

        change_color = ui_rotaion.FindChild("ui/change_color");
        colorList = new List<UISprite>();
        // Collects the UISprite of every direct child of change_color, so SetItemColor tints each
        // of them.
        for (int i = 0; i < change_color.childCount; i++)
        {
            colorList.Add(change_color.GetChild(i).GetComponent<UISprite>());
        }
        friendsObj = ui_rotaion.FindChild("friends").gameObject;
        lineProfileList = new List<UIFriendProfile>();
        // Slots must be named friend_0 up to friend_{childCount-1}; a gap in the numbering makes
        // FindChild return null.
        for (int i = 0; i < friendsObj.transform.childCount; i++)
        {
            lineProfileList.Add(friendsObj.transform.FindChild(string.Format("friend_{0}", i)).GetComponent<UIFriendProfile>());
        }

        ui_clear = ui_rotaion.FindChild("ui_clear").GetComponent<UISprite>();
        ui_clear_alpha = ui_clear.GetComponent<TweenAlpha>();

        ui_get = ui_rotaion.FindChild("ui_get").gameObject;
        ui_lock = ui_rotaion.FindChild("ui_lock").gameObject;

        
        boss_bg = ui_rotaion.FindChild("ui_unit/bg").GetComponent<UISprite>();
        boss_icon = ui_rotaion.FindChild("ui_unit/bg_icon").GetComponent<UISprite>();
        boss_property = ui_rotaion.FindChild("ui_unit/ui_property").GetComponent<UISprite>();
        boss_texture = ui_rotaion.FindChild("ui_unit/ui_icon").GetComponent<UITexture>();

        reward_texture = ui_rotaion.FindChild("ui_reward/ui_icon").GetComponent<UITexture>();
        reward_property = ui_rotaion.FindChild("ui_reward/ui_property").GetComponent<UISprite>();
        reward_icon = ui_rotaion.FindChild("reward_icon").GetComponent<UISprite>();
        reward_frame = ui_rotaion.FindChild("ui/change_color/reward_frame").gameObject;
        reward_ui = ui_rotaion.FindChild("ui_reward").gameObject;

        no_countinue = ui_rotaion.FindChild("no_countinue").gameObject;
    }

    public void SetOutCellItem(ExOutCellStage _outCellStage, UserCharacter _boss, UserCharacter _reward)
    {
        outCellStageData = _outCellStage;
        // bc_cost is shown in the AP label.
        ui_ap.text = string.Format("{0}", outCellStageData.StageData.bc_cost);
        reward_count.text = string.Format("x{0}", outCellStageData.reward_count);

        // SetItemColor turns reward_frame on, but SetRewardIcon runs next and leaves it visible
        // only when a reward unit is given.
        SetItemColor(outCellStageData.no);
        SetRewardIcon(_reward, outCellStageData.reward_once);
        // SetBossIcon must run before SetClearInfo, which reads boss_icon's active state.
        SetBossIcon(_boss);
        SetClearInfo();
        no_countinue.SetActive(outCellStageData.StageData.noContinue);

        LineFriendIcon();
    }

    void SetClearInfo()
    {
        bool isClear = dataManager.GetOutCellClearDataByID(outCellStageData.stage_id);

        if (isClear)
        {
            // Cleared stages show a static, fully opaque clear mark with the blink tween off.
            ui_clear.gameObject.SetActive(true);
            ui_clear.spriteName = "quest_icon_clear";
            ui_clear_alpha.enabled = false;
            ui_clear.color = Color.white;

            ui_get.SetActive(true);
        }
        else
        {
            ui_get.SetActive(false);

            // boss_icon is active when SetBossIcon found the stage locked, so locked stages get no
            // mark and unlocked uncleared ones get a blinking "new" mark. If the boss is null,
            // SetBossIcon returns early and the state left from earlier use decides.
            if (boss_icon.gameObject.activeInHierarchy)
            {
                ui_clear.gameObject.SetActive(false);
            }
            else
            {
                ui_clear.gameObject.SetActive(true);
                ui_clear.spriteName = "quest_icon_new";
                ui_clear_alpha.enabled = true;
            }
        }
    }

    void SetBossIcon(UserCharacter _unit)
    {
        if (_unit == null)
        {
            return;
        }

        // An unlockStageId of 0 means no prerequisite; otherwise the entry counts as unlocked only
        // once that stage is cleared.
        if(outCellStageData.StageData.unlockStageId == 0)
        {
            OnClick = true;
        }
        else
        {
            OnClick = dataManager.GetOutCellClearDataByID(outCellStageData.StageData.unlockStageId);
        }
        

        // Unlocked shows the boss texture and element; locked swaps in the placeholder sprite and
        // lock overlay.
        if (OnClick)
        {
            boss_texture.gameObject.SetActive(true);
            boss_texture.mainTexture = ResourceHelper.LoadCharacterIcon(_unit.resourceData.resIcon);
            boss_icon.gameObject.SetActive(false);
            boss_property.gameObject.SetActive(true);
            boss_property.spriteName = SpriteNameHelper.GetElementName(_unit.property);
            ui_lock.SetActive(false);
        }
        else
        {
            boss_texture.gameObject.SetActive(false);
            boss_icon.gameObject.SetActive(true);
            boss_property.gameObject.SetActive(false);
            ui_lock.SetActive(true);
        }
    }

    void SetRewardIcon(UserCharacter _unit, int reward_type)
    {
        reward_frame.SetActive(false);

        string iconName = string.Empty;
        // Known currency types get fixed sprites and localized names, AP uses a literal label;
        // anything else falls to default.
        switch ((RewardType)reward_type)
        {
            case RewardType.CRYSTAL:
                iconName = "icon_crystal";
                reward_name.text = string.Format("{0}", dataManager.GetGameText("crystal"));
                break;
            case RewardType.GOLD:
                iconName = "icon_gold_l";
                reward_name.text = string.Format("{0}", dataManager.GetGameText("gold"));
                break;
            case RewardType.FRIENDPOINT:
                iconName = "icon_f-point";
                reward_name.text = string.Format("{0}", dataManager.GetGameText("friend_point"));
                break;
            case RewardType.AP:
                iconName = "icon_ap";
                reward_name.text = "AP";
                break;
            default:
                // For a unit tag, the decimal digits at positions 1 and 2 give a grade range. For
                // example 1350 gives from 3, to 5 and a range icon; 1030 gives from 0, to 3, so
                // the single grade 3 icon is used. A type that is neither known nor a unit tag
                // leaves iconName empty and reward_name unchanged.
                if (Singleton<AppManager>.Instance.IsUnitTag(reward_type))
                {
                    int from = int.Parse(reward_type.ToString().Substring(1, 1));
                    int to = int.Parse(reward_type.ToString().Substring(2, 1));
                    if (from == 0 || to == 0)
                    {
                        int Grade = from;
                        if (from == 0)
                            Grade = to;
                        iconName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)Grade);
                    }
                    else
                    {
                        iconName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)from, (CharacterGrade)to);
                    }
                    reward_name.text = string.Empty;
                }
                break;
        }

        // Without a reward unit the sprite icon is shown at its native size via MakePixelPerfect
        // and the character panel is hidden.
        if (_unit == null)
        {
            reward_icon.gameObject.SetActive(true);
            reward_icon.spriteName = iconName;
            reward_icon.MakePixelPerfect();

            reward_ui.SetActive(false);
        }
        else
        {
            reward_frame.SetActive(true);

            reward_icon.gameObject.SetActive(false);
            reward_ui.SetActive(true);
            // The unit's name replaces any text set by the switch above.
            reward_name.text = _unit.Name;

            // Only Normal characters show an element badge.
            if (_unit.char_type == CharacterType.Normal)
            {
                reward_property.gameObject.SetActive(true);
                reward_property.spriteName = SpriteNameHelper.GetElementName(_unit.property);
            }
            else
            {
                reward_property.gameObject.SetActive(false);
            }
            reward_texture.mainTexture = ResourceHelper.LoadCharacterIcon(_unit.resourceData.resIcon);
        }
    }

    void SetItemColor(int floor_count)
    {
        reward_frame.SetActive(true);
        // Floors divisible by 5, including 0, are red: floor 10 shows "10f" in red, floor 7 shows
        // "7f" in blue.
        bool isRedColor = floor_count % 5 == 0 ? true : false;
        Color slotColor = isRedColor ? color_red : color_blue;

        for (int i = 0; i < colorList.Count; i++)
        {
            colorList[i].color = slotColor;
        }

        ui_trans.color = slotColor;

        if (isRedColor)
        {
            // Background and placeholder sprites follow the same color so a locked boss matches
            // the slot.
            boss_bg.spriteName = "slot_bg_f";
            boss_icon.spriteName = "none_character_red";

            label_blue.gameObject.SetActive(false);
            label_red.gameObject.SetActive(true);

            label_red.text = string.Format("{0}f", floor_count);
        }
        else
        {
            boss_bg.spriteName = "slot_bg";
            boss_icon.spriteName = "none_character_blue";

            label_red.gameObject.SetActive(false);
            label_blue.gameObject.SetActive(true);

            label_blue.text = string.Format("{0}f", floor_count);
        }
    }

    void LineFriendIcon()
    {
        if(dataManager.OutCellRankingLineList == null)
        {
            friendsObj.SetActive(false);
            return;
        }

        // Keeps ranking entries whose highest stage equals this stage's number, excluding the
        // logged-in user.
        List<ApiOutCellRankingLineInfo> lineList = dataManager.OutCellRankingLineList.Where(a => a.high_stage_no == outCellStageData.no && a.user_id != Singleton<AppManager>.Instance.userInfo.user_oid).ToList();
        if (lineList == null)
        {
            friendsObj.SetActive(false);
            return;
        }
        friendsObj.SetActive(true);
        // Slot i is shown only when entry i exists; entries beyond the slot count are not shown,
        // and unused slots are hidden.
        for (int i = 0; i < lineProfileList.Count; i++)
        {
            if (i <= lineList.Count - 1)
            {
                lineProfileList[i].gameObject.SetActive(true);
                lineProfileList[i].SetTexture(lineList[i].pictureUrl);
            }
            else
            {
                lineProfileList[i].gameObject.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {

    }
}
