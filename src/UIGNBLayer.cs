/*
 * Defines the base MonoBehaviour for GNB navigation layers, along with a static table that maps
 * each GNBLayerMode to a GNBLayerInfo. Each info holds the component type, the prefab name under
 * prefabs/GNB/, the parent mode and whether the instance is kept after unloading. LayerInfoLoad
 * must run before any other static lookup, because GetLayerInfo reads the dictionary without a
 * null check. LayerLoad uses the table to reactivate a kept instance or build a new one, sets its
 * mode and info, then calls OnGNBLayerInit; UnLoadLayer calls OnGNBLayerDestroy and then either
 * keeps the instance in its GNBLayerInfo or destroys it. Parent links drive back navigation in
 * OnGNBLayerBack and the root search in LayerRoot, while OnGNBFadeMode runs the NGUI tweens for
 * layer transitions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//------------------------------------------------------------------------------------------------------
/// <summary>
/// [ Simple/GNB ] Layer 기본 클래스
/// 
/// ※ 주의: 상속받은 클래스는 OnGNBLayerInit() 에서 초기화를 한다.
/// </summary>
//------------------------------------------------------------------------------------------------------
public class UIGNBLayer : MonoBehaviour
{
    /// <summary>
    /// Base tween length in seconds; the slide modes derive their alpha tween lengths from it, half
    /// for slide-in and three quarters for slide-out.
    /// </summary>
    public const float layerFadeDuration = 0.5f;

    /// <summary>
    /// Shared by every layer for the whole process and null until LayerInfoLoad fills it; each
    /// GNBLayerMode key may appear only once, since Dictionary.Add throws on a duplicate.
    /// </summary>
    private static Dictionary<GNBLayerMode, GNBLayerInfo> gnbLayerTreeDic;

    /// <summary>
    /// Set by LayerLoad right after the component is found or added; UnLoadLayer reads it to decide
    /// between keeping and destroying the instance, so a layer not created through LayerLoad has it
    /// unset.
    /// </summary>
    public GNBLayerInfo gnbLayerInfo;

    /// <summary>
    /// 레이어 모드값
    /// </summary>
    public GNBLayerMode gnbLayerMode
    {
        // Assigned by LayerLoad before OnGNBLayerInit runs; OnGNBLayerBack uses it to find this
        // layer's parent in the table.
        get; set;
    }

    /// <summary>
    /// GNBLayer 초기화
    /// </summary>
    public virtual void OnGNBLayerInit()
    {
    }

    /// <summary>
    /// GNB 뒤로가기
    /// </summary>
    public virtual UIGNBLayer OnGNBLayerBack()
    {
        // Looks the entry up again by mode instead of using the gnbLayerInfo field, which this
        // local hides; a mode with no table entry returns null without navigating.
        GNBLayerInfo gnbLayerInfo = GetLayerInfo(gnbLayerMode);
        if( gnbLayerInfo == null )
            return null;

        // Hands the parent mode to the global navigation, e.g. a Quest_Stage layer asks for
        // Quest_Act; top-level tabs pass GNB_None, and the outcome then depends on GNBLayerBack.
        return UIGlobalNavigation.Instance.GNBLayerBack(gnbLayerInfo.parentLayer);
    }
    /// <summary>
    /// Defaults for layers that do not override: a sub title here and no layer background below.
    /// </summary>
    public virtual GNBTitleType GetGNBTitleType()
    {
        return GNBTitleType.SubTitle;
    }

    public virtual LayerBGType GetLayerBGType()
    {
        return LayerBGType.None;
    }
    /// <summary>
    /// GNBLayer 로드
    /// </summary>
    public virtual void OnGNBLayerChange( Action<bool> onComplete )
    {
        // The default completes at once and reports success; an override that works asynchronously
        // can call onComplete later instead, and the null check lets callers pass no callback.
        if( onComplete != null )
            onComplete( true );
    }

    /// <summary>
    /// GNBLayer 종료
    /// </summary>
    protected virtual void OnGNBLayerDestroy()
    {
    }
    
    /// <summary>
    /// Every mode first pins the start position so an earlier offset does not carry over, and the
    /// UIPanel is added if missing because every mode writes panel.alpha directly. A mode not
    /// matched by the branches below does nothing and never calls onFinished.
    /// </summary>
    public virtual void OnGNBFadeMode( GNBFadeMode fadeMode, float delay, Action onFinished )
    {
        Transform layerTransform = this.transform;
        GameObject layerGameObject = this.gameObject;
        
        UIPanel panel = layerGameObject.GetComponent<UIPanel>();
        if( panel == null )
        {
            panel = layerGameObject.AddComponent<UIPanel>();
        }
        
        if( fadeMode == GNBFadeMode.FadeIn )
        {
            layerTransform.localPosition = Vector3.zero;
            
            panel.alpha = 0;
            // Alpha goes from 0 to 1 over 0.5 s, starting after delay; ignoreTimeScale false makes
            // the tween run on scaled game time, so it stalls while Time.timeScale is 0.
            TweenAlpha tweenAlpha = TweenAlpha.Begin( layerGameObject , layerFadeDuration , 1 );
            tweenAlpha.delay = delay;
            tweenAlpha.ignoreTimeScale = false;
            tweenAlpha.method = UITweener.Method.EaseOut;
            tweenAlpha.SetOnFinished( delegate()
                                     {
                // Removes the finished tween component before telling the caller, so onFinished
                // runs only once the fade has fully ended.
                Destroy( tweenAlpha );
                if( onFinished != null )
                    onFinished();
                return;
            } );
            return;
        }
        else if( fadeMode == GNBFadeMode.FadeOut )
        {
            layerTransform.localPosition = Vector3.zero;
            
            // Mirror of the fade in: alpha is forced to 1 and tweened to 0. It stays at 0
            // afterwards, and LayerLoad's reuse path does not reset alpha, so a reused layer needs
            // another fade in.
            panel.alpha = 1;
            TweenAlpha tweenAlpha = TweenAlpha.Begin( layerGameObject , layerFadeDuration , 0 );
            tweenAlpha.delay = delay;
            tweenAlpha.ignoreTimeScale = false;
            tweenAlpha.method = UITweener.Method.EaseOut;
            tweenAlpha.SetOnFinished( delegate()
                                     {
                Destroy( tweenAlpha );
                if( onFinished != null )
                    onFinished();
                return;
            } );
            return;
        }
        else if( fadeMode == GNBFadeMode.SlideInLeft )
        {
            // Starts the layer 640 units right of the origin and moves it leftward to 0 over 0.5
            // s.
            layerTransform.localPosition = new Vector3( 640f , 0f , 0f );
            
            TweenPosition tweenPos = TweenPosition.Begin( layerGameObject , layerFadeDuration , Vector3.zero );
            tweenPos.delay = delay;
            tweenPos.ignoreTimeScale = false;
            tweenPos.method = UITweener.Method.EaseOut;
            // Completion is tied to the position tween only; when it ends, alpha is forced to 1
            // and the position tween component is removed before onFinished runs.
            tweenPos.SetOnFinished( delegate()
            {
                panel.alpha = 1;
                Destroy( tweenPos );
                if( onFinished != null )
                    onFinished();
            } );
            
            // Alpha is reset to 0 only after the position tween is set up; the alpha tween lasts
            // 0.25 s (0.5 / 2), so the layer is opaque halfway through the slide.
            panel.alpha = 0;
            
            TweenAlpha tweenAlpha = TweenAlpha.Begin( layerGameObject , layerFadeDuration / 2 , 1);
            tweenAlpha.delay = delay;
            tweenAlpha.ignoreTimeScale = false;
            tweenAlpha.method = UITweener.Method.EaseOut;
            return;
        }
        else if( fadeMode == GNBFadeMode.SlideInRight )
        {
            // Same as the previous branch, but the layer starts at x = -640 and moves rightward to
            // the origin.
            layerTransform.localPosition = new Vector3( -640f , 0f , 0f );
            
            TweenPosition tweenPos = TweenPosition.Begin( layerGameObject , layerFadeDuration , Vector3.zero );
            tweenPos.delay = delay;
            tweenPos.ignoreTimeScale = false;
            tweenPos.method = UITweener.Method.EaseOut;
            tweenPos.SetOnFinished( delegate()
            {
                panel.alpha = 1;
                Destroy( tweenPos );
                if( onFinished != null )
                    onFinished();
            } );
            
            panel.alpha = 0;
            
            TweenAlpha tweenAlpha = TweenAlpha.Begin( layerGameObject , layerFadeDuration / 2 , 1 );
            tweenAlpha.delay = delay;
            tweenAlpha.ignoreTimeScale = false;
            tweenAlpha.method = UITweener.Method.EaseOut;
            return;
        }
        else if( fadeMode == GNBFadeMode.SlideOutLeft )
        {
            layerTransform.localPosition = Vector3.zero;
            
            // Moves from the origin to x = -640 over 0.5 s while alpha goes from 1 to 0 over 0.375
            // s (0.5 × 3/4), so the layer is invisible for the last 0.125 s of travel.
            TweenPosition tweenPos = TweenPosition.Begin( layerGameObject , layerFadeDuration , new Vector3( -640f , 0f , 0f ) );
            tweenPos.delay = delay;
            tweenPos.ignoreTimeScale = false;
            tweenPos.method = UITweener.Method.EaseOut;
            tweenPos.SetOnFinished( delegate()
            {
                // Restores alpha to 1 with the layer left at its off-screen position, then removes
                // the position tween and calls onFinished.
                panel.alpha = 1;
                Destroy( tweenPos );
                if( onFinished != null )
                    onFinished();
            } );
            panel.alpha = 1;
            
            TweenAlpha tweenAlpha = TweenAlpha.Begin( layerGameObject , layerFadeDuration * (3f/4f), 0 );
            tweenAlpha.delay = delay;
            tweenAlpha.ignoreTimeScale = false;
            tweenAlpha.method = UITweener.Method.EaseOut;
            return;
        }
        else if( fadeMode == GNBFadeMode.SlideOutRight )
        {
            layerTransform.localPosition = Vector3.zero;
            
            // Mirror of the previous branch, travelling to x = 640 instead.
            TweenPosition tweenPos = TweenPosition.Begin( layerGameObject , layerFadeDuration , new Vector3( 640f , 0f , 0f ) );
            tweenPos.delay = delay;
            tweenPos.ignoreTimeScale = false;
            tweenPos.method = UITweener.Method.EaseOut;
            tweenPos.SetOnFinished( delegate()
            {
                panel.alpha = 1;
                Destroy( tweenPos );
                if( onFinished != null )
                    onFinished();
            } );
            panel.alpha = 1;
            
            TweenAlpha tweenAlpha = TweenAlpha.Begin( layerGameObject , layerFadeDuration * (3f/4f), 0 );
            tweenAlpha.delay = delay;
            tweenAlpha.ignoreTimeScale = false;
            tweenAlpha.method = UITweener.Method.EaseOut;
            return;
        }
    }

    #region Load GNBLayer Tree

    /// <summary>
    /// Builds the table only once; later calls see a non-null dictionary and return without
    /// changes.
    /// </summary>
    public static void LayerInfoLoad()
    {
        if (gnbLayerTreeDic == null)
        {
            gnbLayerTreeDic = new Dictionary<GNBLayerMode, GNBLayerInfo>();

            // Top-level tabs have GNB_None as their parent, which is where LayerRoot stops
            // walking.
            gnbLayerTreeDic.Add(GNBLayerMode.GNB_Main, new GNBLayerInfo(typeof(UIGNBMain), "ui_gnb_main", GNBLayerMode.GNB_None));
            gnbLayerTreeDic.Add(GNBLayerMode.GNB_Unit, new GNBLayerInfo(typeof(UIGNBUnit), "ui_gnb_unit", GNBLayerMode.GNB_None));
            gnbLayerTreeDic.Add(GNBLayerMode.GNB_Shop, new GNBLayerInfo(typeof(UIGNBShop), "ui_gnb_shop", GNBLayerMode.GNB_None));
            gnbLayerTreeDic.Add(GNBLayerMode.GNB_Gacha, new GNBLayerInfo(typeof(UIGNBGacha), "ui_gnb_gacha", GNBLayerMode.GNB_None));
            gnbLayerTreeDic.Add(GNBLayerMode.GNB_Friend, new GNBLayerInfo(typeof(UIGNBFriend), "ui_gnb_friend", GNBLayerMode.GNB_None));
            gnbLayerTreeDic.Add(GNBLayerMode.GNB_Menu, new GNBLayerInfo(typeof(UIGNBMenu), "ui_gnb_menu", GNBLayerMode.GNB_None));

            // Several modes share a prefab, as both achievement modes do here; LayerLoad makes a
            // separate copy per load and attaches the mode's own component type.
            gnbLayerTreeDic.Add(GNBLayerMode.Achievement, new GNBLayerInfo(typeof(UIAchieve), "ui_gnb_achievement", GNBLayerMode.GNB_Main));
            gnbLayerTreeDic.Add(GNBLayerMode.AchievementComplete, new GNBLayerInfo(typeof(UIAchieveComplete), "ui_gnb_achievement", GNBLayerMode.GNB_Main));
            gnbLayerTreeDic.Add(GNBLayerMode.PostBoxList, new GNBLayerInfo(typeof(UIPostBoxList), "ui_gnb_postbox", GNBLayerMode.GNB_Main));

            gnbLayerTreeDic.Add(GNBLayerMode.GamePlay_Mode_Select, new GNBLayerInfo(typeof(UIGamePlayMode), "ui_game_play_mode", GNBLayerMode.GNB_Main ));
            gnbLayerTreeDic.Add(GNBLayerMode.GamePlay_Type_Select, new GNBLayerInfo(typeof(UIGamePlayType), "ui_game_play_type", GNBLayerMode.GamePlay_Mode_Select));
            gnbLayerTreeDic.Add(GNBLayerMode.Battle_Shop, new GNBLayerInfo(typeof(UIBattleShop), "ui_battle_shop", GNBLayerMode.GamePlay_Type_Select ));

            gnbLayerTreeDic.Add(GNBLayerMode.Quest_Act, new GNBLayerInfo(typeof(UIQuestAct), "ui_quest_act", GNBLayerMode.GamePlay_Mode_Select));
            // The trailing true marks the entry as cached, so UnLoadLayer deactivates and keeps
            // its instance instead of destroying it; only Quest_Special, Quest_Helper and
            // Quest_Team set it.
            gnbLayerTreeDic.Add(GNBLayerMode.Quest_Special, new GNBLayerInfo(typeof(UIQuestSpecial), "ui_quest_special", GNBLayerMode.GamePlay_Mode_Select, true));
            gnbLayerTreeDic.Add(GNBLayerMode.Quest_EpisodeAllList, new GNBLayerInfo(typeof(UIQuestEpisode), "ui_quest_episode", GNBLayerMode.GamePlay_Mode_Select));
            // Parents can themselves be child modes, forming chains such as
            // Quest_EpisodeCharacterList to Quest_EpisodeAllList to GamePlay_Mode_Select to
            // GNB_Main.
            gnbLayerTreeDic.Add(GNBLayerMode.Quest_EpisodeCharacterList, new GNBLayerInfo(typeof(UIQuestEpisodeCharacter), "ui_episode_list", GNBLayerMode.Quest_EpisodeAllList));

            gnbLayerTreeDic.Add(GNBLayerMode.OutCell_Tower_List, new GNBLayerInfo( typeof( UIOutCellList ), "ui_outcell_list", GNBLayerMode.GamePlay_Mode_Select ) );
            gnbLayerTreeDic.Add(GNBLayerMode.OutCell_Ranking, new GNBLayerInfo( typeof( UITowerRanking ), "ui_tower_rankinglist", GNBLayerMode.OutCell_Tower_List ) );
            gnbLayerTreeDic.Add(GNBLayerMode.OutCell_Team, new GNBLayerInfo( typeof( UIOutCellTeam ), "ui_outcell_team", GNBLayerMode.OutCell_Tower_List ) );
            // ui_unit_list is reused by many modes with different components; if the prefab
            // already carries a UIGNBLayer of another type, GetComponent for the requested type
            // misses it, and the requested type is added alongside.
            gnbLayerTreeDic.Add(GNBLayerMode.OutCell_TeamSetting, new GNBLayerInfo( typeof( UIOutCellListTeamSet ), "ui_unit_list", GNBLayerMode.OutCell_Team ) );
            
            gnbLayerTreeDic.Add(GNBLayerMode.Cube_UnitSelectList, new GNBLayerInfo(typeof(UIUnitListCubeUsed), "ui_unit_list_cube", GNBLayerMode.GNB_Unit));
            
            
            gnbLayerTreeDic.Add(GNBLayerMode.Quest_Stage, new GNBLayerInfo(typeof(UIQuestStage), "ui_quest_stage", GNBLayerMode.Quest_Act));
            gnbLayerTreeDic.Add(GNBLayerMode.Quest_Helper, new GNBLayerInfo(typeof(UIQuestHelper), "ui_quest_helper", GNBLayerMode.Quest_Stage, true));
            gnbLayerTreeDic.Add(GNBLayerMode.Quest_Team, new GNBLayerInfo(typeof(UIQuestTeam), "ui_quest_team", GNBLayerMode.Quest_Helper,  true));
            // UIUnitListTeamSet serves Quest_TeamSelect, Multi_TeamUnitSelect,
            // Battle_TeamUnitSelect and Unit_Select, and each instance is told which one through
            // gnbLayerMode.
            gnbLayerTreeDic.Add(GNBLayerMode.Quest_TeamSelect, new GNBLayerInfo(typeof(UIUnitListTeamSet), "ui_unit_list", GNBLayerMode.Quest_Team));

            // Multi
            gnbLayerTreeDic.Add(GNBLayerMode.Multi_SelectTeam, new GNBLayerInfo(typeof(UIMultiSelectTeam), "ui_multi_team", GNBLayerMode.Quest_Stage));
            gnbLayerTreeDic.Add(GNBLayerMode.Multi_TeamUnitSelect, new GNBLayerInfo(typeof(UIUnitListTeamSet), "ui_unit_list", GNBLayerMode.Multi_SelectTeam));
            gnbLayerTreeDic.Add(GNBLayerMode.Multi_RoomWaiting, new GNBLayerInfo(typeof(UIMultiRoomWaiting), "ui_multi_room_waiting", GNBLayerMode.Multi_SelectTeam));
            gnbLayerTreeDic.Add(GNBLayerMode.Multi_RoomList, new GNBLayerInfo(typeof(UIMultiRoomList), "ui_multi_room_list", GNBLayerMode.Multi_SelectTeam));
            

            // Battle
            gnbLayerTreeDic.Add(GNBLayerMode.Battle_SelectTeam, new GNBLayerInfo(typeof(UIBattleSelectTeam), "ui_battle_team", GNBLayerMode.Quest_Helper));
            gnbLayerTreeDic.Add(GNBLayerMode.Battle_TeamUnitSelect, new GNBLayerInfo(typeof(UIUnitListTeamSet), "ui_unit_list", GNBLayerMode.Battle_SelectTeam));

            // Unit
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_Team, new GNBLayerInfo(typeof(UIUnitTeam), "ui_unit_team", GNBLayerMode.GNB_Unit));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_UpgradeList, new GNBLayerInfo(typeof(UIUpgradeList), "ui_unit_list", GNBLayerMode.GNB_Unit));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_OverLevelList, new GNBLayerInfo(typeof(UIOverLevelList), "ui_unit_list", GNBLayerMode.GNB_Unit));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_EvolutionList, new GNBLayerInfo(typeof(UIEvolutionList), "ui_unit_list", GNBLayerMode.GNB_Unit));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_MutationList, new GNBLayerInfo(typeof(UIMutationList), "ui_unit_list", GNBLayerMode.GNB_Unit));

            gnbLayerTreeDic.Add(GNBLayerMode.Unit_Collection, new GNBLayerInfo(typeof(UICollection), "ui_collection", GNBLayerMode.GNB_Unit ) );
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_UnitBook, new GNBLayerInfo(typeof(UIUnitBook), "ui_unit_book", GNBLayerMode.Unit_Collection ) );
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_TeamEmblem, new GNBLayerInfo(typeof(UIEmblem), "ui_gnb_emblem", GNBLayerMode.Unit_Collection ) ) ;
            gnbLayerTreeDic.Add(GNBLayerMode.Emblem_Info, new GNBLayerInfo(typeof(UIEmblemInfo), "ui_gnb_emblem_info", GNBLayerMode.Unit_TeamEmblem ));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_MiniNovel, new GNBLayerInfo(typeof(UIMiniNovel), "ui_mini_novel", GNBLayerMode.Unit_Collection ) );
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_MiniNovelTeam, new GNBLayerInfo(typeof(UIMiniNovelTeam), "ui_mini_novel_team", GNBLayerMode.Unit_MiniNovel ));

            gnbLayerTreeDic.Add(GNBLayerMode.Unit_List, new GNBLayerInfo(typeof(UIUnitListCategory), "ui_unit_list_category", GNBLayerMode.GNB_Unit));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_Sell, new GNBLayerInfo(typeof(UIUnitSellList), "ui_unit_list", GNBLayerMode.GNB_Unit));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_Sphere, new GNBLayerInfo(typeof(UIUnitSphere), "ui_unit_sphere", GNBLayerMode.GNB_Unit));

            gnbLayerTreeDic.Add(GNBLayerMode.Unit_Select, new GNBLayerInfo(typeof(UIUnitListTeamSet), "ui_unit_list", GNBLayerMode.Unit_Team));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_Upgrade, new GNBLayerInfo(typeof(UIUpgradeUnit), "ui_unit_upgrade", GNBLayerMode.Unit_UpgradeList));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_ListUpgradeMat, new GNBLayerInfo(typeof(UIUpgradeMatList), "ui_unit_list_category", GNBLayerMode.Unit_Upgrade));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_OverLevelUpgrade, new GNBLayerInfo(typeof(UIOverLevelUpgrade), "ui_overlevel_upgrade", GNBLayerMode.Unit_OverLevelList));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_EvolutionUpgrade, new GNBLayerInfo(typeof(UIEvolutionUpgrade), "ui_evolution_upgrade", GNBLayerMode.Unit_EvolutionList));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_MutationUpgrade, new GNBLayerInfo(typeof(UIMutationUpgrade), "ui_mutation_upgrade", GNBLayerMode.Unit_MutationList));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_LuckSphereList, new GNBLayerInfo(typeof(UIUnitLuckySphere), "ui_unit_list", GNBLayerMode.Unit_Sphere) );
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_LuckSphereChange, new GNBLayerInfo(typeof(UIUnitLuckySphereChange), "ui_luck_sphere", GNBLayerMode.Unit_LuckSphereList));

            gnbLayerTreeDic.Add(GNBLayerMode.Unit_SelectCubeBase, new GNBLayerInfo(typeof(UIUnitSelectCubeEquipUnit), "ui_unit_list", GNBLayerMode.Unit_Sphere));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_CubeChange, new GNBLayerInfo(typeof(UIUnitCubeChange), "ui_cubechange", GNBLayerMode.Unit_SelectCubeBase));
            
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_CubeList, new GNBLayerInfo(typeof(UIUnitCubeList), "ui_unit_cube_category", GNBLayerMode.Unit_Sphere));
            gnbLayerTreeDic.Add(GNBLayerMode.Unit_SelectAttachCube, new GNBLayerInfo(typeof(UIUnitSelectAttachCube), "ui_unit_list", GNBLayerMode.Unit_CubeList));

			gnbLayerTreeDic.Add ( GNBLayerMode.Shop_CrystalBuy , new GNBLayerInfo ( typeof(UIShopCrystal) , "ui_shop_crystal" , GNBLayerMode.GNB_Shop ) );
			gnbLayerTreeDic.Add ( GNBLayerMode.Shop_PackageBuy , new GNBLayerInfo ( typeof(UIShopPackage) , "ui_shop_package" , GNBLayerMode.GNB_Shop ) );

            // Menu
            gnbLayerTreeDic.Add(GNBLayerMode.Menu_Option, new GNBLayerInfo(typeof(UIMenuOption), "ui_menu_option", GNBLayerMode.GNB_Menu));
            gnbLayerTreeDic.Add(GNBLayerMode.Option_Sound, new GNBLayerInfo(typeof(UIMenuSound), "ui_option_sound", GNBLayerMode.Menu_Option));
            gnbLayerTreeDic.Add(GNBLayerMode.Option_Production, new GNBLayerInfo(typeof(UIMenuProduction), "ui_option_production", GNBLayerMode.Menu_Option));
            gnbLayerTreeDic.Add(GNBLayerMode.Option_Game, new GNBLayerInfo(typeof(UIMenuGame), "ui_option_game", GNBLayerMode.Menu_Option));
            
            gnbLayerTreeDic.Add(GNBLayerMode.Menu_DataBackup, new GNBLayerInfo(typeof(UIMenuDataBackup), "ui_menu_databackup", GNBLayerMode.GNB_Menu));
            gnbLayerTreeDic.Add(GNBLayerMode.Menu_Backup, new GNBLayerInfo(typeof(UIDataBackup), "ui_databackup", GNBLayerMode.Menu_DataBackup));

            gnbLayerTreeDic.Add(GNBLayerMode.Menu_Etc, new GNBLayerInfo(typeof(UIMenuEtc), "ui_menu_etc", GNBLayerMode.GNB_Menu));
            
            gnbLayerTreeDic.Add(GNBLayerMode.Menu_UserInfo, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_menu_userinfo", GNBLayerMode.GNB_Menu));
            // All user info modes use UIMenuUserInfo with different prefabs, so the component type
            // alone does not tell these instances apart; gnbLayerMode does.
            gnbLayerTreeDic.Add(GNBLayerMode.UserInfo_Battle_Record, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_userinfo_battle_record", GNBLayerMode.Menu_UserInfo));
            gnbLayerTreeDic.Add(GNBLayerMode.UserInfo_Profile, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_userinfo_profile", GNBLayerMode.Menu_UserInfo));
            gnbLayerTreeDic.Add(GNBLayerMode.UserInfo_Purchase_Info, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_userinfo_purchase_info", GNBLayerMode.Menu_UserInfo));
            
            gnbLayerTreeDic.Add(GNBLayerMode.Friend_Invite, new GNBLayerInfo(typeof(UIFriendInvite), "ui_friend_invite", GNBLayerMode.GNB_Friend));
            gnbLayerTreeDic.Add(GNBLayerMode.Friend_Search, new GNBLayerInfo(typeof(UIFriendSearch), "ui_friend_search", GNBLayerMode.GNB_Friend));
            gnbLayerTreeDic.Add(GNBLayerMode.Friend_List, new GNBLayerInfo(typeof(UIFriendList), "ui_friend_list", GNBLayerMode.GNB_Friend));
            gnbLayerTreeDic.Add(GNBLayerMode.Friend_Request_List, new GNBLayerInfo(typeof(UIFriendRequestList), "ui_friend_request_list", GNBLayerMode.GNB_Friend));
            
            // Calls ResourceHelper.LoadPrefab on every entry's path up front and discards the
            // results here; entries that share a prefab name request the same path more than once.
            foreach (KeyValuePair<GNBLayerMode, GNBLayerInfo> layer in gnbLayerTreeDic)
            {
                string path = "prefabs/GNB/" + layer.Value.prefabName;
                ResourceHelper.LoadPrefab(path);
            }
        }
    }

    /// <summary>
    /// 해당 LayerMode에 대한 LayerInfo 획득
    /// </summary>
    public static GNBLayerInfo GetLayerInfo(GNBLayerMode layer)
    {
        // Throws if LayerInfoLoad has not run yet, since the dictionary is still null; a mode with
        // no entry gives null.
        if (gnbLayerTreeDic.ContainsKey(layer))
            return gnbLayerTreeDic[layer];

        return null;
    }

    /// <summary>
    /// 해당 LayerMode의 부모 LayerMode 획득
    /// </summary>
    public static GNBLayerMode LayerParent(GNBLayerMode layer)
    {
        // Unknown modes and top-level tabs both yield GNB_None, so callers cannot tell the two
        // apart from the result.
        GNBLayerInfo layerInfo = GetLayerInfo(layer);
        if (layerInfo != null)
            return layerInfo.parentLayer;

        return GNBLayerMode.GNB_None;
    }

    /// <summary>
    /// 해당 LayerMode의 최상위 LayerMode 획득
    /// </summary>
    public static GNBLayerMode LayerRoot(GNBLayerMode layer)
    {
        // Walks parent links until one is GNB_None. For example, Quest_TeamSelect goes to
        // Quest_Team, Quest_Helper, Quest_Stage, Quest_Act, GamePlay_Mode_Select and then
        // GNB_Main, whose parent is GNB_None, so GNB_Main is returned. An unknown mode returns
        // itself, and a cycle in parent links would loop forever.
        GNBLayerMode result = layer;

        while (true)
        {
            GNBLayerMode parent = LayerParent(result);
            if (parent == GNBLayerMode.GNB_None)
                break;

            result = parent;
        }

        return result;
    }

    /// <summary>
    /// Returns null for a mode with no table entry, or when the prefab load gives null.
    /// </summary>
    public static UIGNBLayer LayerLoad(GNBLayerMode layerMode)
    {
        GNBLayerInfo layerInfo = GetLayerInfo(layerMode);
        if (layerInfo != null)
        {
            UIGNBLayer gnbLayer = null;
            // A cached entry has an instance only after UnLoadLayer has kept one. This path
            // reactivates it and runs OnGNBLayerInit again with the mode and info set on first
            // load, so init must tolerate repeat calls.
            if (layerInfo.cached && layerInfo.gnbLayer != null)
            {
                gnbLayer = layerInfo.gnbLayer;
                gnbLayer.gameObject.SetActive(true);
                gnbLayer.OnGNBLayerInit();
            }
            else
            {
                string path = "prefabs/GNB/" + layerInfo.prefabName;
                
                GameObject root = ResourceHelper.LoadPrefab( path );
                if( root != null )
                {
                    // Each fresh load creates a new NGUI UI root through NGUITools.CreateUI and
                    // adds a copy of the prefab under its panel.
                    UIPanel uiPanel = NGUITools.CreateUI( false , 8 );
                    GameObject uiObject = NGUITools.AddChild( uiPanel.gameObject , root );
                    
                    // Copies the prefab's name onto the instance so it does not keep Unity's clone
                    // suffix.
                    uiObject.name = root.name;
                    
                    // Finds the mode's component type on the instance and adds it if absent, so a
                    // prefab without the script still gets one.
                    gnbLayer = uiObject.GetComponent(layerInfo.gnbLayerType) as UIGNBLayer;
                    if (gnbLayer == null)
                        gnbLayer = uiObject.AddComponent(layerInfo.gnbLayerType) as UIGNBLayer;
                    
                    // Mode and info are set before OnGNBLayerInit so that overrides can read them
                    // during initialisation.
                    gnbLayer.gnbLayerMode = layerMode;
                    gnbLayer.gnbLayerInfo = layerInfo;
                    
                    gnbLayer.OnGNBLayerInit();
                }
            }

            return gnbLayer;
        }

        return null;
    }

    public static void UnLoadLayer(UIGNBLayer gnbLayer)
    {    
        // The subclass teardown hook runs first in both cases, before the instance is kept or
        // destroyed.
        gnbLayer.OnGNBLayerDestroy();
        
        // Cached entries keep this instance in their GNBLayerInfo and only deactivate it, which is
        // what LayerLoad's reuse path looks for; other entries clear the slot and destroy the
        // layer's GameObject.
        if (gnbLayer.gnbLayerInfo.cached)
        {
            gnbLayer.gnbLayerInfo.gnbLayer = gnbLayer;
            gnbLayer.gameObject.SetActive(false);
        }
        else
        {
            gnbLayer.gnbLayerInfo.gnbLayer = null;
            GameObject.Destroy(gnbLayer.gameObject);
        }
    }

    #endregion
}

/// <summary>
/// One table row per layer mode; every field except gnbLayer is fixed at construction.
/// </summary>
public class GNBLayerInfo
{
    public Type gnbLayerType;
    public string prefabName;
    public GNBLayerMode parentLayer;
    public bool cached;

    /// <summary>
    /// The kept instance for a cached entry; it stays null until UnLoadLayer stores one and is
    /// reset to null whenever an uncached layer unloads.
    /// </summary>
    public UIGNBLayer gnbLayer;

    /// <summary>
    /// cached defaults to false, so only entries that pass true keep their instance across unloads.
    /// </summary>
    public GNBLayerInfo(Type gnbLayerType, string prefabName, GNBLayerMode parentLayer, bool cached = false)
    {
        this.gnbLayerType = gnbLayerType;
        this.prefabName = prefabName;
        this.parentLayer = parentLayer;
        this.cached = cached;

        gnbLayer = null;
    }
}
