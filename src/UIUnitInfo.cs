/*
 * Fills a unit info panel from a UserCharacter. Awake caches DataManager, wraps the unit slot and
 * finds the stat gauge. Setting userCharacter calls ApplyData, which passes the character to the
 * slot and the gauge, then fills the active skill, stats, ability and ultimate sections, finding
 * labels by child path on every call. Start shows the dual active button, greys it, or hides it
 * depending on the character's flags, and it reads userCharacterData, so a character is expected
 * to be set by then. When the button is usable, each click flips dual_active and swaps the active
 * section between skillActive and dualActive.
 */
using UnityEngine;
public class UIUnitInfo : MonoBehaviour
{
    private Transform transRoot;
    private UIUnitSlot ui_unit_slot;
    private UIMainStatGage ui_stat_gage;
    private DataManager dataManager;
    private UserCharacter userCharacterData;
    /// <summary>
    /// True while the dual active skill is shown; it drives both the button label and the active
    /// section title.
    /// </summary>
    private bool dual_active = false;
    [SerializeField]
    private bool is_random_test;

    public UserCharacter userCharacter
    {
        get
        {
            return userCharacterData;
        }
        set
        {
            userCharacterData = value;
            ApplyData();
        }
    }

    void Awake()
    {
        dataManager = Singleton<DataManager>.Instance;

        transRoot = transform;
        ui_unit_slot = UIUnitSlot.AddUnitSlot(transRoot.FindChild("ui_unit_slot"));
        // A tap and a long tap both open the unit detail.
        ui_unit_slot.onClick = OnClickUnitDetail;
        ui_unit_slot.onLongClick = OnClickUnitDetail;
        ui_stat_gage = transRoot.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
    }

