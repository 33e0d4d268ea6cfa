/*
 * Runs the screens shown after a stage, one phase at a time: MVP and unit experience, mission rank
 * and new units, clear and lucky-bonus rewards, user rank-up, friend requests and, in multiplayer
 * battle mode, battle result and tier-up, then picks the next scene. Each phase is an MVPUIState
 * value with an Enter coroutine of matching name and sometimes an Exit one, and the flow moves on
 * by assigning CurrentState from a tap handler or from NewFriendCheck. Gains come from comparing
 * pre-stage backups of the team and user info with current data, and the backup team is shown
 * first so experience bars can animate up to the current values. Tap handlers share two flags:
 * SKIP shortens the running Enter coroutine, and NextState, set when that coroutine ends, lets the
 * next tap advance. TouchScreen and each panel's collider are switched on as a phase becomes ready
 * for taps and off again when it is left.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using System.Linq;
using System;

public class MVPUIManager : StateMachineBase
{
    /// <summary>
    /// Cached by the root property on first access, so the "UI Root" scene lookup runs once per
    /// instance rather than on every use.
    /// </summary>
    private UIRoot _root;
    public GameObject ui_game_result;
    public GameObject ui_mission_rank;
    public GameObject ui_quest_bonus;
    public GameObject ui_rank_up;
    public GameObject ui_friend;
    public GameObject ui_friend_multi;
    public GameObject ui_black;
    public GameObject ui_result_battle;
    public GameObject ui_tier_up;
    public GameObject ui_line_rank_up;
    private GameObject TouchScreen;
    
    /// <summary>
    /// Filled from the scene rather than in code, because OnAwake reads these slots before anything
    /// here assigns them. Indexes 0 to 3 are read by Initialize, StateTitleEnter and
    /// NewFriendCheck, so the array needs at least four entries, in team order.
    /// </summary>
    public UIUnitSlot[] playUnitSlots;
    /// <summary>
    /// One entry per playUnitSlots entry at the same index, built in OnAwake, holding that slot's
    /// experience bar and gained-experience label.
    /// </summary>
    private MVPUIManager.ExpInfo[] expInfos;
    [SerializeField]
    private UserCharacter friend;
	public UITexture ui_textuer_character;

    /// <summary>
    /// Team as it was before the stage, or the current team when no backup exists. Initialize puts
    /// these pre-stage characters in the slots so UpdateExpAndLevel can animate from their
    /// experience up to currentUserCharacterList.
    /// </summary>
    [SerializeField]
    private BattleTeam battleTeamBackupData;
    [SerializeField]
    private OutCellTeam outCellTeamBackupData;
    [SerializeField]
    private ApiUserInfo userInfoBackupData;
    [SerializeField]
    private ApiUserInfo userInfoCurrentData;

    private DataManager dataManager;
    private GameObject unitSlotObj;
    /// <summary>
    /// Post-stage characters in team order; its index matches playUnitSlots and is the list that
    /// mvpUnitIndex points into.
    /// </summary>
    private List<UserCharacter> currentUserCharacterList;
    private ResultMissionData resultMissionData;

    /// <summary>
    /// Characters of other multiplayer party members, filled by NewFriendCheck with at most one
    /// entry per user oid; the list order decides which friend_N panel each one gets.
    /// </summary>
    private List<UserCharacter> multiFriendInvite = new List<UserCharacter>();

    private bool isUserLevelUp;
    private bool isTierUp;
    private bool isLineRankUp;

    private bool isFriend;

    [SerializeField]
    private bool NextState;
    [SerializeField]
    private bool SKIP;

    /// <summary>
    /// Latched true by MultiFriendRequest once any relationship entry reports an achieved point;
    /// StateFriendMultiEnter then shows the reward popup before it offers the confirm button.
    /// </summary>
    private bool RELATIONSHIP_REWARD;

    private static PopupMessage popupMessage;

    /// <summary>
    /// Looks up the root object by name on first use and caches it; OnAwake finds every result
    /// panel under this root.
    /// </summary>
    public UIRoot root
    {
        get
        {
            if (_root == null)
            {
                _root = GameObject.Find("UI Root").GetComponent<UIRoot>();
            }
            return _root;
        }
    }

    /// <summary>
    /// Phases of the result flow. Each value has an Enter coroutine with the same name plus "Enter"
    /// (StateTitle and StateTitleEnter, for example), and some also have an Exit, so a renamed
    /// value needs its coroutines renamed too. Single-play order is Intro, Title, MissionRank,
    /// QuestBonus, then RankUp when the level rose, then a friend or line-rank phase, then GoLobby;
    /// multiplayer battle mode starts at ResultBattle and may pass through TierUp.
    /// </summary>
    [Beebyte.Obfuscator.Skip]
    private enum MVPUIState
    {
        StateIntro,
        StateTitle,
        StateMissionRank,
        StateQuestBonus,
        StateRankUp,
        StateFriend,
        StateFriendMulti,
        StateExit,
        StateGoLobby,
        StateResultBattle,
        StateTierUp,
        StateLineRankUp,
    }

    /// <summary>
    /// What the stage earned, filled in OnAwake: coin and exp are current minus backup totals, and
    /// stageRank comes from the last clear result when one exists. The four mission flags are all
    /// set false there.
    /// </summary>
    private class ResultMissionData
    {
        public long coin;
        public int exp;
        public StageRank stageRank;
        public bool[] missionCleard = new bool[4];
    }

    /// <summary>
    /// Runs before Start. Finds each result panel by name under the UI root, hooks up its tap
    /// handler and turns off the colliders that a later phase turns back on. Then loads the team
    /// and user snapshots, works out the gains, finds the MVP slot, flags a level-up or tier-up and
    /// builds one ExpInfo per unit slot.
    /// </summary>
    protected override void OnAwake()
    {
        dataManager = DataManager.Instance;

        Transform uiRootTransform = root.transform;

        ui_game_result = uiRootTransform.FindChild("ui_game_result").gameObject;
        // Taps on the first panel stay off until StateIntroEnter enables its collider, so
        // SkipMVPUI can't fire before the title phase starts.
        ui_game_result.GetComponent<Collider2D>().enabled = false;
        ui_game_result.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipMVPUI));

        ui_mission_rank = uiRootTransform.FindChild("ui_mission_rank").gameObject;
        ui_mission_rank.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipMissionRank));


        ui_quest_bonus = uiRootTransform.FindChild("ui_quest_bonus").gameObject;
        ui_quest_bonus.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipQuestBonus));


        ui_rank_up = uiRootTransform.FindChild("ui_rank_up").gameObject;
        ui_rank_up.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipRankUp));


        ui_friend = uiRootTransform.FindChild("ui_friend").gameObject;
        ui_friend_multi = uiRootTransform.FindChild("ui_friend_multi").gameObject;
        ui_result_battle = uiRootTransform.FindChild("ui_result_battle").gameObject;
        ui_result_battle.GetComponent<Collider2D>().enabled = false;
        ui_result_battle.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipResultBattle));
        ui_tier_up = uiRootTransform.FindChild("ui_tier_up").gameObject;
        ui_tier_up.GetComponent<Collider2D>().enabled = false;
        ui_tier_up.GetComponent<UIButton>().onClick.Add(new EventDelegate(SkipTierUp));
        ui_line_rank_up = uiRootTransform.FindChild("ui_line_rank_up").gameObject;
        ui_line_rank_up.GetComponent<Collider2D>().enabled = false;
        ui_line_rank_up.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickLineRankUpTouch));

        ui_black = uiRootTransform.FindChild("ui_black").gameObject;

        ui_textuer_character = ui_game_result.transform.FindChild("ui_character_group/ui_mvp_character").GetComponent<UITexture>();

        // Slot prefab that the quest-bonus phase uses for clear-loot and lucky-bonus reward slots.
        unitSlotObj = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

        #region Touch Screen
        TouchScreen = uiRootTransform.FindChild("TouchScreen").gameObject;
        TouchScreen.SetActive(false);
        #endregion

        //배틀팀 초기화
        battleTeamBackupData = dataManager.GetBattleTeamBackupData();
        // With no backup, the team shown first is the current team itself, so the experience bars
        // have nothing to animate.
        if (battleTeamBackupData == null) battleTeamBackupData = dataManager.GetCurrentBattleTeam();//배틀팀
        friend = dataManager.GetBattleTeam().GetFriendCharacter();//프렌드 정보

        //아우트셀 팀 초기화
        if (dataManager.SelectedMode == SingleModeType.OutCell)
        {
            // The OutCell snapshot is loaded only in OutCell mode, and Initialize reads it only in
            // that mode as well.
            outCellTeamBackupData = dataManager.GetOutCellTeamBackupData();
            if (outCellTeamBackupData == null) outCellTeamBackupData = dataManager.GetCurrentOutCellTeam();
        }

        resultMissionData = new ResultMissionData();

        //유저 정보 초기화
        userInfoBackupData = dataManager.BackupUserInfo;
        userInfoCurrentData = AppManager.Instance.userInfo;

        if (userInfoBackupData == null) userInfoBackupData = AppManager.Instance.userInfo;

        // Gain is current total minus backup total after casting both to int, e.g. 1500 - 1200 =
        // 300 exp. The coin gain is taken the same way, but on the long values without a cast.
        resultMissionData.exp = (int)userInfoCurrentData.total_exp - (int)userInfoBackupData.total_exp;// 클리어하면서 획득한 경험치
        resultMissionData.coin = userInfoCurrentData.game_money - userInfoBackupData.game_money;// 클리어하면서 획득한 골드

        resultMissionData.missionCleard[0] = false;
        resultMissionData.missionCleard[1] = false;
        resultMissionData.missionCleard[2] = false;
        resultMissionData.missionCleard[3] = false;
        // Slot 3 is the MVP when there is no last clear result or no character's uid matches
        // mvp_unit. For example, if mvp_unit equals the uid at index 1, the loop below sets the
        // index to 1 and stops.
        dataManager.mvpUnitIndex = 3;

        if (dataManager.SelectedMode == SingleModeType.OutCell)
        {
            currentUserCharacterList = dataManager.GetCurrentOutCellTeam().ToUserCharacterList();
        }
        else
        {
            currentUserCharacterList = dataManager.GetBattleTeam().ToUserCharacterList();
        }

        //클리어 결과데이터 스테이지 랭크 초기화
        if (dataManager.LastClearResult != null)
        {
            resultMissionData.stageRank = dataManager.LastClearResult.stage_clear_rank;

            for (int i = 0; i < currentUserCharacterList.Count; i++)
            {
                if (currentUserCharacterList[i].uid == dataManager.LastClearResult.mvp_unit)
                {
                    dataManager.mvpUnitIndex = i;
                    break;
                }
            }
        }

        // The MVP portrait is loaded now but starts at zero scale.
        UserCharacter mvpChar = currentUserCharacterList[dataManager.mvpUnitIndex];

        ui_textuer_character.mainTexture = ResourceHelper.LoadCharacterImage(mvpChar.resImage);
        ui_textuer_character.transform.localScale = Vector3.zero;
        // Shows the double-exp badge on the MVP slot. In multiplayer any slot can get it. In
        // single play it is left off when the MVP is slot 3, unless the mode is OutCell; that slot
        // is the one Initialize shows without level info in single non-OutCell play.
        if (dataManager.IsMultiPlay)
        {
            playUnitSlots[dataManager.mvpUnitIndex].transform.FindChild("ui_expx2").gameObject.SetActive(true);
        }
        else
        {
            if (dataManager.mvpUnitIndex != 3 || dataManager.SelectedMode == SingleModeType.OutCell)
                playUnitSlots[dataManager.mvpUnitIndex].transform.FindChild("ui_expx2").gameObject.SetActive(true);
        }

        FGSoundManager.Instance.StopAll();
        FGSoundManager.Instance.PlayBGM(FGSoundDefine.BGM_REWORD, true);

        isUserLevelUp = false;
        // Strict comparisons: equal level or grade means no extra phase. A level-up sends
        // QuestBonus on to StateRankUp, and a tier-up sends ResultBattle on to StateTierUp.
        if (userInfoCurrentData.user_level > userInfoBackupData.user_level) isUserLevelUp = true;

        isTierUp = false;
        if (userInfoCurrentData.ovsobattlescoregrade > userInfoBackupData.ovsobattlescoregrade) isTierUp = true;

        isLineRankUp = false;

        int count = playUnitSlots.Length;
        expInfos = new ExpInfo[count];

        // Caches each slot's progress bar and the "get" label under it, and hides the friend
        // marker that UpdateExpAndLevel turns back on for units owned by other users.
        for (int i = 0; i < count; ++i)
        {
            ExpInfo expInfo = new ExpInfo();
            expInfo.exp = playUnitSlots[i].transform.FindChild("ui_slot_frame/ui_exp").GetComponent<UIProgressBar>();
            expInfo.getExp = expInfo.exp.transform.FindChild("get").GetComponent<UILabel>();
            expInfos[i] = expInfo;
            playUnitSlots[i].transform.FindChild("ui_slot_frame/friend").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Initialize must fill the slots before the first phase starts, because the title phase reads
    /// each slot's character as the starting point of its experience animation. Multiplayer battle
    /// mode hides the MVP panel and opens on the battle result; every other mode starts at the
    /// intro.
    /// </summary>
    private void Start()
    {
        Initialize();
        AppManager.Instance.GoogleAchieveHandle();

        if (dataManager.SelectedPlayMode == GamePlayMode.MultiBattleMode)
        {
            ui_game_result.SetActive(false);
            CurrentState = MVPUIState.StateResultBattle;
        }
        else
        {
            CurrentState = MVPUIState.StateIntro;
        }
    }

    /// <summary>
    /// Puts the four pre-stage characters into the slots, from the OutCell backup in OutCell mode
    /// and from the battle-team backup otherwise. In single non-OutCell play, slot 3 gets
    /// InfoType.None instead of Level. A click on a slot acts as a tap on the MVP panel and a long
    /// press opens unit details.
    /// </summary>
    private void Initialize()
    {
        //유저유닛 정보 세팅
        for (int i = 0; i < 4; ++i)
        {
            UserCharacter userUnit;
            if (dataManager.SelectedMode == SingleModeType.OutCell)
            {
                userUnit = outCellTeamBackupData.GetUserCharacter(i);
                playUnitSlots[i].infoType = UIUnitSlot.InfoType.Level;
            }
            else
            {
                userUnit = battleTeamBackupData.GetUserCharacter(i);
                playUnitSlots[i].infoType = UIUnitSlot.InfoType.Level;
                if (!dataManager.IsMultiPlay)
                {
                    if (i == 3) playUnitSlots[i].infoType = UIUnitSlot.InfoType.None;
                }
            }
            playUnitSlots[i].SetUserCharacter(userUnit);
            playUnitSlots[i].onClick = OnClickMVPUnit;
            playUnitSlots[i].onLongClick = OnClickUnitDetail;
        }
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateIntroEnter()
    {
        // The collider is turned on only after the state becomes StateTitle, so the first tap that
        // can reach SkipMVPUI passes its state check.
        yield return new WaitForSeconds(0.5f);

        CurrentState = MVPUIState.StateTitle;
        ui_game_result.GetComponent<Collider2D>().enabled = true;
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateTitleEnter()
    {
        // Counts finished slots: null slots count at once, and each other slot counts when
        // UpdateExpAndLevel calls its finish callback. The coroutine polls every frame until all
        // four are done.
        int count = 0;

        Transform ef_mvp = ui_game_result.transform.FindChild("ui_center_group/ui_center_group/mvp_01/ef_result_mvp_popub");
        ef_mvp.gameObject.SetActive(true);
        ef_mvp = ui_game_result.transform.FindChild("ui_center_group/ui_center_group/mvp_01/ef_result_mvp_Loop");
        ef_mvp.gameObject.SetActive(true);

        for (int i = 0; i < ef_mvp.childCount; i++)
        {
            // Fades every child of the looping MVP effect to full alpha over 0.3 seconds.
            HOTween.To(ef_mvp.GetChild(i).GetComponent<UIWidgetAlpha>(), 0.3f, new TweenParms().Prop("alpha", 1));
        }

        UserCharacter uc = currentUserCharacterList[dataManager.mvpUnitIndex];

        if (uc.soundData != null)
        {
            // Picks a random non-empty MVP voice line. Random.Range with int bounds excludes the
            // upper bound, so with 3 names the index is 0, 1 or 2; with none, no sound plays.
            string[] names = uc.soundData.soundMVP.Where(s => !string.IsNullOrEmpty(s)).ToArray();

            if (names.Length > 0)
            {
                FGSoundManager.Instance.PlayOneChanel(names[UnityEngine.Random.Range(0, names.Length)]);
            }
        }

        for (int i = 0; i < 4; ++i)
        {
            UserCharacter currentUsercharacter = currentUserCharacterList[i];
            if (currentUsercharacter != null)
            {
                UpdateExpAndLevel(playUnitSlots[i], expInfos[i], currentUsercharacter, () =>
                {
                    count++;
                });
            }
            else
            {
                count++;
            }
        }

        while (count < 4)
        {
            yield return null;
        }

        // A short pause after the last bar finishes; after it, a tap advances instead of skipping.
        yield return new WaitForSeconds(0.3f);
        NextState = true;
        TouchScreen.SetActive(true);
    }

    private void OnClickMVPUnit(UIUnitSlot item)
    {
        SkipMVPUI();
    }

    /// <summary>
    /// Acts only in the title phase. The first tap jumps the result animation to the end of its
    /// idle state, sets SKIP and completes running tweens; once NextState is set, a tap disables
    /// the panel's collider, clears both flags and hides TouchScreen before it moves to the mission
    /// rank.
    /// </summary>
    private void SkipMVPUI()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateTitle)
        {
            return;
        }

        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_game_result.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;

            TouchScreen.SetActive(false);
            CurrentState = MVPUIState.StateMissionRank;
        }
        else
        {
            // Normalized time 1.0 on layer 0 puts the idle animation at its last frame.
            ui_game_result.GetComponent<Animator>().Play("Result Animation Idle", 0, 1.0f);
            SKIP = true;
            HOTween.Complete();
        }
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateTitleExit()
    {
        // Slides the character and center groups 640 units left, relative to where they are now,
        // while the panel's "Out" animation plays.
        Transform ui_character_group = ui_game_result.transform.FindChild("ui_character_group");

        HOTween.To(ui_character_group, 0.5f, new TweenParms()
                                    .Prop("localPosition", new Vector3(-640.0f, 0.0f), true)
                                    .Ease(EaseType.EaseOutCubic));


        Transform ui_center_group = ui_game_result.transform.FindChild("ui_center_group");

        HOTween.To(ui_center_group, 0.5f, new TweenParms()
                                       .Prop("localPosition", new Vector3(-640.0f, 0.0f), true)
                                       .Ease(EaseType.EaseOutCubic));

        Animator ani = ui_game_result.GetComponent<Animator>();
        ani.Play("Result Animation Out");

        // Waits one frame first so the animator has switched to "Out"; reading the state info in
        // the same frame could give the length of the state before it.
        yield return null;
        yield return new WaitForSeconds(ani.GetCurrentAnimatorStateInfo(0).length);
        ui_game_result.SetActive(false);
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateMissionRankEnter()
    {
        // Shows the mission-rank panel, cuts already-rewarded units from the new-unit list, counts
        // up the coin and exp gains, reveals the stage rank and then lists the remaining new units
        // one slot at a time, honouring SKIP at each step.
        yield return new WaitForSeconds(0.5f);

        ui_mission_rank.SetActive(true);
        AnimationEnter(ui_mission_rank.transform);

        Transform missionRankTransform = ui_mission_rank.transform;
        GameObject goWindow = missionRankTransform.FindChild("window").gameObject;
        GameObject goTop = missionRankTransform.FindChild("top").gameObject;
        Transform windowTransform = goWindow.transform;

        #region NEW Character Count Check
        // Gathers character ids that other panels already show (clear loot, lucky bonus,
        // relationship and chapter units, episode reward) so they can be taken out of newUnitList
        // and not listed twice.
        List<int> removeIndex = new List<int>();
        int chapterGold = 0;

        removeIndex.Add(dataManager.ClearLootData.general_loot);
        // Rank loot counts only on an S rank, the same condition the quest-bonus phase uses before
        // it shows that slot.
        if (resultMissionData.stageRank == StageRank.S)
        {
            removeIndex.Add(dataManager.ClearLootData.rank_loot);
        }
        removeIndex.Add(dataManager.ClearLootData.event_loot);
        if (dataManager.IsMultiPlay)
        {
            for (int i = 0; i < dataManager.BonusGameLootDataList.Count; i++)
            {
                removeIndex.Add(dataManager.BonusGameLootDataList[i].item1);
                removeIndex.Add(dataManager.BonusGameLootDataList[i].item2);
            }

            if (dataManager.RelationshipReward.li_unit != null)
            {
                for (int i = 0; i < dataManager.RelationshipReward.li_unit.Length; i++)
                {
                    removeIndex.Add(dataManager.RelationshipReward.li_unit[i].unit_id);
                }
            }
        }
        else
        {
            removeIndex.Add(dataManager.BonusGameLootData.item1);
            removeIndex.Add(dataManager.BonusGameLootData.item2);
        }

        if (dataManager.ChapterReward.li_unit != null)
        {
            for (int i = 0; i < dataManager.ChapterReward.li_unit.Length; i++)
            {
                removeIndex.Add(dataManager.ChapterReward.li_unit[i].unit_id);
            }
        }

        if (dataManager.EpisodePointReward != null)
        {
            removeIndex.Add(dataManager.EpisodePointReward.reward_oid);
        }

        // Zero ids are skipped. Each remaining id removes only the first matching entry, e.g. if
        // general_loot is 1001 and newUnitList holds two units with char_id 1001, one of them
        // stays in the list.
        for (int i = 0; i < removeIndex.Count; i++)
        {
            if (removeIndex[i] == 0) continue;
            for (int j = 0; j < dataManager.newUnitList.Count; j++)
            {
                if (removeIndex[i] == dataManager.newUnitList[j].char_id)
                {
                    dataManager.newUnitList.Remove(dataManager.newUnitList[j]);
                    break;
                }
            }
        }

        if (dataManager.ChapterReward.reward_oid == 2)
        {
            chapterGold += dataManager.ChapterReward.reward_value;
        }

        if (dataManager.IsMultiPlay)
        {
            for (int i = 0; i < dataManager.RelationshipReward.li_relationship.Length; i++)
            {
                if (dataManager.RelationshipReward.li_relationship[i].rspoint_reward_oid == 2)
                {
                    chapterGold += dataManager.RelationshipReward.li_relationship[i].rspoint_reward_value;
                }
            }
        }

        // More than 10 new units turns on the drag panel, and a tap on its first child also counts
        // as a tap on the mission-rank panel.
        if (dataManager.newUnitList.Count > 10)
        {
            GameObject dragPanel = windowTransform.FindChild("list/Drag Panel").gameObject;
            dragPanel.SetActive(true);
            FGEventListener.Get(dragPanel.transform.GetChild(0).gameObject).onClick = SkipMissionRank;
        }
        else
        {
            windowTransform.FindChild("list/Drag Panel").gameObject.SetActive(false);
        }

        #endregion

        HOTweenLabelCounter totalCounterCoin = windowTransform.FindChild("total_coin").GetComponent<HOTweenLabelCounter>();
        HOTweenLabelCounter totalCounterExp = windowTransform.FindChild("total_exp").GetComponent<HOTweenLabelCounter>();

        // Coin and exp counters run to this stage's gains; the looping count sound lasts as long
        // as the coin counter.
        totalCounterCoin.to = (int)resultMissionData.coin;
        totalCounterCoin.Play();

        totalCounterExp.to = resultMissionData.exp;
        totalCounterExp.Play();

        FGSoundManager.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, totalCounterCoin.duration);

        if (dataManager.LastClearResult != null)
        {
            UILabel stageName = goTop.transform.FindChild("title1").GetComponent<UILabel>();
            stageName.text = dataManager.GetStageDataById(dataManager.LastClearResult.stage_id).Name;
        }

        yield return new WaitForSeconds(1.0f);
        // The collider comes on only after a one-second wait, so taps from then on reach
        // SkipMissionRank.
        ui_mission_rank.GetComponent<Collider2D>().enabled = true;

        #region Stage Rank
        GameObject rank_group = windowTransform.FindChild("rank_group").gameObject;
        rank_group.SetActive(true);

        UISprite spriteRank = rank_group.transform.FindChild("rank_ani/rank_01").GetComponent<UISprite>();
        spriteRank.spriteName = SpriteNameHelper.GetStageRankName(resultMissionData.stageRank);
        spriteRank.MakePixelPerfect();

        spriteRank = rank_group.transform.FindChild("rank_ani/rank_02").GetComponent<UISprite>();
        spriteRank.spriteName = SpriteNameHelper.GetStageRankName(resultMissionData.stageRank);
        spriteRank.MakePixelPerfect();

        // Relative tween: it lowers rank_02's scale by 1 on each axis over 0.3 seconds.
        HOTween.To(spriteRank.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(-1, -1, -1), true).Ease(EaseType.EaseOutCubic));

        rank_group.transform.FindChild("rank_ani").gameObject.SetActive(true);
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_RESULT_RANK);
        #endregion

        // Two pauses of 0.5 seconds each, or 0.1 seconds each if a tap has already set SKIP.
        yield return new WaitForSeconds(SKIP ? 0.1f : 0.5f);

        yield return new WaitForSeconds(SKIP ? 0.1f : 0.5f);

        #region New Character Reward
        UIGrid grid = windowTransform.FindChild("list").GetComponentInChildren<UIGrid>();
        GameObject ui_unit_slot_prefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

        // Each new unit gets a slot under the grid, starting at zero scale. SKIP is checked on
        // every pass, so after a tap mid-list the remaining slots appear at 0.8 scale at once
        // instead of growing one by one with a 0.3-second wait each.
        for (int i = 0; i < dataManager.newUnitList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(ui_unit_slot_prefab);
            go.name = "ui_unit_slot";

            UIUnitSlot unitSlot = go.GetComponent<UIUnitSlot>();
            unitSlot.infoType = UIUnitSlot.InfoType.None;
            unitSlot.SetUserCharacter(dataManager.newUnitList[i]);
            unitSlot.onClick = SkipMissionRankSlot;
            unitSlot.onLongClick = OnClickUnitDetail;

            Transform t = unitSlot.transform;
            t.parent = grid.transform;
            t.localScale = Vector3.zero;

            if (SKIP)
            {
                t.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                grid.Reposition();
            }
            else
            {
                FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_CRYSTAL);
                HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.8f, 0.8f, 0.8f)).Ease(EaseType.EaseInOutCubic));

                grid.Reposition();
                yield return new WaitForSeconds(0.3f);
            }
        }
        #endregion

        yield return new WaitForSeconds(SKIP ? 0.1f : 0.3f);
        NextState = true;
        TouchScreen.SetActive(true);
    }

    /// <summary>
    /// Same two-step tap handling as SkipMVPUI, limited to the mission-rank phase; when it
    /// advances, the next phase is the quest bonus.
    /// </summary>
    private void SkipMissionRank()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateMissionRank)
        {
            return;
        }

        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_mission_rank.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive(false);
            CurrentState = MVPUIState.StateQuestBonus;
        }
        else
        {
            SKIP = true;
            HOTween.Complete();
        }
    }

    /// <summary>
    /// Slot click handlers carry the clicked slot; this one ignores it and forwards to the panel's
    /// tap handler.
    /// </summary>
    private void SkipMissionRankSlot(UIUnitSlot item)
    {
        SkipMissionRank();
    }

    /// <summary>
    /// Long-press handler shared by every slot on these screens: plays the touch sound and opens
    /// that unit's details.
    /// </summary>
    private void OnClickUnitDetail(UIUnitSlot item)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        item.ShowUnitDetail(false);

    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateMissionRankExit()
    {
        // Exit coroutines start the shared exit tweens; AnimationExit deactivates the panel about
        // half a second later.
        AnimationExit(ui_mission_rank.transform);
        yield return null;
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateQuestBonusEnter()
    {
        // Shows the reward panel, turns on its collider after one second, then reveals the clear
        // loot and lucky-bonus rewards with short waits in between.
        yield return new WaitForSeconds(0.5f);

        ui_quest_bonus.SetActive(true);
        AnimationEnter(ui_quest_bonus.transform);
        Transform questBonusWindow = ui_quest_bonus.transform.FindChild("window");

        yield return new WaitForSeconds(1f);

        ui_quest_bonus.GetComponent<Collider2D>().enabled = true;


        // Clear Reward
        Transform tempTrans = questBonusWindow.transform.FindChild("quest_rewards");

        // One variable is reused for every slot created below; the handlers set after each
        // creation go on the slot it holds at that moment.
        UIUnitSlot unitSlot = null;

        // Clear loot appears in a fixed order: general, rank (only with an S rank), then event. A
        // zero id skips that slot and its wait.
        if (dataManager.ClearLootData.general_loot != 0)
        {
            unitSlot = NGUITools.AddChild(tempTrans.FindChild("general").gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
            ClearRewardSlotSetting(unitSlot, dataManager.ClearLootData.general_loot);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;

            if (!SKIP) FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_CRYSTAL);

            yield return new WaitForSeconds(SKIP ? 0.1f : 0.5f);
        }

        if (resultMissionData.stageRank == StageRank.S && dataManager.ClearLootData.rank_loot != 0)
        {
            GameObject rank = tempTrans.FindChild("rank").gameObject;
            rank.SetActive(true);
            unitSlot = NGUITools.AddChild(rank, unitSlotObj).GetComponent<UIUnitSlot>();
            ClearRewardSlotSetting(unitSlot, dataManager.ClearLootData.rank_loot);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;

            if (!SKIP) FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_CRYSTAL);

            yield return new WaitForSeconds(SKIP ? 0.1f : 0.5f);
        }

        if (dataManager.ClearLootData.event_loot != 0)
        {
            GameObject eventObj = tempTrans.FindChild("event").gameObject;
            eventObj.SetActive(true);
            unitSlot = NGUITools.AddChild(eventObj, unitSlotObj).GetComponent<UIUnitSlot>();
            ClearRewardSlotSetting(unitSlot, dataManager.ClearLootData.event_loot);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;

            if (!SKIP) FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_CRYSTAL);

            yield return new WaitForSeconds(SKIP ? 0.1f : 0.5f);
        }

        List<NetworkUser> userList = dataManager.GetNetworkUserList();
        tempTrans = questBonusWindow.FindChild("lucky_bonus");
        //Lucky Bonus Reward
        if (dataManager.IsMultiPlay)
        {
            // Only connected users get a panel. For each one, the team slot whose unit has that
            // user's oid picks both the panel ("{j+1}p", so slot 2 gives "3p") and the loot entry
            // BonusGameLootDataList[j]. The stagger delay uses the user's list index instead, e.g.
            // the third user waits 0.2 seconds, or 0.1 seconds for everyone when skipping.
            for (int i = 0; i < userList.Count; i++)
            {
                if (userList[i].IsConnected)
                {
                    float delay = SKIP ? 0.1f : i * 0.1f;

                    for (int j = 0; j < playUnitSlots.Length; j++)
                    {
                        if (playUnitSlots[j].userCharacter.UserUnit.user_oid == userList[i].UserOid)
                        {
                            unitSlot = NGUITools.AddChild(tempTrans.FindChild(string.Format("{0}p/unitslot", j + 1)).gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
                            unitSlot.infoType = UIUnitSlot.InfoType.None;
                            unitSlot.SetUserCharacter(playUnitSlots[j].userCharacter);

                            LuckyBonusSlotSetting(tempTrans.FindChild(string.Format("{0}p", j + 1)), dataManager.BonusGameLootDataList[j], delay, userList[i]);
                            break;
                        }
                    }

                    // These handlers go on whatever slot the variable holds after the search,
                    // which is the one just created when a matching slot was found.
                    unitSlot.onClick = SkipQuestBonusSlot;
                    unitSlot.onLongClick = OnClickUnitDetail;

                    yield return new WaitForSeconds(delay);
                    FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_MUTATION_RESULT);
                }
            }
        }
        else
        {
            // Single play has one lucky-bonus panel, showing slot 0's character, the player's own
            // nickname and that character's level, with no stagger delay.
            unitSlot = NGUITools.AddChild(tempTrans.FindChild("1p/unitslot").gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
            unitSlot.infoType = UIUnitSlot.InfoType.None;
            unitSlot.SetUserCharacter(playUnitSlots[0].userCharacter);
            unitSlot.onClick = SkipQuestBonusSlot;
            unitSlot.onLongClick = OnClickUnitDetail;
            tempTrans.FindChild("1p/name").GetComponent<UILabel>().text = AppManager.Instance.userInfo.nickname;
            tempTrans.FindChild("1p/level").GetComponent<UILabel>().text = playUnitSlots[0].userCharacter.level.ToString();

            LuckyBonusSlotSetting(tempTrans.FindChild("1p"), dataManager.BonusGameLootData, 0);
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_MUTATION_RESULT);
        }

        yield return new WaitForSeconds(0.3f);
        NextState = true;
        TouchScreen.SetActive(true);
    }

    /// <summary>
    /// Advances to the rank-up phase when the level rose, otherwise lets NewFriendCheck pick the
    /// next phase. A tap before NextState only sets SKIP, which the reward steps read for their
    /// remaining waits.
    /// </summary>
    private void SkipQuestBonus()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateQuestBonus)
        {
            return;
        }

        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_quest_bonus.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive(false);

            if (isUserLevelUp) CurrentState = MVPUIState.StateRankUp;
            else NewFriendCheck();
        }
        else
        {
            SKIP = true;
        }
    }

    private void SkipQuestBonusSlot(UIUnitSlot item)
    {
        SkipQuestBonus();
    }
    
    /// <summary>
    /// A zero id leaves the slot untouched. Otherwise the slot shows the reward character with no
    /// info line, starting at 1.5 scale and shrinking to 1 over 0.3 seconds.
    /// </summary>
    private void ClearRewardSlotSetting(UIUnitSlot _unitslot, int _rewardUnitIndex)
    {
        if (_rewardUnitIndex != 0)
        {
            ExCharacterData data = dataManager.GetExportCharacter(_rewardUnitIndex);

            _unitslot.infoType = UIUnitSlot.InfoType.None;
            _unitslot.SetUserCharacter(new UserCharacter(data));
            _unitslot.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            
            _unitslot.onLongClick = OnClickUnitDetail;
            
            HOTween.To(_unitslot.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutCubic));
        }
    }

    /// <summary>
    /// Shows a player's lucky-bonus panel and slides it 640 units left after the given delay. Only
    /// when that slide finishes are the reward slots created. The tween time is 0.1 seconds under
    /// SKIP and 0.3 otherwise, read once when this method is called.
    /// </summary>
    private void LuckyBonusSlotSetting(Transform _playerObj, ApiBonusGameLootData _lootData, float _delayTime, NetworkUser playerData = null)
    {
        float tweenTime = SKIP ? 0.1f : 0.3f;

        _playerObj.gameObject.SetActive(true);

        // Name, level and icon colour are filled only when a network player is passed in; the
        // single-play caller sets name and level itself.
        if (playerData != null)
        {
            _playerObj.FindChild("name").GetComponent<UILabel>().text = playerData.Nickname;
            _playerObj.FindChild("level").GetComponent<UILabel>().text = playerData.RoomPlayerUnit1.unit_level.ToString();

            // The local player's label icon gets its own colour so it stands out from the other
            // players' grey ones.
            if (playerData.UserOid == AppManager.Instance.userInfo.user_oid)
            {
                _playerObj.transform.FindChild("ui_bg/labelIcon").GetComponent<UISprite>().color = new UnityEngine.Color(0f, 192f / 255f, 1f, 1f);
            }
            else
            {
                _playerObj.transform.FindChild("ui_bg/labelIcon").GetComponent<UISprite>().color = new UnityEngine.Color(107f / 255f, 119f / 255f, 134f / 255f, 1f);
            }
        }


        HOTween.To(_playerObj, tweenTime, new TweenParms()
                          .Prop("localPosition", new Vector3(-640.0f, 0.0f), true)
                          .Delay(_delayTime).Ease(EaseType.EaseOutCubic)
                          .OnComplete(() =>
                          {
                              ExCharacterData data;
                              UIUnitSlot unitSlot;
                              // A missing first item shows the "none" marker; a missing second
                              // item just leaves that spot empty.
                              if (_lootData.item1 != 0)
                              {
                                  unitSlot = NGUITools.AddChild(_playerObj.FindChild("reward/item1").gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
                                  data = dataManager.GetExportCharacter(_lootData.item1);
                                  unitSlot.infoType = UIUnitSlot.InfoType.None;
                                  unitSlot.SetUserCharacter(new UserCharacter(data));
                                  unitSlot.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                                  unitSlot.onClick = SkipQuestBonusSlot;
                                  unitSlot.onLongClick = OnClickUnitDetail;
                                  HOTween.To(unitSlot.transform, tweenTime, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutCubic));
                              }
                              else
                              {
                                  _playerObj.FindChild("reward/none").gameObject.SetActive(true);
                              }

                              if (_lootData.item2 != 0)
                              {
                                  unitSlot = NGUITools.AddChild(_playerObj.FindChild("reward/item2").gameObject, unitSlotObj).GetComponent<UIUnitSlot>();
                                  unitSlot.infoType = UIUnitSlot.InfoType.None;
                                  data = dataManager.GetExportCharacter(_lootData.item2);
                                  unitSlot.SetUserCharacter(new UserCharacter(data));
                                  unitSlot.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                                  unitSlot.onClick = SkipQuestBonusSlot;
                                  unitSlot.onLongClick = OnClickUnitDetail;

                                  // SKIP is read again here, at callback time. Without it, the
                                  // second item's shrink takes 0.1 seconds longer than the first
                                  // (0.4 against 0.3), so the two land one after the other.
                                  if (!SKIP) tweenTime += 0.1f;
                                  HOTween.To(unitSlot.transform, tweenTime, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutCubic));
                              }
                          }));
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateQuestBonusExit()
    {
        AnimationExit(ui_quest_bonus.transform);
        yield return null;
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateRankUpEnter()
    {
        // Hides the effect, contents, timeline, text and icon before the panel appears, then after
        // two half-second waits shows the effect and contents and staggers in the three stat
        // lines.
        GameObject goWindow = ui_rank_up.transform.FindChild("window").gameObject;
        Transform windowTransform = goWindow.transform;
        GameObject rankUpObj = windowTransform.FindChild("ef_result_rankup_popub").gameObject;

        rankUpObj.SetActive(false);

        Transform contentsTransform = windowTransform.FindChild("contents");
        contentsTransform.gameObject.SetActive(false);
        windowTransform.FindChild("timeline").gameObject.SetActive(false);
        windowTransform.FindChild("ui_text").gameObject.SetActive(false);
        windowTransform.FindChild("ui_icon").gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        ui_rank_up.SetActive(true);
        AnimationEnter(ui_rank_up.transform);

        yield return new WaitForSeconds(0.5f);

        rankUpObj.SetActive(true);
        ui_rank_up.GetComponent<Collider2D>().enabled = true;
        contentsTransform.gameObject.SetActive(true);

        UIWidget widgetContent1 = contentsTransform.FindChild("content_1").GetComponent<UIWidget>();
        UIWidget widgetContent2 = contentsTransform.FindChild("content_2").GetComponent<UIWidget>();
        UIWidget widgetContent3 = contentsTransform.FindChild("content_3").GetComponent<UIWidget>();

        UILabel labelNum1 = widgetContent1.transform.FindChild("label_num").GetComponent<UILabel>();
        UILabel labelNum2 = widgetContent2.transform.FindChild("label_num").GetComponent<UILabel>();
        UILabel labelNum3 = widgetContent3.transform.FindChild("label_num").GetComponent<UILabel>();

        // NGUI colour markup around the gain, e.g. level 12 up from 10 reads "12 [FD4F2A](+2)[-]"
        // with "(+2)" coloured. The same format is used for max bc and max friend count.
        string format = "{0} [FD4F2A](+{1})[-]";

        labelNum1.text = string.Format(format, userInfoCurrentData.user_level, userInfoCurrentData.user_level - userInfoBackupData.user_level);
        labelNum2.text = string.Format(format, userInfoCurrentData.bc_max, userInfoCurrentData.bc_max - userInfoBackupData.bc_max);
        labelNum3.text = string.Format(format, userInfoCurrentData.friend_count_max, userInfoCurrentData.friend_count_max - userInfoBackupData.friend_count_max);

        // The three lines fade in together but with delays of 0, 0.5 and 1.0 seconds, so they
        // appear one after another.
        widgetContent1.alpha = 0f;
        widgetContent2.alpha = 0f;
        widgetContent3.alpha = 0f;

        HOTween.To(widgetContent1, 0.5f, new TweenParms()
                                .Prop("alpha", 1.0f));
        HOTween.To(widgetContent2, 0.5f, new TweenParms()
                                .Prop("alpha", 1.0f)
                                .Delay(0.5f));
        HOTween.To(widgetContent3, 0.5f, new TweenParms()
                                .Prop("alpha", 1.0f)
                                .Delay(1.0f));

        // Each line's first child is lifted 10 units and then, unless skipping, tweened 10 units
        // back down, so it drops into its resting place.
        widgetContent1.transform.GetChild(0).localPosition += new Vector3(0, 10, 0);
        widgetContent2.transform.GetChild(0).localPosition += new Vector3(0, 10, 0);
        widgetContent3.transform.GetChild(0).localPosition += new Vector3(0, 10, 0);

        if (!SKIP)
        {
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_CRYSTAL);

            HOTween.To(widgetContent1.transform.GetChild(0), 0.4f, new TweenParms()
                                                          .Prop("localPosition", new Vector3(0, -10, 0), true)
                                                          .Ease(EaseType.EaseOutCubic));
        }
        yield return new WaitForSeconds(SKIP ? 0.1f : 0.5f);

        if (!SKIP)
        {
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_CRYSTAL);

            HOTween.To(widgetContent2.transform.GetChild(0), 0.4f, new TweenParms()
                                                          .Prop("localPosition", new Vector3(0, -10, 0), true)
                                                          .Ease(EaseType.EaseOutCubic));
        }

        yield return new WaitForSeconds(SKIP ? 0.1f : 0.5f);

        if (!SKIP)
        {
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_CRYSTAL);

            HOTween.To(widgetContent3.transform.GetChild(0), 0.4f, new TweenParms()
                                                          .Prop("localPosition", new Vector3(0, -10, 0), true)
                                                          .Ease(EaseType.EaseOutCubic));
        }

        // Last pause before NextState: 0.2 seconds when skipping, 0.5 otherwise.
        yield return new WaitForSeconds(SKIP ? 0.2f : 0.5f);
        NextState = true;
        TouchScreen.SetActive(true);
    }


    private void OnClickTimelineBtn(GameObject go)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }

    private void LinePopupConfirm()
    {
        UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
        popup.PopupTextKey = "text_timeline_registered";

        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateRankUpExit()
    {
        AnimationExit(ui_rank_up.transform);
        yield return null;
    }

    /// <summary>
    /// On an early tap, besides completing running tweens, forces every content line fully visible
    /// with its first child at the zero position, so the panel looks finished at once. Once
    /// NextState is set, a tap hands the choice of the next phase to NewFriendCheck.
    /// </summary>
    private void SkipRankUp()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateRankUp)
        {
            return;
        }

        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_rank_up.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive(false);
            NewFriendCheck();
        }
        else
        {
            SKIP = true;
            HOTween.Complete();

            Transform content = ui_rank_up.transform.FindChild("window/contents").transform;

            for (int i = 0; i < content.childCount; i++)
            {
                UIWidget contentWidget = content.GetChild(i).GetComponent<UIWidget>();
                contentWidget.alpha = 1.0f;
                contentWidget.transform.GetChild(0).localPosition = Vector3.zero;
            }
        }
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateFriendEnter()
    {
        // Shows the single-play helper with level, stats and attack type, and the friend points
        // this help earned. It then offers request and decline buttons, and both lead to the lobby
        // phase.
        yield return new WaitForSeconds(0.5f);
        ui_friend.SetActive(true);

        GameObject goFriendWindow = ui_friend.transform.FindChild("window").gameObject;

        UIUnitSlot unitSlot = goFriendWindow.transform.FindChild("ui_unit_slot").GetComponent<UIUnitSlot>();
        UILabel labelFriendName = goFriendWindow.transform.FindChild("friend_name").GetComponent<UILabel>();
        UIMainStatGage statGage = goFriendWindow.transform.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

        UILabel friendpoint = goFriendWindow.transform.FindChild("friendPoint").GetComponent<UILabel>();
        UISprite attacktype = goFriendWindow.transform.FindChild("attacktype").GetComponent<UISprite>();
        attacktype.spriteName = friend.GetAttackTypeImgName();
        attacktype.MakePixelPerfect();

		unitSlot.infoType = UIUnitSlot.InfoType.Level;
		unitSlot.SetUserCharacter(friend);
		unitSlot.onLongClick = OnClickUnitDetail;

		statGage.SetUserCharacter(friend, false);
		UILabel labelRank = goFriendWindow.transform.FindChild("Rank").GetComponent<UILabel>();
		ApiUserFriend apiUserFriend = DataManager.Instance.GetUserHelper(friend.UserUnit.user_oid);
		// Friend points come from the app config: one value for a completed friend, another for
		// any other status. With no helper record the labels fall back to placeholders and 0
		// points.
		if (apiUserFriend != null)
		{
			labelFriendName.text = apiUserFriend.nickname;
			labelRank.text = string.Format("{0}", apiUserFriend.user_level);

            if (apiUserFriend.status == FriendStatus.Complete)
            {
                friendpoint.text = AppManager.Instance.appConfig.help_friend_point.ToString();
            }
            else
            {
                friendpoint.text = AppManager.Instance.appConfig.help_recommend_point.ToString();
            }
            
		}
		else
		{
			labelFriendName.text = "Helper Data is Null";
			labelRank.text = string.Format("{0:N0}", 0);
            friendpoint.text = "0";
		}

        AnimationEnter(ui_friend.transform);
        yield return new WaitForSeconds(1.5f);

        Transform windowTrans = ui_friend.transform.FindChild("window");
        GameObject btnYes = windowTrans.FindChild("btn_yellow").gameObject;
        btnYes.SetActive(true);
        // The request button disables itself at once so it can't send twice. Only a successful
        // reply moves on, once its popup is closed; after an API or HTTP error the panel stays as
        // it is.
        btnYes.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
        {
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
            btnYes.GetComponent<UIButton>().enabled = false;
            ApiManager.Instance.ShowProgress = true;

            StartCoroutine(ApiManager.Instance.ApiSetFriendRequest(friend.UserUnit.user_oid, (result) =>
            {
                ApiManager.Instance.ShowProgress = false;
                if (result.isApiError)
                {
                    ApiManager.Instance.ShowApiErrorPopup(result, null);
                    return;
                }

                if (result.isHttpStatusError) return;

                if (result.isSuccess)
                {
                    UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
                    popup.SetButtonType(UIPopupButtonType.Ok);
                    popup.SetIcon(UIPopupCommonWithIcon.IconType.Friend);
                    popup.PopupTextKey = "game_friend_request";

                    popup.onPopupMessage = delegate(UIPopupBase popupBase)
                    {
                        CurrentState = MVPUIState.StateGoLobby;
                        UIPopupBase.Pop(popupBase);
                    };
                }
            }));
        }));

        GameObject btnNo = windowTrans.FindChild("btn_red").gameObject;
        btnNo.SetActive(true);
        // Declining disables the request button and goes straight to the lobby phase.
        btnNo.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
        {
            FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
            btnYes.GetComponent<UIButton>().enabled = false;
            CurrentState = MVPUIState.StateGoLobby;
        }));
        yield return null;
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateFriendExit()
    {
        AnimationExit(ui_friend.transform);
        yield return null;
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateFriendMultiEnter()
    {
        // Hides confirm first, fills one friend_N panel per party member, places confirm under the
        // last panel and shows it only after any relationship popup is answered.
        yield return new WaitForSeconds(0.5f);
        ui_friend_multi.SetActive(true);

        GameObject btn_confirm = ui_friend_multi.transform.FindChild("window/btn_confirm").gameObject;
        btn_confirm.SetActive(false);

        for (int i = 0; i < multiFriendInvite.Count; i++)
        {
            MultiFriendRequest(ui_friend_multi.transform.FindChild(string.Format("window/friend_{0}", i)), multiFriendInvite[i]);
        }

        AnimationEnter(ui_friend_multi.transform);

        // Moves up 200 units per extra panel, starting at 280: 1 invite puts it at 280, 3 invites
        // at 280 - 2 * 200 = -120.
        btn_confirm.transform.localPosition = new Vector3(0, 280 - (multiFriendInvite.Count - 1) * 200);
        btn_confirm.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
        {
            CurrentState = MVPUIState.StateGoLobby;
        }));

        // When some member is already a friend, waits 2 seconds, the 1-second delay plus 1-second
        // length of the relationship bar tween in MultiFriendRequest, so the bars finish before
        // any popup covers them.
        if (isFriend)
        {
            yield return new WaitForSeconds(2f);
        }

        if (RELATIONSHIP_REWARD)
        {
            UIPopupRelationship popup = UIPopupBase.Push("ui_popup_relationship") as UIPopupRelationship;
            popup.popupTween = UIPopupTween.Tween;
            popup.PopupTitleKey = "relationship_reward";

            popup.SetRewardList(dataManager.RelationshipReward.li_relationship);

            popup.onPopupMessage = delegate(UIPopupBase popupBase)
            {
                // Any answer closes the popup, but only message 0 brings up the confirm button.
                if (popupBase.popupParam.msg == 0) btn_confirm.SetActive(true);
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            btn_confirm.SetActive(true);
        }
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateFriendMultiExit()
    {
        AnimationExit(ui_friend_multi.transform);
        yield return null;
    }

    //멀티 플레이 시 친구 신청
    private void MultiFriendRequest(Transform friendObj, UserCharacter friendCharacter)
    {
        // Fills one party member's panel. Already-friends get a relationship-point bar and a
        // reward icon; everyone else gets a friend-request button. The nickname comes from the
        // room character list, matched on user oid.
        friendObj.gameObject.SetActive(true);
        UIUnitSlot unitSlot = friendObj.transform.FindChild("ui_unit_slot").GetComponent<UIUnitSlot>();
        UILabel labelFriendName = friendObj.transform.FindChild("friend_name").GetComponent<UILabel>();
        UIMainStatGage statGage = friendObj.transform.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

        UISprite sprite = friendObj.transform.FindChild("reward_icon").GetComponent<UISprite>();

        MultiRoomCharacter friend = null;
        for (int i = 0; i < dataManager.RoomCharacterList.Length; i++)
        {
            if (dataManager.RoomCharacterList[i] != null && dataManager.RoomCharacterList[i].Oid == friendCharacter.UserUnit.user_oid)
            {
                labelFriendName.text = dataManager.RoomCharacterList[i].NickName;
                friend = dataManager.RoomCharacterList[i];
                break;
            }
        }

        UIButton btnYes = friendObj.FindChild("btn_friend").GetComponent<UIButton>();
        UIProgressBar progress = friendObj.FindChild("ui_friend_point").GetComponent<UIProgressBar>();

        // The room character found above supplies the oid for the friend lookups below.
        if (dataManager.GetUserFriend(friend.Oid) != null)
        {
            isFriend = true;
            btnYes.gameObject.SetActive(false);
            progress.gameObject.SetActive(true);

            for (int i = 0; i < dataManager.RelationshipReward.li_relationship.Length; i++)
            {
                ApiUserFriend aUF = dataManager.RelationshipReward.li_relationship[i];
                if (aUF.friend_oid == friend.Oid)
                {
                    ApiUserFriend localFriend = dataManager.GetUserFriend(friend.Oid);
                    // When the cycle stored locally differs from the server's, the bar starts at
                    // the server points minus the stage's bc cost, over 100 and clamped to 0..1,
                    // e.g. rspoint 30 with bc_cost 10 starts at 0.2. Otherwise it starts at the
                    // locally stored points over 100.
                    if (localFriend.rspoint_cycle != aUF.rspoint_cycle)
                    {
                        ExStageData clearStage = DataManager.Instance.GetStageDataById(DataManager.Instance.SelectedStageId);
                        progress.value = Mathf.Clamp((float)(aUF.rspoint - clearStage.bc_cost) / (float)100, 0f, 1f);
                    }
                    else
                    {
                        progress.value = (float)localFriend.rspoint / (float)100;
                    }

                    // Unless it is already full, the bar tweens to the server points over 100
                    // after a 1-second delay, e.g. 0.4 to 0.6, and shows "sucess" if it lands at
                    // exactly 1. A bar that starts full shows "sucess" and the reward's "get" mark
                    // straight away.
                    if (progress.value != 1)
                    {
                        HOTween.To(progress, 1.0f, new TweenParms()
                            .Prop("value", (float)aUF.rspoint / (float)100)
                            .Delay(1.0f)
                            .OnComplete(delegate()
                            {
                                if (progress.value == 1)
                                {
                                    progress.transform.FindChild("sucess").gameObject.SetActive(true);
                                }
                            }));
                    }
                    else
                    {
                        progress.transform.FindChild("sucess").gameObject.SetActive(true);
                        sprite.transform.FindChild("get").gameObject.SetActive(true);
                    }

                    // Once any entry reports an achieved point, the flag stays true for the
                    // remaining panels.
                    if (!RELATIONSHIP_REWARD)
                    {
                        RELATIONSHIP_REWARD = aUF.is_rspoint_achieve;
                    }

                    switch ((RewardType)aUF.rspoint_reward_oid)
                    {
                        case RewardType.CRYSTAL:
                            sprite.enabled = true;
                            sprite.spriteName = "icon_crystal";
                            sprite.MakePixelPerfect();
                            break;
                        case RewardType.GOLD:
                            sprite.enabled = true;
                            sprite.spriteName = "icon_gold_l";
                            sprite.MakePixelPerfect();
                            break;
                        case RewardType.FRIENDPOINT:
                            sprite.enabled = true;
                            sprite.spriteName = "icon_f-point";
                            sprite.MakePixelPerfect();
                            break;
                        case RewardType.AP:
                            sprite.enabled = true;
                            sprite.spriteName = "icon_ap";
                            sprite.MakePixelPerfect();
                            break;
                        default:
                            if (AppManager.Instance.IsUnitTag(aUF.rspoint_reward_oid))
                            {
                                sprite.enabled = true;

                                // Reads the second and third decimal digits of the reward oid as a
                                // grade range. For example 1350 gives 3 and 5, a range icon; 1305
                                // gives 3 and 0, so the single icon for grade 3 is used, and 1035
                                // gives 0 and 3, also single grade 3.
                                int rankLowerValue = int.Parse(aUF.rspoint_reward_oid.ToString().Substring(1, 1));
                                int rankHighValue = int.Parse(aUF.rspoint_reward_oid.ToString().Substring(2, 1));
                                if (rankLowerValue == 0 || rankHighValue == 0)
                                {
                                    int gradeToName = rankLowerValue;
                                    if (rankLowerValue == 0)
                                    {
                                        gradeToName = rankHighValue;
                                    }
                                    sprite.spriteName = SpriteNameHelper.GetUnitTagNameSingleBig((CharacterGrade)gradeToName);
                                }
                                else
                                {
                                    sprite.spriteName = SpriteNameHelper.GetUnitTagNameRangeBig((CharacterGrade)rankLowerValue, (CharacterGrade)rankHighValue);
                                }
                                sprite.MakePixelPerfect();
                            }
                            else
                            {
                                // Any other reward oid is looked up as a character: the icon
                                // sprite is hidden and a 0.6-scale unit slot is placed under it.
                                sprite.enabled = false;

                                ExCharacterData data = DataManager.Instance.GetExportCharacter(aUF.rspoint_reward_oid);
                                UIUnitSlot rewardSlot = UIUnitSlot.AddUnitSlot(sprite.transform);
                                rewardSlot.transform.localScale = new Vector3(0.6f, 0.6f);
                                rewardSlot.infoType = UIUnitSlot.InfoType.None;
								rewardSlot.SetUserCharacter(new UserCharacter(data));
                            }
                            break;
                    }

                    break;
                }
            }
        }
        else
        {
            btnYes.gameObject.SetActive(true);
            progress.gameObject.SetActive(false);

            // A request greys the button and disables it before calling the server; success shows
            // a popup, and errors follow the same paths as the single-play request.
            btnYes.onClick.Add(new EventDelegate(delegate
            {
                FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
                btnYes.enabled = false;
                btnYes.GetComponent<UISprite>().color = Color.gray;
                ApiManager.Instance.ShowProgress = true;

                StartCoroutine(ApiManager.Instance.ApiSetFriendRequest(friendCharacter.UserUnit.user_oid, (result) =>
                {
                    ApiManager.Instance.ShowProgress = false;
                    if (result.isApiError)
                    {
                        ApiManager.Instance.ShowApiErrorPopup(result, null);
                        return;
                    }

                    if (result.isHttpStatusError) return;

                    if (result.isSuccess)
                    {
                        UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
                        popup.SetButtonType(UIPopupButtonType.Ok);
                        popup.SetIcon(UIPopupCommonWithIcon.IconType.Friend);
                        popup.PopupTextKey = "game_friend_request";

                        popup.onPopupMessage = delegate(UIPopupBase popupBase)
                        {
                            UIPopupBase.Pop(popupBase);
                        };
                    }
                }));
            }));
        }

        // The unit slot and stat gauge are filled last, the same way for friends and non-friends.
        unitSlot.infoType = UIUnitSlot.InfoType.Level;
        unitSlot.SetUserCharacter(friendCharacter);
        unitSlot.onLongClick = OnClickUnitDetail;
        statGage.SetUserCharacter(friendCharacter, false); //배틀스탯;
    }


    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateExitEnter()
    {
        // Fades the reward BGM over 0.5 seconds, waits for the fade, then loads the main layer.
        yield return null;

        int audio_id = FGSoundManager.Instance.GetPlayingID(FGSoundDefine.BGM_REWORD);
        FGSoundManager.Instance.FadeToVolume(audio_id, 0.5f, 0, 0);
        yield return new WaitForSeconds(0.5f);
        LoadMainGNBScene(GNBLayerMode.GNB_Main);
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateGoLobbyEnter()
    {
        // Before leaving, shows in turn the episode point popup (only when the episode's clear
        // point is not 100), the episode bonus and the chapter reward. Each is waited on until
        // confirmed. Then it fades to black and picks the next scene by mode.
        ExEpisodeStage epi_data = DataManager.Instance.GetExportEpisodeStageByStageID(DataManager.Instance.SelectedStageId);
        if (epi_data != null)
        {
            ApiEpisodeData episode = DataManager.Instance.GetEpisodeDataByStageID(epi_data.stage_id);
            if (episode.clear_point != 100f)
            {
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(EpisodeRewardPopup());
            }

            if (DataManager.Instance.EpisodePointReward.is_achieve)
            {
                yield return StartCoroutine(ChapterRewardPopup(DataManager.Instance.EpisodePointReward, "episode_bonus"));
            }
        }

        if (DataManager.Instance.ChapterReward != null && DataManager.Instance.ChapterReward.is_achieve)
        {
            yield return StartCoroutine(ChapterRewardPopup(DataManager.Instance.ChapterReward, "chapter_reward"));
        }

        int audio_id = FGSoundManager.Instance.GetPlayingID(FGSoundDefine.BGM_REWORD);
        FGSoundManager.Instance.FadeToVolume(audio_id, 0.5f, 0, 0);

        // The black overlay fades in over 1 second after a 0.5-second delay; the 1.5-second wait
        // below matches that, so the scene changes on a fully black screen.
        ui_black.SetActive(true);
        UISprite spriteRectBlack = ui_black.GetComponentInChildren<UISprite>();
        spriteRectBlack.alpha = 0;
        HOTween.To(spriteRectBlack, 1.0f, new TweenParms()
            .Prop("alpha", 1.0f)
            .Delay(0.5f));

        yield return new WaitForSeconds(1.5f);

        // After an OutCell stage, a popup offers the first stage that this one unlocks, but only
        // when that stage is not cleared yet. A missing current stage, no unlocked stage or a
        // cleared one leads back to the tower list.
        if (dataManager.SelectedMode == SingleModeType.OutCell)
        {
            //결과 나온 다음단계로 넘어가는 로직 추가
            ExStageData currentOutCell = dataManager.GetStageDataById(DataManager.Instance.SelectedStageId);
            if (currentOutCell == null)
            {
                LoadMainGNBScene(GNBLayerMode.OutCell_Tower_List);
                yield break;
            }

            List<ExStageData> unlockOutCellList = dataManager.GetStageDataUnlockIdList(currentOutCell.id);
            if (unlockOutCellList == null || unlockOutCellList.Count == 0)
            {
                LoadMainGNBScene(GNBLayerMode.OutCell_Tower_List);
                yield break;
            }

            ExStageData nextOutCellStage = unlockOutCellList[0];

            if (!dataManager.GetOutCellClearDataByID(nextOutCellStage.id))
            {
                ExOutCellStage outcell_data = dataManager.GetOutCellStageDataByID(nextOutCellStage.id);

                ExCharacterData char_data = dataManager.GetExportCharacter(nextOutCellStage.boss_unit_id);
                UserCharacter boss_info = new UserCharacter(char_data);

                UserCharacter reward_info;
                // Reward values above 6 are looked up as characters for a preview; any smaller
                // value gives the popup no reward character.
                if (outcell_data.reward_once > 6)
                {
                    ExCharacterData reward_data = dataManager.GetExportCharacter(outcell_data.reward_once);
                    reward_info = new UserCharacter(reward_data);
                }
                else
                {
                    reward_info = null;
                }

                UIPopupNextTowerInfo popup = UIPopupBase.Push("ui_popup_next_outcell") as UIPopupNextTowerInfo;
                popup.IsKeyBackUsed = true;
                popup.SetOutCellData(outcell_data, boss_info, reward_info);

                // Message 0 accepts. The selection is set to the next stage before the energy
                // check, so both the team layer and the recharge path see it. Any other message
                // goes back to the tower list.
                popup.onPopupMessage = delegate (UIPopupBase popupBase)
                {//팝업처리
                    UIPopupBase.Pop(popupBase);
                    if ((int)popupBase.popupParam.msg != 0)
                    {
                        LoadMainGNBScene(GNBLayerMode.OutCell_Tower_List);
                    }
                    else
                    {
                        AppManager appManager = AppManager.Instance;
                        dataManager.SelectedAreaId = nextOutCellStage.AreaID;
                        dataManager.SelectedChapterId = nextOutCellStage.chapterId;
                        dataManager.SelectedStageId = nextOutCellStage.id;
                        dataManager.SelectedMode = SingleModeType.OutCell;

                        // Energy is cast to int and must be at least the stage's bc cost;
                        // otherwise the stamina-lack popup offers a recharge through
                        // StaminaRecharge.
                        if ((int)appManager.userInfo.last_energy >= nextOutCellStage.bc_cost)
                        {
                            LoadMainGNBScene(GNBLayerMode.OutCell_Team);
                        }
                        else
                        {
                            UIPopupBase staminaLack = UIPopupBase.Push("ui_popup_stamina_lack");
                            staminaLack.onPopupMessage =
                                delegate (UIPopupBase popupStaminaBase)
                                {
                                    UIPopupBase.Pop(popupStaminaBase);
                                    if ((int)popupStaminaBase.popupParam.msg == 0)
                                    {
                                        StaminaRecharge();
                                    }
                                    else
                                    {
                                        LoadMainGNBScene(GNBLayerMode.OutCell_Tower_List);
                                    }
                                };
                        }
                    }
                };
                yield break;
            }

            LoadMainGNBScene(GNBLayerMode.OutCell_Tower_List);
        }
        //Single Play
        else if (DataManager.Instance.IsSinglePlay)
        {
            //스토리(일반), 시간제한 퀘스트 플레이 후 다음 스테이지가 있다면 다음 스테이지 진행 유도

            //Linetime 예외
            if (dataManager.SelectedMode != SingleModeType.Standard || dataManager.LineTimeLine)
            {
                // Only Standard-mode stages outside LineTimeLine can offer a next stage;
                // everything else goes to the main layer.
                LoadMainGNBScene(GNBLayerMode.GNB_Main);
            }
            else
            {
                ExStageData currentStage = dataManager.GetStageDataById(DataManager.Instance.SelectedStageId);
                if (currentStage == null)
                {
                    LoadMainGNBScene(GNBLayerMode.GNB_Main);
                }
                else
                {
                    List<ExStageData> unlockStageList = dataManager.GetStageDataUnlockIdList(currentStage.id);

                    if (unlockStageList == null || unlockStageList.Count == 0)
                    {
                        LoadMainGNBScene(GNBLayerMode.GNB_Main);
                    }
                    else
                    {
                        // The next stage must be the first one unlocked by this stage, lie in a
                        // Standard area, and be unlocked but not cleared; otherwise the main layer
                        // loads.
                        ExStageData NextStage = unlockStageList[0];
                        ExAreaData NextStageArea = dataManager.GetAreaDataById(NextStage.AreaID);

                        if (NextStageArea.mode != SingleModeType.Standard)
                        {
                            LoadMainGNBScene(GNBLayerMode.GNB_Main);
                        }
                        else
                        {
                            if (NextStage.IsUnlock && !NextStage.IsClear)
                            {
                                UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
                                popup.PopupTextKey = "text_next_stage";

                                UILocaleText btn_text = null;

                                btn_text = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
                                btn_text.SYSTEM_TEXT = false;
                                btn_text.findKey = "btn_confirm";
                                btn_text.ApplyLableValue();

                                btn_text = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
                                btn_text.SYSTEM_TEXT = false;
                                btn_text.findKey = "btn_cancel";
                                btn_text.ApplyLableValue();

                                popup.onPopupMessage = delegate(UIPopupBase popupBase)
                                {
                                    UIPopupBase.Pop(popupBase);
                                    if ((int)popupBase.popupParam.msg != 0)
                                    {
                                        LoadMainGNBScene(GNBLayerMode.GNB_Main);
                                    }
                                    else
                                    {
                                        // Inside the same chapter, the selection is set for
                                        // hosting and the helper-select layer opens if energy
                                        // allows. A next stage in a different chapter opens the
                                        // act layer without changing the selection.
                                        if (currentStage.chapterId == NextStage.chapterId)
                                        {
                                            AppManager appManager = AppManager.Instance;

                                            DataManager.Instance.IsHost = true;
                                            DataManager.Instance.SelectedAreaId = NextStage.AreaID;
                                            DataManager.Instance.SelectedChapterId = NextStage.chapterId;
                                            DataManager.Instance.SelectedStageId = NextStage.id;

                                            if ((int)appManager.userInfo.last_energy >= NextStage.bc_cost)
                                            {
                                                LoadMainGNBScene(GNBLayerMode.Quest_Helper);
                                            }
                                            else
                                            {
                                                UIPopupBase staminaLack = UIPopupBase.Push("ui_popup_stamina_lack");
                                                staminaLack.onPopupMessage =
                                                    delegate (UIPopupBase popupStaminaBase)
                                                    {
                                                        UIPopupBase.Pop(popupStaminaBase);
                                                        if ((int)popupStaminaBase.popupParam.msg == 0)
                                                        {
                                                            StaminaRecharge();
                                                        }
                                                        else
                                                        {
                                                            LoadMainGNBScene(GNBLayerMode.GNB_Main);
                                                        }
                                                    };
                                            }
                                        }
                                        else
                                        {
                                            LoadMainGNBScene(GNBLayerMode.Quest_Act);
                                        }
                                    }
                                };
                            }
                            else
                            {
                                LoadMainGNBScene(GNBLayerMode.GNB_Main);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            LoadMainGNBScene(GNBLayerMode.GNB_Main);
        }
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateResultBattleEnter()
    {
        // Battle result for multiplayer battle mode. Battle money and tier points count up from
        // backup to current values over 2 seconds while the tier bar fills, then NextState is set.
        AppManager appManager = AppManager.Instance;

        Transform goTop = ui_result_battle.transform.FindChild("top");
        Transform goWindow = ui_result_battle.transform.FindChild("window");
        Animator aniObj = goWindow.FindChild("ui_battle_result").GetComponent<Animator>();

        if (dataManager.LastClearResult != null)
        {
            UILabel stageName = goTop.FindChild("title1").GetComponent<UILabel>();
            stageName.text = dataManager.GetStageDataById(dataManager.LastClearResult.stage_id).Name;
        }

        UILabel top_bar = ui_result_battle.transform.FindChild("top/top_bar").GetComponent<UILabel>();
        top_bar.text = dataManager.GetGameText("text_battle_result");

        UILabel up_point = goWindow.FindChild("ui_bg/ap/point").GetComponent<UILabel>();
        up_point.text = string.Format(dataManager.GetGameText("text_battle_reward_delievered"), appManager.BattleTierInfo.battle_reward_ap);

        float duration = 2.0f;

        //배틀머니 set
        HOTweenLabelCounter gain_money = goWindow.FindChild("battlemoney/point").GetComponent<HOTweenLabelCounter>();
        gain_money.to = (int)userInfoCurrentData.battle_money;
        gain_money.duration = duration;

        //배틀머니 획득량 set
        HOTweenLabelCounter get_money = goWindow.FindChild("battlemoney/get_point").GetComponent<HOTweenLabelCounter>();
        // Money gain is current minus backup after int casts, e.g. 5200 - 5000 = 200.
        get_money.to = (int)userInfoCurrentData.battle_money - (int)userInfoBackupData.battle_money;
        get_money.duration = duration;

        //배틀포인트 set
        //배틀포인트 프로그레스 바 set
        UISprite ui_tier = goWindow.FindChild("tierpoint/ui_tier").GetComponent<UISprite>();
        GameObject ui_none = goWindow.FindChild("tierpoint/ui_none").gameObject;

        //배틀포인트 획득량 set
        HOTweenLabelCounter get_point = goWindow.FindChild("tierpoint/get_value").GetComponent<HOTweenLabelCounter>();
        //다음 목표 배틀포인트 set
        HOTweenLabelCounter next_point = goWindow.FindChild("tierpoint/next_value").GetComponent<HOTweenLabelCounter>();

        get_point.to = (int)userInfoCurrentData.ovsobattlescore - (int)userInfoBackupData.ovsobattlescore;
        get_point.duration = duration;
        next_point.duration = duration;
        int next_tier_point = 0;
        // The pre-battle grade picks the icon and the score needed for the next grade. NONE uses
        // rank1, BRONZE rank2, SILVER rank3 and GOLD rank4; RAINBOW has no next threshold and
        // leaves it at 0.
        switch (userInfoBackupData.ovsobattlescoregrade)//배틀포인트 단계에 따른 분기 처리
        {
            case BattleTierGrade.NONE:
                ui_none.SetActive(true);
                ui_tier.enabled = false;
                next_tier_point = appManager.BattleTierInfo.ovso_battle_rank1;
                break;

            case BattleTierGrade.BRONZE:
                ui_tier.spriteName = "icon_bronze";
                next_tier_point = appManager.BattleTierInfo.ovso_battle_rank2;
                break;

            case BattleTierGrade.SILVER:
                ui_tier.spriteName = "icon_silver";
                next_tier_point = appManager.BattleTierInfo.ovso_battle_rank3;
                break;

            case BattleTierGrade.GOLD:
                ui_tier.spriteName = "icon_gold";
                next_tier_point = appManager.BattleTierInfo.ovso_battle_rank4;
                break;

            case BattleTierGrade.RAINBOW:
                ui_tier.spriteName = "icon_rainbow";
                break;
        }
        UIProgressBar progressBar = goWindow.FindChild("tierpoint/ui_progress").GetComponent<UIProgressBar>();//프로그레스바
        // Bar starts at backup score over the next threshold, e.g. 450 / 1000 = 0.45.
        progressBar.value = (float)(int)userInfoBackupData.ovsobattlescore / (float)next_tier_point;

        yield return new WaitForSeconds(0.5f);
        ui_result_battle.SetActive(true);
        AnimationEnter(ui_result_battle.transform);

        ui_result_battle.GetComponent<Collider2D>().enabled = true;

        aniObj.SetBool("WIN", dataManager.BattleModeWin);
        gain_money.Play();
        get_money.Play();
        get_point.Play();

        FGSoundManager.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, gain_money.duration);

        // The "points to next tier" counter runs from threshold minus backup score to threshold
        // minus current score, floored at 0. With threshold 1000, backup 450 and current 700 it
        // counts from 550 to 300; with current 1100 it stops at 0.
        if (next_tier_point != 0)
        {
            next_point.from = next_tier_point - (int)userInfoBackupData.ovsobattlescore;
            int pointsToNextTier = next_tier_point - (int)userInfoCurrentData.ovsobattlescore;
            if (pointsToNextTier < 0) pointsToNextTier = 0;
            next_point.to = pointsToNextTier;
            next_point.Play();
        }
        else
        {
            next_point.GetComponent<UILabel>().text = "0";
            // With no next threshold the label reads "0" and the divisor becomes 1, so the bar's
            // tween target below is the raw current score.
            next_tier_point = 1;
        }

        HOTween.To(progressBar, duration, new TweenParms().Prop("value", (float)(int)userInfoCurrentData.ovsobattlescore / (float)next_tier_point).Ease(EaseType.EaseOutCubic));

        yield return new WaitForSeconds(duration);

        NextState = true;
        TouchScreen.SetActive(true);
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateResultBattleExit()
    {
        AnimationExit(ui_result_battle.transform);
        yield return null;
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateTierUpEnter()
    {
        // Shows the old and new tier icon and name. Unlike the other phases it never sets
        // NextState; SkipTierUp moves on whether or not NextState is set.
        GameObject goWindow = ui_tier_up.transform.FindChild("window").gameObject;
        Transform windowTransform = goWindow.transform;
        GameObject rankUpObj = windowTransform.FindChild("ef_result_rankup_popub").gameObject;

        rankUpObj.SetActive(false);

        UISprite before_tier = windowTransform.FindChild("before").GetComponent<UISprite>();
        UILabel before_label = before_tier.transform.FindChild("label").GetComponent<UILabel>();
        GameObject ui_none = windowTransform.FindChild("ui_none").gameObject;

        UISprite after_tier = windowTransform.FindChild("after").GetComponent<UISprite>();
        UILabel after_label = after_tier.transform.FindChild("label").GetComponent<UILabel>();

        //이전 티어
        switch (userInfoBackupData.ovsobattlescoregrade)
        {
            case BattleTierGrade.NONE:
                ui_none.SetActive(true);
                before_tier.enabled = false;
                before_label.text = string.Empty;
                break;
            case BattleTierGrade.BRONZE:
                before_tier.spriteName = "icon_bronze";
                before_label.text = dataManager.GetGameText("text_tier_bronze");
                break;
            case BattleTierGrade.SILVER:
                before_tier.spriteName = "icon_silver";
                before_label.text = dataManager.GetGameText("text_tier_silver");
                break;
            case BattleTierGrade.GOLD:
                before_tier.spriteName = "icon_gold";
                before_label.text = dataManager.GetGameText("text_tier_gold");
                break;
        }
        //이후 티어
        switch (userInfoCurrentData.ovsobattlescoregrade)//2번째 배틀포인트 단계 set.
        {
            case BattleTierGrade.BRONZE:
                after_tier.spriteName = "icon_bronze";
                after_label.text = dataManager.GetGameText("text_tier_bronze");
                break;
            case BattleTierGrade.SILVER:
                after_tier.spriteName = "icon_silver";
                after_label.text = dataManager.GetGameText("text_tier_silver");
                break;
            case BattleTierGrade.GOLD:
                after_tier.spriteName = "icon_gold";
                after_label.text = dataManager.GetGameText("text_tier_gold");
                break;
            case BattleTierGrade.RAINBOW:
                after_tier.spriteName = "icon_rainbow";
                after_label.text = dataManager.GetGameText("text_tier_rainbow");
                break;
        }

        yield return new WaitForSeconds(0.5f);

        ui_tier_up.SetActive(true);
        AnimationEnter(ui_tier_up.transform);

        yield return new WaitForSeconds(0.5f);

        rankUpObj.SetActive(true);
        ui_tier_up.GetComponent<Collider2D>().enabled = true;

        TouchScreen.SetActive(true);
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateTierUpExit()
    {
        AnimationExit(ui_tier_up.transform);
        yield return null;
    }

    /// <summary>
    /// Advances to the tier-up phase when the grade rose, otherwise lets NewFriendCheck pick the
    /// next phase. A tap before NextState sets SKIP and completes running tweens.
    /// </summary>
    private void SkipResultBattle()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateResultBattle)
        {
            return;
        }

        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_result_battle.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive(false);

            if (isTierUp) CurrentState = MVPUIState.StateTierUp;
            else NewFriendCheck();
        }
        else
        {
            SKIP = true;
            HOTween.Complete();
        }
    }

    /// <summary>
    /// Both branches end in NewFriendCheck, so any tap in the tier-up phase moves on; a tap that
    /// comes early also completes running tweens first.
    /// </summary>
    private void SkipTierUp()
    {
        if ((MVPUIState)CurrentState != MVPUIState.StateTierUp)
        {
            return;
        }

        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        if (NextState)
        {
            ui_tier_up.GetComponent<Collider2D>().enabled = false;
            NextState = false;
            SKIP = false;
            TouchScreen.SetActive(false);
            NewFriendCheck();
        }
        else
        {
            SKIP = true;
            HOTween.Complete();

            NewFriendCheck();
        }
    }

    /// <summary>
    /// Shows the episode point popup and holds the calling coroutine until it is answered with
    /// message 0. Any answer pops the popup, but only 0 releases the wait.
    /// </summary>
    private IEnumerator EpisodeRewardPopup()
    {
        bool NextStep = false;

        UIPopupEpisodeClearPoint popup = UIPopupBase.Push("ui_popup_episode_point") as UIPopupEpisodeClearPoint;
        popup.BGAlpha = 0f;
        popup.popupTween = UIPopupTween.Tween;

        popup.SetRewardItem(dataManager.EpisodePointReward);

        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if ((int)popupBase.popupParam.msg == 0)
            {
                NextStep = true;
            }

            UIPopupBase.Pop(popupBase);
        };

        while (!NextStep)
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Same wait as EpisodeRewardPopup, for a reward given as an ApiChapterReward, with the title
    /// key chosen by the caller.
    /// </summary>
    private IEnumerator ChapterRewardPopup(ApiChapterReward _chapterReward, string textKey)
    {
        bool NextStep = false;

        UIPopupRelationship popup = UIPopupBase.Push("ui_popup_relationship") as UIPopupRelationship;
        popup.popupTween = UIPopupTween.Tween;
        popup.PopupTitleKey = textKey;

        popup.SetRewardItem(_chapterReward);

        popup.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if ((int)popupBase.popupParam.msg == 0)
            {
                NextStep = true;
            }

            UIPopupBase.Pop(popupBase);
        };

        while (!NextStep)
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Per-slot pair that UpdateExpAndLevel animates: the gained-experience label and the
    /// experience bar.
    /// </summary>
    public class ExpInfo
    {
        public UILabel getExp;
        public UIProgressBar exp;
    }

    public delegate void OnFinish();

    /// <summary>
    /// Animates one slot from its current character to finalUserCharacter and calls finish once
    /// when done. Units of other users only get the friend marker and the final character, with no
    /// bar. A max-level unit gets a full bar. Otherwise the bar either fills to the final ratio or,
    /// on a level-up, fills to 1, raises the slot character to its max and calls itself again.
    /// </summary>
    public void UpdateExpAndLevel(UIUnitSlot _unitslot, ExpInfo _expInfo, UserCharacter finalUserCharacter, OnFinish finish)
    {
        // Gain is final minus the slot character's current total, recomputed on every call; after
        // a level-up step it shows only what is still to come.
        _expInfo.getExp.text = string.Format("[+{0:N0}]", finalUserCharacter.exp_now_total - _unitslot.userCharacter.exp_now_total); // 기본 경험치

        if (finalUserCharacter.UserUnit.user_oid != AppManager.Instance.userInfo.user_oid)
        {
            _unitslot.transform.FindChild("ui_slot_frame/friend").gameObject.SetActive(true);
            _unitslot.transform.FindChild("ui_slot_frame/ui_exp").gameObject.SetActive(false);
            
            _unitslot.infoType = UIUnitSlot.InfoType.None;
            _unitslot.SetUserCharacter(finalUserCharacter);

            ApiUserFriend friend = dataManager.GetUserFriend(finalUserCharacter.UserUnit.user_oid);
            // Unless the other user is a friend with Complete status, the marker reads "GUEST".
            if (friend == null || friend.status != FriendStatus.Complete)
            {
                _unitslot.transform.FindChild("ui_slot_frame/friend").GetComponent<UILabel>().text = "GUEST";
            }

            finish();
            return;
        }

        if (_unitslot.userCharacter.isMaxLevel())
        {
            _expInfo.exp.value = 1f;
            finish();
        }
        else
        {
            // Copies taken for the tween callbacks, which run later and pass the same slot, bar
            // and target on to the recursive call.
            UIUnitSlot tempSlot = _unitslot;
            ExpInfo tempExp = _expInfo;
            UserCharacter tempUserCharacter = finalUserCharacter;

            // Level-up when the final total reaches the slot character's max total. For example,
            // now 900, max 1000, final 1250: the bar fills, the slot character's totals are set to
            // 1000 and its stats recalculated, and the next call compares 1250 with the max total
            // it has after that recalculation.
            if (_unitslot.userCharacter.exp_max_total <= finalUserCharacter.exp_now_total /*isLevelUp*/)
            {
                HOTween.To(_expInfo.exp, 1, new TweenParms()
                    .Prop("value", 1f)
                    .OnComplete(delegate()
                    {
                        tempSlot.userCharacter.exp_now_total =
                        tempSlot.userCharacter.exp_max_total;

                        tempSlot.userCharacter.UserUnit.unit_total_exp =
                            tempSlot.userCharacter.exp_max_total;

                        tempSlot.userCharacter.SetCurrentUnitStat();
                        tempSlot.ApplyUintData();

                        UISprite levelUp = tempExp.exp.transform.FindChild("level up").GetComponent<UISprite>();

                        Sequence exeSequence = new Sequence();
                        exeSequence.AppendCallback(delegate()
                        {
                            // In a chain of level-ups the level-up sprite may still be showing;
                            // its fade is then killed and its animation replayed instead of being
                            // activated again. Either way it fades out over 1 second after a
                            // 1-second delay and is then deactivated.
                            if (levelUp.gameObject.activeInHierarchy)
                            {
                                HOTween.Kill(levelUp);
                                levelUp.alpha = 1f;
                                levelUp.GetComponent<Animation>().Play("level up_ani");
                            }
                            else
                            {
                                levelUp.gameObject.SetActive(true);
                            }

                            HOTween.To(levelUp, 1f, new TweenParms().Prop("alpha", 0f).Delay(1f)
                                .OnComplete(() => { levelUp.gameObject.SetActive(false); }));
                        });
                            // After the level-up effect starts: a 0.5-second pause, the bar resets
                            // to 0, another 0.1-second pause, then the recursive call.
                            exeSequence.AppendInterval(0.5f);
                            exeSequence.AppendCallback(delegate()
                            {
                                tempExp.exp.value = 0f;
                            });
                            exeSequence.AppendInterval(0.1f);
                            exeSequence.AppendCallback(delegate()
                            {
                                UpdateExpAndLevel(tempSlot, tempExp, tempUserCharacter, finish);
                            });
                            exeSequence.Play();
                    }));
            }
            else
            {
                // No level-up: the bar tweens to the final character's ratio over 1 second, and
                // only then is finish called.
                HOTween.To(_expInfo.exp, 1, new TweenParms()
                    .Prop("value", finalUserCharacter.expRatio)
                        .OnComplete(delegate()
                        {
                            finish();
                        }));
            }
        }
    }

    /// <summary>
    /// Picks the phase after the rewards. OutCell goes to the line-rank panel when isLineRankUp is
    /// set and to the lobby otherwise. Single play outside the tutorial shows the helper request
    /// when the helper counts as a new friend. Multiplayer collects the other members for the multi
    /// friend panel, or goes to the lobby if there are none.
    /// </summary>
    private void NewFriendCheck()
    {
        if (dataManager.SelectedMode == SingleModeType.OutCell)
        {
            if (isLineRankUp)
            {
                CurrentState = MVPUIState.StateLineRankUp;
            }
            else
            {
                CurrentState = MVPUIState.StateGoLobby;
            }
        }
        else
        {
            if (!DataManager.Instance.IsMultiPlay && !DataManager.Instance.IsTutorialMode && DataManager.Instance.IsNewFriendCheck(friend.UserUnit.user_oid))
            {
                CurrentState = MVPUIState.StateFriend;
            }
            else if (dataManager.IsMultiPlay)
            {
                //멀티 플레이 시 파티원을 신청 목록에 넣음
                for (int i = 0; i < playUnitSlots.Length; i++)
                {
                    if (AppManager.Instance.userInfo.user_oid != playUnitSlots[i].userCharacter.UserUnit.user_oid)
                    {
                        // Skips slots owned by the local user and any user oid already listed, so
                        // each other player appears once even if they fill several slots.
                        bool isContinue = true;
                        for (int j = 0; j < multiFriendInvite.Count; j++)
                        {
                            if (multiFriendInvite[j].UserUnit.user_oid == playUnitSlots[i].userCharacter.UserUnit.user_oid)
                            {
                                isContinue = false;
                            }
                        }

                        if (isContinue) multiFriendInvite.Add(playUnitSlots[i].userCharacter);
                    }
                }

                if (multiFriendInvite.Count > 0)
                {
                    CurrentState = MVPUIState.StateFriendMulti;
                }
                else
                {
                    CurrentState = MVPUIState.StateGoLobby;
                }
            }
            else
            {
                CurrentState = MVPUIState.StateGoLobby;
            }
        }
    }

    /// <summary>
    /// The layer is stored in the scene's static field before the MainGNB scene load is requested.
    /// </summary>
    private void LoadMainGNBScene(GNBLayerMode load_layer = GNBLayerMode.GNB_Main)
    {
        MainGNBScene.loadGNBLayer = load_layer;
        SceneHelper.LoadScene(SceneMode.MainGNB);
    }

    /// <summary>
    /// Buys stamina with crystals. If cash (cast to int) is below the price, it shows a shortage
    /// popup and returns to the tower list in OutCell mode or to the main layer otherwise. If not,
    /// it calls the purchase API and, after the closing popup, opens the OutCell team or
    /// helper-select layer for the stage already selected.
    /// </summary>
    private void StaminaRecharge()
    {
        AppManager appManager = AppManager.Instance;

        if ((int)appManager.userInfo.cash < appManager.appConfig.ap_buy_crystal)
        {
            UIPopupBase staminaBuy = UIPopupBase.Push("ui_popup_common_ok");
            staminaBuy.PopupText = dataManager.GetGameText("stamina_point_lack");
            staminaBuy.onPopupMessage =
                delegate (UIPopupBase popupbase)
                {
                    UIPopupBase.Pop(popupbase);

                    if (dataManager.SelectedMode == SingleModeType.OutCell)
                    {
                        LoadMainGNBScene(GNBLayerMode.OutCell_Tower_List);
                    }
                    else
                    {
                        LoadMainGNBScene(GNBLayerMode.GNB_Main);
                    }
                };
        }
        else
        {
            ApiManager apiManager = ApiManager.Instance;
            apiManager.ShowProgress = true;
            StartCoroutine(apiManager.ApiStaminaPurchase((result) =>
            {
                apiManager.ShowProgress = false;
                // An HTTP status error runs the whole method again, so cash is checked again
                // before the purchase is retried.
                if (result.isHttpStatusError)
                {
                    StaminaRecharge();
                    return;
                }

                if (result.isApiError)
                {
                    apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase)
                    {
                        if (dataManager.SelectedMode == SingleModeType.OutCell)
                        {
                            LoadMainGNBScene(GNBLayerMode.OutCell_Tower_List);
                        }
                        else
                        {
                            LoadMainGNBScene(GNBLayerMode.GNB_Main);
                        }
                    });
                    return;
                }

                if (result.isSuccess)
                {
                    UIGlobalNavigation.Instance.ReloadChangeData();
                }

                // Reached on success and on any other result that is neither an HTTP nor an API
                // error; navigation data is reloaded only on success.
                UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
                popup.PopupText = string.Format("{0}", DataManager.Instance.GetGameText("stamina_recharge_finish"));
                popup.onPopupMessage =
                    delegate (UIPopupBase popupBase)
                    {
                        UIPopupBase.Pop(popupBase);
                        if (dataManager.SelectedMode == SingleModeType.OutCell)
                        {
                            LoadMainGNBScene(GNBLayerMode.OutCell_Team);
                        }
                        else
                        {
                            LoadMainGNBScene(GNBLayerMode.Quest_Helper);
                        }
                    };
            }));
        }
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateLineRankUpEnter()
    {
        // Shows the player's OutCell ranking line with rank change, floor, turns and time; after
        // one second, taps are turned on and OnClickLineRankUpTouch moves on.
        yield return new WaitForSeconds(0.5f);

        ui_line_rank_up.SetActive(true);
        GameObject btn_confirm = ui_line_rank_up.transform.FindChild("window/btn_confirm").gameObject;
        btn_confirm.SetActive(false);

        Transform rankingItem = ui_line_rank_up.transform.FindChild("window/rankingItem");
        var profile = rankingItem.GetComponent<UIFriendProfile>();
        var name = rankingItem.transform.FindChild("ui_top/nickname").GetComponent<UILabel>();
        var diffRank = rankingItem.transform.FindChild("ui_top/diff_ranking").GetComponent<UILabel>();
        var rankNum = rankingItem.transform.FindChild("ui_ranking_num").GetComponent<UILabel>();
        var floor = rankingItem.transform.FindChild("ui_contents/floor/user").GetComponent<UILabel>();
        var turn = rankingItem.transform.FindChild("ui_contents/turn/user").GetComponent<UILabel>();
        var time = rankingItem.transform.FindChild("ui_contents/time/user").GetComponent<UILabel>();
        var rankSprite = rankingItem.transform.FindChild("ui_top/ui_ranking_icon");

        var currentRank = dataManager.MyOutCellLineRank;
        var backupRank = dataManager.GetMyOutCellRankingLine();

        if (currentRank.pictureUrl != null && currentRank.pictureUrl != string.Empty)
        {
            profile.SetTexture(currentRank.pictureUrl);
        }

        string upChar = "[FF0000FF](▲{0})";
        name.text = AppManager.Instance.userInfo.nickname;
        // Rank change is the old rank minus the new one, taken from the stored ranking line or, if
        // there is none, from prev_rank. For example 10 to 4 gives "(▲6)" inside the colour tag.
        if (backupRank == null)
        {
            diffRank.text = string.Format(upChar, currentRank.prev_rank - currentRank.rank);
        }
        else
        {
            diffRank.text = string.Format(upChar, backupRank.rank - currentRank.rank);
        }

        // Ranks 1 to 3 show the icon child named after the rank number instead of the number
        // label.
        if (currentRank.rank > 3)
        {
            rankNum.text = currentRank.rank.ToString();
            rankSprite.gameObject.SetActive(false);
        }
        else
        {
            rankNum.gameObject.SetActive(false);
            rankSprite.FindChild(currentRank.rank.ToString()).gameObject.SetActive(true);
        }

        floor.text = string.Format("{0}F", currentRank.high_stage_no);
        turn.text = string.Format("{0} turn", currentRank.total_turn);

        // Total time is in seconds, e.g. 3725 gives 01:02:05.
        TimeSpan rankTime = new TimeSpan(0, 0, currentRank.total_time);
        time.text = string.Format("{0:00}:{1:00}:{2:00}", rankTime.Hours, rankTime.Minutes, rankTime.Seconds);

        AnimationEnter(ui_line_rank_up.transform);

        yield return new WaitForSeconds(1.0f);

        TouchScreen.SetActive(true);
        ui_line_rank_up.GetComponent<Collider2D>().enabled = true;
    }

    /// <summary>
    /// Unlike the other tap handlers, it checks neither state nor NextState; the lobby phase
    /// follows the first tap.
    /// </summary>
    private void OnClickLineRankUpTouch()
    {
        ui_line_rank_up.GetComponent<Collider2D>().enabled = false;
        TouchScreen.SetActive(false);
        CurrentState = MVPUIState.StateGoLobby;
    }

    [Beebyte.Obfuscator.SkipRename]
    private IEnumerator StateLineRankUpExit()
    {
        AnimationExit(ui_line_rank_up.transform);
        yield return null;
    }

    /// <summary>
    /// Entry animation shared by every panel. Optional top bar and titles turn in from 90° about X,
    /// the window fades in while sliding in from 640 units right, and an optional background fades
    /// to half alpha. Everything starts after 0.2 seconds and lasts 0.6.
    /// </summary>
    private void AnimationEnter(Transform targetTransform)
    {
        Transform top = targetTransform.FindChild("top");
        if (top)
        {
            Transform topBar = top.FindChild("top_bar");
            Transform title1 = top.FindChild("title1");
            Transform title2 = top.FindChild("title2");
            if (topBar)
            {
                topBar.localRotation = Quaternion.Euler(90, 0, 0);
                HOTween.To(topBar, 0.6f, new TweenParms().Prop("localRotation", Quaternion.Euler(Vector3.zero)).Delay(0.2f).Ease(EaseType.EaseOutCubic));
            }

            if (title1)
            {
                title1.localRotation = Quaternion.Euler(90, 0, 0);
                HOTween.To(title1, 0.6f, new TweenParms().Prop("localRotation", Quaternion.Euler(Vector3.zero)).Delay(0.2f).Ease(EaseType.EaseOutCubic));
            }

            if (title2)
            {
                title2.localRotation = Quaternion.Euler(90, 0, 0);
                HOTween.To(title2, 0.6f, new TweenParms().Prop("localRotation", Quaternion.Euler(Vector3.zero)).Delay(0.2f).Ease(EaseType.EaseOutCubic));
            }
        }

        GameObject window = targetTransform.FindChild("window").gameObject;
        UIWidget windowAlpha = window.GetComponent<UIWidget>();
        // A UIWidget is added when the window has none, so it can be faded; AnimationExit reads
        // this component without adding one.
        if (windowAlpha == null)
        {
            windowAlpha = window.AddComponent<UIWidget>();
        }
        windowAlpha.alpha = 0;
        HOTween.To(windowAlpha, 0.6f, new TweenParms().Prop("alpha", 1).Delay(0.2f).Ease(EaseType.EaseOutCubic));


        // Shifted 640 right and then tweened 640 left relative, so the window ends where it
        // started.
        window.transform.localPosition += new Vector3(640, 0, 0);
        HOTween.To(window.transform, 0.6f, new TweenParms().Prop("localPosition", new Vector3(-640.0f, 0.0f), true).Delay(0.2f).Ease(EaseType.EaseOutCubic));

        Transform background = targetTransform.FindChild("background");
        if (background)
        {
            UISprite backgroundAlpha = background.GetComponent<UISprite>();
            backgroundAlpha.alpha = 0.01f;
            HOTween.To(backgroundAlpha, 0.6f, new TweenParms().Prop("alpha", 0.5f).Delay(0.2f).Ease(EaseType.EaseOutCubic));
        }
    }

    /// <summary>
    /// Reverse of AnimationEnter: the top parts turn to -90°, and the window fades out while
    /// sliding another 640 units left from its resting place. The panel is then deactivated through
    /// SetActive.
    /// </summary>
    private void AnimationExit(Transform targetTransform)
    {
        Transform top = targetTransform.FindChild("top");
        if (top)
        {
            Transform topBar = top.FindChild("top_bar");
            Transform title1 = top.FindChild("title1");
            Transform title2 = top.FindChild("title2");
            if (topBar)
            {
                HOTween.To(topBar, 0.6f, new TweenParms().Prop("localRotation", Quaternion.Euler(-90, 0, 0)).Delay(0.2f).Ease(EaseType.EaseOutCubic));
            }

            if (title1)
            {
                HOTween.To(title1, 0.6f, new TweenParms().Prop("localRotation", Quaternion.Euler(-90, 0, 0)).Delay(0.2f).Ease(EaseType.EaseOutCubic));
            }

            if (title2)
            {
                HOTween.To(title2, 0.6f, new TweenParms().Prop("localRotation", Quaternion.Euler(-90, 0, 0)).Delay(0.2f).Ease(EaseType.EaseOutCubic));
            }
        }

        GameObject window = targetTransform.FindChild("window").gameObject;
        UIWidget windowAlpha = window.GetComponent<UIWidget>();
        HOTween.To(windowAlpha, 0.6f, new TweenParms().Prop("alpha", 0).Delay(0.2f).Ease(EaseType.EaseOutCubic));
        HOTween.To(window.transform, 0.6f, new TweenParms().Prop("localPosition", new Vector3(-640.0f, 0.0f), true).Delay(0.2f).Ease(EaseType.EaseOutCubic));

        Transform background = targetTransform.FindChild("background");
        if (background)
        {
            UISprite backgroundAlpha = background.GetComponent<UISprite>();

            HOTween.To(backgroundAlpha, 0.6f, new TweenParms().Prop("alpha", 0.01f).Delay(0.2f).Ease(EaseType.EaseOutCubic));
        }
        SetActive(targetTransform);
    }
    
    /// <summary>
    /// Despite its name, this only deactivates: it starts a coroutine that turns the object off
    /// after 0.5 seconds.
    /// </summary>
    private void SetActive(Transform _obj)
    {
        StartCoroutine(Obj_ActiveFalse(_obj));
    }

    private IEnumerator Obj_ActiveFalse(Transform _obj)
    {
        yield return new WaitForSeconds(0.5f);
        _obj.gameObject.SetActive(false);
    }
}
