/*
 * Shows the result of a unit upgrade and animates the two experience tracks, unit level and
 * ultimate level, from the base unit toward the upgraded unit. A caller must call SetBaseUnit, and
 * set TitleText, before OnStart, because OnStart goes straight to SetTitle and ApplyData. OnAwake
 * looks up the widgets and fills two ExpInfo records. ApplyData fills the slot, stat gauge and
 * attack type, and sets both gauges through ExpInfoSetting. When there is a result state, it shows
 * the matching banner and starts the animation. UpdateExpAndLevel and UpdateUltiExpAndLevel tween
 * one level band at a time. On each level-up, a LevelUp or SkillLevelUp coroutine calls back into
 * the same method and into ExpInfoSetting until the upgraded total or the max level is reached.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Class : UIPopupUnitUpgrade
/// 유닛 강화 결과 팝업입니다.
/// </summary>
public class UIPopupUnitUpgrade : UIPopupBase
{
    public string TitleText;
    /// <summary>
    /// Only the three-argument SetBaseUnit changes this; while it stays None, ApplyData shows no
    /// banner and runs no gauge animation.
    /// </summary>
    private ResultState resultState = ResultState.None;

    /// <summary>
    /// Widgets for one experience track; ExpInfoSetting tells its two instances apart by comparing
    /// the reference with unitExp, so any other instance is treated as the ultimate track.
    /// </summary>
    private class ExpInfo
    {
        public UILabel remainExp;
        public UILabel getExp;
        public UILabel currentLevel;
        public UILabel nextLevel;
        public UISprite levelUp;

        public UIProgressBar exp;
        public UIProgressBar add_exp;
        /// <summary>
        /// Counts the remaining-exp label from `from` to `to`; ExpInfoSetting fills both values and
        /// the duration.
        /// </summary>
        public HOTweenLabelCounter remainAni;
    }
    private ExpInfo unitExp = new ExpInfo();
    private ExpInfo ultimateExp = new ExpInfo();

    Transform trans;

    // 강화 베이스 유닛
    UserCharacter baseUsercharacter;

    // 강화 후 유닛
    UserCharacter afterUsercharacter;

    UIUnitSlot ui_unit_slot;
    UIMainStatGage statGage;

    UISprite attack_type;

    DataManager datamanager;

    GameObject superSuccess;
    GameObject greatSuccess;

    #region - Base method -
    // Use this for initialization
    override protected void OnAwake()
    {
        trans = transform;
        Transform ui_unit_base = trans.FindChild("ui_unit_base");

        datamanager = Singleton<DataManager>.Instance;

        UIEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickButtonOk;

        //Unit Slot Setting
        GameObject slot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
        ui_unit_slot = NGUITools.AddChild(ui_unit_base.gameObject, slot).GetComponent<UIUnitSlot>();
        ui_unit_slot.name = slot.name;
        ui_unit_slot.infoType = UIUnitSlot.InfoType.None;
        // The slot stays empty until ApplyData gives it the base unit.
        ui_unit_slot.SetUserCharacter(null);

        attack_type = ui_unit_base.FindChild("attack_type").GetComponent<UISprite>();

        statGage = trans.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

        //Exp Info
        Transform expPath = ui_unit_base.FindChild("unit_info/remain_lv_exp");
        ExpInfoInit(expPath, unitExp);
        Transform skillExpPath = ui_unit_base.FindChild("unit_info/remain_ultimate_exp");
        ExpInfoInit(skillExpPath, ultimateExp);

        superSuccess = trans.FindChild("Super success").gameObject;
        greatSuccess = trans.FindChild("Great success").gameObject;
    }

    // Use this for initialization
    override protected void OnStart()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_UPGRADE_RESULT);

        SetTitle();
        ApplyData();
    }
    #endregion

    /// <summary>
    /// Finds one track's widgets by fixed child names under _path; the gain bar add_exp is taken as
    /// the first child of the exp bar.
    /// </summary>
    private void ExpInfoInit(Transform _path, ExpInfo _expinfo)
    {
        _expinfo.remainExp = _path.GetComponent<UILabel>();
        _expinfo.remainAni = _path.GetComponent<HOTweenLabelCounter>();

        _expinfo.getExp = _path.FindChild("expLabel/get_exp").GetComponent<UILabel>();
        _expinfo.currentLevel = _path.FindChild("levelInfo/currentLevel").GetComponent<UILabel>();
        _expinfo.nextLevel = _path.FindChild("levelInfo/nextLevel").GetComponent<UILabel>();

        _expinfo.exp = _path.FindChild("exp").GetComponent<UIProgressBar>();
        _expinfo.add_exp = _expinfo.exp.transform.GetChild(0).GetComponent<UIProgressBar>();

        _expinfo.levelUp = _path.FindChild("level up").GetComponent<UISprite>();
    }

    /// <summary>
    /// Draws one track for the level band _base is in now, with the gain measured against
    /// afterUsercharacter. Example: min 100, max 300, now 150, after 250 gives max_exp 200,
    /// total_exp 50, remain_exp 150 and getExp 100. The bar is then 0.25, the gain bar 0.75, the
    /// counter runs 150 to 50, and the duration is 0.75.
    /// </summary>
    private void ExpInfoSetting(ExpInfo _expInfo, UserCharacter _base, bool _playAni = false)
    {
        float max_exp, total_exp;
        int remain_exp, getExp;
        bool max = false;
        if (_expInfo == unitExp)
        {
            if (_base.isMaxLevel())
            {
                max = true;
            }
            max_exp = _base.exp_max_total - _base.exp_min_total;
            total_exp = _base.exp_now_total - _base.exp_min_total;
            remain_exp = _base.exp_max_total - _base.exp_now_total;
            // The whole gain of the upgrade, not only the part inside this band;
            // afterUsercharacter must be set before this runs.
            getExp = afterUsercharacter.exp_now_total - _base.exp_now_total;

            _expInfo.currentLevel.text = _base.level.ToString();
            _expInfo.nextLevel.text = afterUsercharacter.level.ToString();
        }
        else
        {
            if (_base.IsMaxUltimateLevel())
            {
                max = true;
            }
            max_exp = _base.exp_max_total_ultimate - _base.exp_min_total_ultimate;
            total_exp = _base.exp_now_total_ultimate - _base.exp_min_total_ultimate;
            remain_exp = _base.exp_max_total_ultimate - _base.exp_now_total_ultimate;
            getExp = afterUsercharacter.exp_now_total_ultimate - _base.exp_now_total_ultimate;

            _expInfo.currentLevel.text = _base.ultimate_level.ToString();
            _expInfo.nextLevel.text = afterUsercharacter.ultimate_level.ToString();
        }

        // At the level cap, the method returns before remainAni's from, to and duration are set,
        // so they keep their earlier values.
        if (max)
        {
            _expInfo.exp.gameObject.SetActive(true);

            _expInfo.exp.value = 1;
            _expInfo.getExp.gameObject.SetActive(false);
            _expInfo.add_exp.gameObject.SetActive(false);
            _expInfo.remainExp.text = "MAX";
            return;
        }

        _expInfo.exp.value = total_exp / max_exp;
        _expInfo.remainExp.text = string.Format("{0:N0}", remain_exp);
        _expInfo.remainAni.from = remain_exp;

        if (getExp > 0)
        {
            // 획득 경험치 계산
            total_exp += getExp;
            _expInfo.getExp.gameObject.SetActive(true);
            _expInfo.add_exp.gameObject.SetActive(true);
            _expInfo.getExp.text = string.Format("+{0:N0}", getExp);
            _expInfo.add_exp.value = total_exp / max_exp;
            // The "+N" label follows the end of the gain bar: a gain ratio of 0.75 puts it at x =
            // 388.5.
            _expInfo.getExp.transform.localPosition = new Vector2(518 * _expInfo.add_exp.value, 0f);

            // Clamped so the counter never goes below 0 or above the band size when the gain
            // passes the band's end.
            _expInfo.remainAni.to = Mathf.Clamp(_expInfo.remainAni.from - getExp, 0, (int)max_exp);
            // A fuller starting bar gives a shorter animation; UpdateExpAndLevel reuses this
            // duration for both the bar tween and the loop sound.
            _expInfo.remainAni.duration = 1 - _expInfo.exp.value;

            if (_playAni) _expInfo.remainAni.Play();
        }
        else
        {
            _expInfo.getExp.gameObject.SetActive(false);
            _expInfo.add_exp.gameObject.SetActive(false);
        }
    }

    private void SetTitle()
    {
        UILabel title = trans.FindChild("title").GetComponent<UILabel>();
        // TitleText is used as a game text key, not as the shown text.
        title.text = datamanager.GetGameText(TitleText);
    }

    /// <summary>
    /// Assumes SetBaseUnit has already run; with a null base, only the empty slot and stat gauge
    /// are set.
    /// </summary>
    void ApplyData()
    {
        ui_unit_slot.SetUserCharacter(baseUsercharacter);
        statGage.SetUserCharacter(baseUsercharacter, false);

        if (baseUsercharacter != null)
        {
            // Must run before UpdateExpAndLevel, which reads the bar values and remainAni.duration
            // that this sets.
            if (afterUsercharacter != null) SetExpGage();
            SetUnitAttackType();
        }

        // Success and None show no banner; the number formatted into text_exp_boost is 3 for
        // Fantastic and 2 for Great.
        switch (resultState)
        {
            case ResultState.Fantastic:
                superSuccess.SetActive(true);
                superSuccess.transform.FindChild("text").GetComponent<UILabel>().text = string.Format(datamanager.GetGameText("text_exp_boost"), 3);
                break;

            case ResultState.Great:
                greatSuccess.SetActive(true);
                greatSuccess.transform.FindChild("text").GetComponent<UILabel>().text = string.Format(datamanager.GetGameText("text_exp_boost"), 2);
                break;
        }

        if (resultState != ResultState.None)
        {
            // Each track steps through levels on its own Clone() result, and the level-up
            // callbacks change that object's exp and stats.
            UpdateExpAndLevel(baseUsercharacter.Clone());
            UpdateUltiExpAndLevel(baseUsercharacter.Clone());

            // The counter plays only on a track where ExpInfoSetting found a gain above zero.
            if (unitExp.add_exp.gameObject.activeSelf) unitExp.remainAni.Play();
            if (ultimateExp.add_exp.gameObject.activeSelf) ultimateExp.remainAni.Play();
        }
    }
    
    /// <summary>
    /// If the upgraded total reaches the end of _base's band, the bar fills to 1, and the
    /// completion handler raises _base to that band's cap and recurses through LevelUp. Otherwise,
    /// the bar tweens to the upgraded unit's ratio and the chain stops.
    /// </summary>
    void UpdateExpAndLevel(UserCharacter _base)
    {
        if (_base.isMaxLevel())
        {
            unitExp.exp.value = 1;
            return;
        }
        if (_base.exp_max_total <= afterUsercharacter.exp_now_total)
        {
            // The completion handler runs in order: flash level up, set the exp to the band cap,
            // recompute stats, then read _base.level back for the label and stat gauge.
            HOTween.To(unitExp.exp, unitExp.remainAni.duration, new TweenParms().Prop("value", 1f).OnComplete(() =>
            {
                StartCoroutine(LevelUpProsess(unitExp.levelUp));

                // 현재 유닛 데이터 변경
                _base.exp_now_total = _base.exp_max_total;
				_base.UserUnit.unit_total_exp = _base.exp_max_total;

                // 스텟 재계산
                _base.SetCurrentUnitStat();
                
                // 레벨 변경
                unitExp.currentLevel.text = _base.level.ToString();
                
                // 수치 변경
                statGage.SetUserCharacterUpgrade(_base, afterUsercharacter, 0, 0, 0, false);
                
                // 레벨업 계산
                if (_base.isMaxLevel())
                {
                    unitExp.remainExp.text = "MAX";
                    unitExp.getExp.gameObject.SetActive(false);
                }
                else
                {
                    // The chain ends once isMaxLevel holds, or once a later call finds the
                    // upgraded total inside the band.
                    StartCoroutine(LevelUp(_base));
                }
                }));
        }
        else
        {
            HOTween.To(unitExp.exp, unitExp.remainAni.duration, new TweenParms().Prop("value", afterUsercharacter.expRatio));
        }
        Singleton<FGSoundManager>.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, unitExp.remainAni.duration);
    }

    /// <summary>
    /// After a 0.5 s pause on the full bar, resets the bar to 0. It then tweens the next band and
    /// redraws the labels with the counter playing.
    /// </summary>
    IEnumerator LevelUp(UserCharacter _base)
    {
        yield return new WaitForSeconds(0.5f);

        unitExp.exp.value = 0;

        yield return new WaitForSeconds(0.1f);

        UpdateExpAndLevel(_base);
        ExpInfoSetting(unitExp, _base, true);
    }

    /// <summary>
    /// Mirrors UpdateExpAndLevel for the ultimate track, using the ultimate fields and
    /// expRatio_Ultimate; it does not update the stat gauge.
    /// </summary>
    void UpdateUltiExpAndLevel(UserCharacter _base)
    {
        if (_base.IsMaxUltimateLevel())
        {
            ultimateExp.exp.value = 1;
            return;
        }

        if (_base.exp_max_total_ultimate <= afterUsercharacter.exp_now_total_ultimate)
        {
            HOTween.To(ultimateExp.exp, ultimateExp.remainAni.duration, new TweenParms().Prop("value", 1f).OnComplete(() =>
            {
                StartCoroutine(LevelUpProsess(ultimateExp.levelUp));

                // 현재 유닛 데이터 변경
                _base.exp_now_total_ultimate = _base.exp_max_total_ultimate;
                _base.UserUnit.ultimateskill_exp = _base.exp_max_total_ultimate;

                // 스텟 재계산
                _base.SetCurrentUnitStat();

                // 레벨 변경
                ultimateExp.currentLevel.text = _base.ultimate_level.ToString();

                // 레벨업 계산
                if (_base.IsMaxUltimateLevel())
                {
                    ultimateExp.remainExp.text = "MAX";
                    ultimateExp.getExp.gameObject.SetActive(false);
                }
                else
                {
                    StartCoroutine(SkillLevelUp(_base));
                }
            }));
        }
        else
        {
            HOTween.To(ultimateExp.exp, ultimateExp.remainAni.duration, new TweenParms().Prop("value", afterUsercharacter.expRatio_Ultimate));
        }
        Singleton<FGSoundManager>.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, ultimateExp.remainAni.duration);
    }

    IEnumerator SkillLevelUp(UserCharacter _base)
    {
        yield return new WaitForSeconds(0.5f);

        ultimateExp.exp.value = 0;

        yield return new WaitForSeconds(0.1f);

        // Like LevelUp: the next band's tween starts before ExpInfoSetting recomputes the duration
        // for the new band.
        UpdateUltiExpAndLevel(_base);
        ExpInfoSetting(ultimateExp, _base, true);
    }

    /// <summary>
    /// Plays the level-up sprite and then fades it out over 1 s. A second level-up that comes while
    /// it is still visible kills its fade, restores alpha and restarts the clip instead of turning
    /// it on again.
    /// </summary>
    IEnumerator LevelUpProsess(UISprite levelUp)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_RESULT_RANK);

        if (levelUp.gameObject.activeInHierarchy)
        {
            HOTween.Kill(levelUp);

            levelUp.alpha = 1;
            levelUp.GetComponent<Animation>().Play("level up_ani");
        }
        else
        {
            levelUp.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(1f);

        HOTween.To(levelUp, 1f, new TweenParms().Prop("alpha", 0f).OnComplete(() =>
        {
            levelUp.gameObject.SetActive(false);
        }));
    }

    void OnDestroy()
    {
        // Stops the LevelUp, SkillLevelUp and LevelUpProsess coroutines when the popup goes away.
        StopAllCoroutines();
    }

    #region Set Resoures

    private void SetExpGage()
    {
        ExpInfoSetting(unitExp, baseUsercharacter);
        ExpInfoSetting(ultimateExp, baseUsercharacter);
    }

    void SetUnitAttackType()
    {
        // Reads the character from the slot, so this must run after ApplyData has given it one.
        attack_type.spriteName = ui_unit_slot.userCharacter.GetAttackTypeImgName();
        attack_type.MakePixelPerfect();

        GameObject chargingStarInfoParent = attack_type.transform.FindChild("timing_shot").gameObject;
        // The timing_shot marker shows only when timing_tick is above zero.
        if (ui_unit_slot.userCharacter.timing_tick > 0)
        {
            chargingStarInfoParent.SetActive(true);
        }
        else
        {
            chargingStarInfoParent.SetActive(false);
        }
    }
    #endregion

    #region Base method
    /// <summary>
    /// Sets only the base unit: resultState stays None and afterUsercharacter stays unset, so no
    /// gauge animation runs.
    /// </summary>
    public void SetBaseUnit(UserCharacter Unit)
    {
        baseUsercharacter = Unit;
    }

    public void SetBaseUnit(UserCharacter baseUnit, UserCharacter afterUnit, string _result)
    {
        baseUsercharacter = baseUnit;
        afterUsercharacter = afterUnit;

        // The base unit's stats are recomputed with the upgraded luck and boost values, so the
        // stat gauge starts from them.
        baseUsercharacter.UserUnit.unit_luck_point = afterUsercharacter.luck_point;
        baseUsercharacter.UserUnit.boost_attack = afterUsercharacter.boost_attack;
        baseUsercharacter.UserUnit.boost_distance = afterUsercharacter.boost_distance;
        baseUsercharacter.UserUnit.boost_hp = afterUsercharacter.boost_hp;

        baseUsercharacter.SetCurrentUnitStat();
        
        // The result string is matched against the enum names; any other value, null included,
        // gives None.
        if (_result == ResultState.Success.ToString())
        {
            resultState = ResultState.Success;
        }
        else if (_result == ResultState.Great.ToString())
        {
            resultState = ResultState.Great;
        }
        else if (_result == ResultState.Fantastic.ToString())
        {
            resultState = ResultState.Fantastic;
        }
        else
        {
            resultState = ResultState.None;
        }
    }
    #endregion

    private void OnClickButtonOk(GameObject go)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        OnPopupOk();
    }
}