    void OnClickDualActive(GameObject go)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UILabel dualActiveTitle = go.transform.FindChild("label").GetComponent<UILabel>();
        // The button names the other mode: while dual is shown it switches back and reads the dual
        // text, and otherwise it reads the plain active text. The flag changes before
        // SetActiveSkill because that method reads it to choose the section title.
        if (dual_active)
        {
            string txt = (dataManager.GetGameText("text_dual_active"));
            // The text lookup can come back empty or null, so a fixed English label is used
            // instead.
            if (txt == "" || txt == null)
                txt = "Dual Active";
            dualActiveTitle.text = txt;
            dual_active = false;
            SetActiveSkill(userCharacterData.skillActive);
        }
        else
        {
            dualActiveTitle.text = dataManager.GetGameText("text_active");
            dual_active = true;
            SetActiveSkill(userCharacterData.dualActive);
        }
    }

    void OnClickUnitDetail(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        if (item == null)
            return;

        item.ShowUnitDetail(false);
    }

    void Start()
    {
        GameObject btnDualActive = transRoot.FindChild("btn_dual_active").gameObject;
        // There are three outcomes: no dual active hides the button, an unusable one greys the
        // sprite without a click handler, and a usable one gets the toggle handler.
        if (userCharacterData.IsGetDualActive)
        {
            if (userCharacterData.IsDualAciveAble)
                UIEventListener.Get(transRoot.FindChild("btn_dual_active").gameObject).onClick = OnClickDualActive;
            else
                btnDualActive.GetComponent<UISprite>().color = Color.gray;
        }
        else
            btnDualActive.SetActive(false);
    }



    private void ApplyData()
    {
        // A null character leaves every widget as it was.
        if (userCharacterData == null)
            return;

        ui_unit_slot.SetUserCharacter(userCharacterData);
        ui_stat_gage.SetUserCharacter(userCharacterData);
        SetActiveSkill(userCharacterData.skillActive);
        SetStatInfo();
        SetUnitAbilitySkill();
        SetUnitUltimateSkill();
    }


    private void SetTeamInfo()
    {
        // Shows the team name and emblem for the character's team id; when the team is not found,
        // both keep their previous content.
        ExTeamData teamData = dataManager.GetTeamDataById(userCharacter.teamId);
        if (teamData != null)
        {
            UILabel teamName = transRoot.FindChild("ui_teaminfo/team_name").GetComponent<UILabel>();
            teamName.text = teamData.Name;

            UITexture teamEmblem = transRoot.FindChild("ui_teaminfo/emblem").GetComponent<UITexture>();
            teamEmblem.mainTexture = ResourceHelper.LoadEmblemImage(SpriteNameHelper.GetEmblemTextureName(userCharacter.teamId));
        }
    }

    private void SetActiveSkill(int skillActive)
    {
        // When the skill lookup fails, the title and skill name keep their previous text.
        ExActiveSkill skillData = dataManager.GetExportActiveSkill(skillActive);
        if (skillData != null)
        {
            UILabel skill_text_active = transRoot.FindChild("ui_active/text_active").GetComponent<UILabel>();
            if (dual_active)
            {
                string txt = (dataManager.GetGameText("text_dual_active"));
                if (txt == "" || txt == null)
                    txt = "Dual Active";
                skill_text_active.text = txt;
            }
            else
            {
                skill_text_active.text = dataManager.GetGameText("text_active");
            }

            UILabel skill_name = transRoot.FindChild("ui_active/skill_name").GetComponent<UILabel>();
            skill_name.text = skillData.SkillName;
        }
    }

    private void SetStatInfo()
    {
        UISprite unitType = transRoot.FindChild("ui_stats/ui_atk_type").GetComponent<UISprite>();
        // Reads the slot's character, which ApplyData has just set to this same character.
        unitType.spriteName = ui_unit_slot.userCharacter.GetAttackTypeImgName();
        unitType.MakePixelPerfect();
        GameObject timing_shot = unitType.transform.FindChild("timing_shot").gameObject;
        // The timing shot marker appears only when timing_tick is above zero.
        if (ui_unit_slot.userCharacter.timing_tick > 0)
        {
            timing_shot.SetActive(true);
        }
        else
        {
            timing_shot.SetActive(false);
        }

        transRoot.FindChild("ui_stats/ui_max_level").GetComponent<UILabel>().text = userCharacterData.GetMaxLevelFinal().ToString();
        UILabel unit_job = transRoot.FindChild("job_name").GetComponent<UILabel>();
        // The job value is lower-cased into a text key, so a job named Guard would look up
        // text_guard.
        unit_job.text = dataManager.GetGameText(string.Format("text_{0}", userCharacter.job.ToString().ToLower()));
    }

    private void SetUnitOverLevel()
    {
        // 유닛이 현재 어느정도 Over 된 상태인지 표시
        int current_level = userCharacterData.level_upgrade;
        // 유닛의 최대치까지 UI로 보여주기
        int current_level_max = userCharacter.GetUpgradeLevelCountMax();

        // Passing true also finds inactive stars, so stars hidden by an earlier call are updated
        // again. With level_upgrade 2, a maximum of 4 and five stars, stars 0–1 are on, stars 2–3
        // are shown empty, and star 4 is hidden. Empty stars use different art when the root is
        // named ui_unit_info_violet.
        UISprite[] over_stars = transRoot.FindChild("ui_stats/ui_over_level").GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < over_stars.Length; ++i)
        {
            if (i < current_level)
            {
                over_stars[i].spriteName = "star_on";
            }
            else
            {
                if (transRoot.name == "ui_unit_info_violet")
                {
                    over_stars[i].spriteName = "star_r";
                }
                else
                {
                    over_stars[i].spriteName = "star_default";
                }
            }
            over_stars[i].MakePixelPerfect();
            over_stars[i].gameObject.SetActive(i < current_level_max);
        }
    }

    private void SetUnitAbilitySkill()
    {
        UILabel abilitySkill_name;
        UILabel abilitySkill_text;
        // Walks the three ability sections ui_ability1 to ui_ability3, each paired with
        // skillAbility1 to skillAbility3.
        for (int i = 1; i <= 3; i++)
        {
            abilitySkill_name = transRoot.FindChild("ui_ability" + i + "/skill_name").GetComponent<UILabel>();
            abilitySkill_text = transRoot.FindChild("ui_ability" + i + "/skill_des").GetComponent<UILabel>();
            int skillAbilityId = 0;
            switch (i)
            {
                case 1:
                    skillAbilityId = userCharacter.skillAbility1;
                    break;

                case 2:
                    skillAbilityId = userCharacter.skillAbility2;
                    break;

                case 3:
                    skillAbilityId = userCharacter.skillAbility3;
                    break;
            }

            // An id of 0 or a failed lookup shows "---" as the name, and leaves the description
            // label unchanged.
            if (skillAbilityId != 0)
            {
                ExSkillData skillAbility = Singleton<DataManager>.Instance.GetExportAbilitySkill(skillAbilityId);
                if (skillAbility != null)
                {
                    abilitySkill_name.text = skillAbility.SkillName;
                    abilitySkill_text.text = skillAbility.SkillDescription;
                }
                else
                {
                    abilitySkill_name.text = "---";
                }
            }
            else
                abilitySkill_name.text = "---";
        }
    }

    private void SetUnitUltimateSkill()
    {
        UILabel skill_name = transRoot.FindChild("ui_ultimate/skill_name").GetComponent<UILabel>();
        UILabel skill_lv = transRoot.FindChild("ui_ultimate/level").GetComponent<UILabel>();
        UILabel skill_text = transRoot.FindChild("ui_ultimate/skill_desc").GetComponent<UILabel>();
        UISprite skill_icon = transRoot.FindChild("ui_ultimate/skill_icon").GetComponent<UISprite>();

        // Without an ultimate, the three labels are disabled, while the icon keeps its previous
        // sprite.
        ExUltimateSkill exUltimate = userCharacter.UltimateSkillData;
        if (exUltimate != null)
        {
            skill_name.enabled = true;
            skill_lv.enabled = true;
            skill_text.enabled = true;

            skill_name.text = exUltimate.SkillName;
            skill_lv.text = string.Format("Lv {0}", exUltimate.Level);
            skill_text.text = exUltimate.SkillDescription;
            skill_icon.spriteName = exUltimate.SkillInfo.IconName;
        }
        else
        {
            skill_name.enabled = false;
            skill_lv.enabled = false;
            skill_text.enabled = false;
        }
    }

    private void SetUnitDoubleClosingSkill()
    {
    }
}
