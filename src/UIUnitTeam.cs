/*
 * Manages the battle-team editing screen. It shows a horizontally wrapped scroll of team sets, one
 * per battle team, along with a page indicator, left and right arrows, team stats, and reset and
 * auto buttons. Awake records the active team index as a baseline, and Start fills each team set
 * from DataManager and then centers the scroll on DataManager.currentBattleTeam. Centering a team,
 * whether by drag, page click or arrow, writes its index back to currentBattleTeam and refreshes
 * the stats and the reset button. Reset and auto edit the team in both the view and DataManager;
 * leaving the layer calls the server only if the active team or its members changed.
 */
using UnityEngine;
using UIDefine;
using System.Collections.Generic;

public class UIUnitTeam : UIGNBLayer
{
  /// <summary>
  /// Set when reset or auto changes a team's members, and cleared only after a successful server
  /// save. It is copied to the unit selection layer so the pending edit survives that navigation.
  /// </summary>
  public bool IsModifyTeam { get; set; }
  /// <summary>
  /// Team index last known to be saved on the server. It is compared with currentBattleTeam to
  /// decide whether leaving needs an API call.
  /// </summary>
  public int LastTeamIndex { get; set; }
  
  /// <summary>
  /// Used here only to pass along to the unit selection layer in OnClickTeamSetUnit.
  /// </summary>
  public float SavePosition { get; set; }
  Transform trans_root;
  UIScrollView ui_scroll;
  UIWrapContent ui_wrapcontent;
  UICenterOnChild ui_center_child;
  UIPageList ui_pagelist;

  UITeamStatInfo ui_team_stat;
  UITeamCubeInfo ui_team_cube;

  UISprite btn_reset;

  void Awake()
  {
    InitUI();

    // The baseline is taken before the user can change pages, so switching the active team alone
    // also counts as a change to save.
    LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;

    // The page indicator covers pages 1 to 7, and OnClickPage wraps around using this value.
    ui_pagelist.pageMax = 7;
  }

  void Start()
  {
    UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_team", GNBTitleType.SubTitle);

    // Team sets are positioned first, so the centering that follows scrolls to the right place.
    LoadTeamSet();

    SelectedOnCenter();
  }

  public override void OnGNBLayerChange(System.Action<bool> onComplete)
  {
    // Skips the API call when neither the active team nor any member changed. On failure both
    // values stay as they were, so the next attempt to leave retries the save.
    if (LastTeamIndex != Singleton<DataManager>.Instance.currentBattleTeam || IsModifyTeam)
    {
      ApplyApiTeamSetting((bool is_success) =>
      {
        if (is_success)
        {
          IsModifyTeam = false;
          LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
        }
        onComplete(is_success);
      });
    }
    else
    {
      onComplete(true);
    }
  }

  public override UIGNBLayer OnGNBLayerBack()
  {
    // Leaving waits on the save: the base back navigation runs later and only after success, while
    // on failure the user stays on this layer.
    OnGNBLayerChange((bool onComplete) => 
    {
      if (onComplete == true)
      {
        base.OnGNBLayerBack();
      }
    });
    
    // Returns null because any navigation happens later, in the callback above.
    return null;
  }
  
  void InitUI()
  {
    trans_root = transform;
    ui_scroll = trans_root.FindChild("ui_team/ui_scroll").GetComponent<UIScrollView>();
    ui_wrapcontent = trans_root.FindChild("ui_team/ui_scroll/contents").GetComponent<UIWrapContent>();
    ui_center_child = ui_wrapcontent.GetComponent<UICenterOnChild>();

    ui_team_stat = NGUITools.AddChild(gameObject, UITeamStatInfo.LoadPrefab()).GetComponent<UITeamStatInfo>();
    ui_team_stat.transform.localPosition = new Vector3(0, 70f);

    // Cube info is built for three team slots and starts hidden.
    ui_team_cube = NGUITools.AddChild(gameObject, UITeamCubeInfo.LoadPrefab()).GetComponent<UITeamCubeInfo>();
    ui_team_cube.SetTeamSlotCount(3);
    ui_team_cube.transform.localPosition = new Vector3(0, -222f);
    ui_team_cube.gameObject.SetActive(false);

    ui_pagelist = trans_root.FindChild("ui_pagelist").GetComponent<UIPageList>();

    ui_pagelist.onClickPage = OnClickPage;

    FGEventListener.Get(trans_root.FindChild("ui_team/btns/btn_left").gameObject).onClick = OnClickButtonLeft;
    FGEventListener.Get(trans_root.FindChild("ui_team/btns/btn_right").gameObject).onClick = OnClickButtonRight;

    btn_reset = trans_root.FindChild("btn_reset").GetComponent<UISprite>();
    FGEventListener.Get(btn_reset.gameObject).onClick = OnClickButtonReset;

    FGEventListener.Get(trans_root.FindChild("btn_auto").gameObject).onClick = OnClickButtonAuto;
  }

  void SelectedOnCenter()
  {
    // Any spring animation still running on the panel is stopped before the immediate jump to the
    // current team.
    SpringPanel sp = ui_scroll.GetComponent<SpringPanel>();
    if(sp != null)
    {
      sp.enabled = false;
    }
    // OnCenterScrollView is also called directly after the jump, which syncs the page number,
    // stats and reset button without waiting for a centering event.
    ui_center_child.onCenter = OnCenterScrollView;
    Transform obj = ui_wrapcontent.transform.GetChild(Singleton<DataManager>.Instance.currentBattleTeam);
    if(obj != null)
    {
      FGUtil.ScrollOnCenter(ui_scroll, obj);
      OnCenterScrollView(obj.gameObject);
    }
  }

  void LoadTeamSet()
  {
    // Expects at least DataManager.MaxBattleTeam children under the wrap content. Each child gets
    // a two-digit name and sits one itemSize apart, e.g. team 2 at x = 2 * itemSize.
    for (int i = 0; i < DataManager.MaxBattleTeam; i++)
    {
      var team = Singleton<DataManager>.Instance.GetBattleTeamIndex(i);
      GameObject obj = ui_wrapcontent.transform.GetChild(i).gameObject;
      obj.name = string.Format("teamset_{0:00}", i);
      obj.transform.localPosition = new Vector3(i * ui_wrapcontent.itemSize, 0);
      UITeamSet teamset = obj.GetComponent<UITeamSet>();
      teamset.onClickUnit = OnClickTeamSetUnit;
      for(int j=0; j<3; j++)
      {
        teamset.SetTeamUnit(j, team.GetUserCharacter(j));
      }
    }
  }
  void ClearTeamSet()
  {
    Transform trans = ui_wrapcontent.transform;
    for (int i = trans.childCount - 1; i >= 0; i--)
    {
      NGUITools.Destroy(trans.GetChild(i).gameObject);
    }
    trans.DetachChildren();
  }

  void ResetButtonEnable()
  {
    // Team 0 gets a grey reset button with its collider off, so it cannot be clicked; every other
    // team keeps it active.
    var dm = Singleton<DataManager>.Instance;
    var team_selected = dm.currentBattleTeam;
    if (team_selected == 0) // 스테이지에 대표로 선택한 팀
    {
      btn_reset.color = Color.grey;
      btn_reset.GetComponent<BoxCollider2D>().enabled = false;
    }
    else
    {
      btn_reset.color = Color.white;
      btn_reset.GetComponent<BoxCollider2D>().enabled = true;
    }
  }

  void SetTeamStats()
  {
    var battle_team = Singleton<DataManager>.Instance.GetCurrentBattleTeam();

    ui_team_stat.SetTeamStats(battle_team.GetMyUserCharacterList());

    ui_team_cube.SetTeamCubeInfo(battle_team.userCharacters);
  }
  
  void ApplyApiTeamSetting(System.Action<bool> onSuccess)
  {
    // The progress indicator stays up for the whole request. An API error shows the error popup
    // and reports false only once that popup sends its message; otherwise result.isSuccess is
    // reported. The callback may be null.
    var api = Singleton<ApiManager>.Instance;
    api.ShowProgress = true;
    StartCoroutine(api.ApiTeamSettingAll((ApiHttpResult result) =>
    {
      api.ShowProgress = false;

      if (result.isApiError)
      {
        api.ShowApiErrorPopup(result, new PopupMessage((popupBase) =>
        {
          if (onSuccess != null) onSuccess(false);
        }));
      }
      else
      {
        if (onSuccess != null) onSuccess(result.isSuccess);
      }
    }));
  }

  void OnClickPage(int page_num)
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    // Wraps pages outside 1..pageMax so the arrows loop: with pageMax 7, page 0 becomes 7 (child
    // 6) and page 8 becomes 1 (child 0).
    if(page_num < 1)
    {
      page_num = ui_pagelist.pageMax + page_num;
    }
    else if(ui_pagelist.pageMax < page_num)
    {
      page_num = page_num - ui_pagelist.pageMax;
    }
    int index = page_num - 1;
    Transform item = ui_wrapcontent.transform.GetChild(index);
    ui_center_child.CenterOn(item);
  }

  void OnCenterScrollView(GameObject centeredObject)
  {
    int item_index = -1;
    Transform trans = ui_wrapcontent.transform;
    // Finds the centered object among the wrap content children; its page number is that index
    // plus one.
    for (int i = 0; i < trans.childCount; i++)
    {
      if (trans.GetChild(i) == centeredObject.transform)
      {
        item_index = i;
        break;
      }
    }
    int page_num = item_index + 1;
    // Only a real page change updates currentBattleTeam, stats and the reset button, so
    // re-centering the same team does nothing.
    if (ui_pagelist.pageNow != page_num)
    {
      ui_pagelist.pageNow = page_num;
      Singleton<DataManager>.Instance.currentBattleTeam = item_index;
      SetTeamStats();
      ResetButtonEnable();
    }
  }

  void OnClickTeamSetUnit(UITeamSet teamSet, int index)
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    // Opens the unit selection layer for the clicked slot and hands over the pending-edit state,
    // so it carries across the navigation.
    var layer = (UIUnitListTeamSet)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Select);
    layer.SelectTeamPosition = index;
    layer.LastTeamIndex = LastTeamIndex;
    layer.IsModifyTeam = IsModifyTeam;
    layer.SavePosition = SavePosition;
  }

  void OnClickButtonLeft()
  {
    int page_num = ui_pagelist.pageNow - 1;
    OnClickPage(page_num);
  }

  void OnClickButtonRight()
  {
    int page_num = ui_pagelist.pageNow + 1;
    OnClickPage(page_num);
  }

  void OnClickButtonReset()
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    var dm = Singleton<DataManager>.Instance;
    var team_selected = dm.currentBattleTeam;
    if(team_selected == 0) // 스테이지에 대표로 선택한 팀
    {
      // 초기화 버튼 표시 할 수 없음.
      return;
    }
    // Empties all three slots in both the view and DataManager, writing 0 for each. IsModifyTeam
    // is set only when the team set component is found, but stats are refreshed either way.
    var teamSet = ui_wrapcontent.transform.GetChild(team_selected).GetComponent<UITeamSet>();
    if (teamSet != null)
    {
      teamSet.SetTeamUnit(0, null);
      teamSet.SetTeamUnit(1, null);
      teamSet.SetTeamUnit(2, null);
      dm.SetUserCharacter(team_selected, 0, 0);
      dm.SetUserCharacter(team_selected, 1, 0);
      dm.SetUserCharacter(team_selected, 2, 0);

      IsModifyTeam = true;
    }

    SetTeamStats();
  }

  void OnClickButtonAuto()
  {
    Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
    var dm = Singleton<DataManager>.Instance;
    // 현재 설정된 파티 클리어.
    var team_selected = dm.currentBattleTeam;
    // Unlike reset, auto fill also runs for team 0. The team is emptied first, so the checks below
    // start from an empty team.
    var teamSet = ui_wrapcontent.transform.GetChild(team_selected).GetComponent<UITeamSet>();

    for(int i=0; i<3; ++i)
    {
      teamSet.SetTeamUnit(i, null);
      dm.SetUserCharacter(team_selected, i, 0);
    }

    List<UserCharacter> list = dm.GetUserCharacterList();
    list.Sort(CompareUserCharacter);

    int team_slot = 0;
    // Fills up to three slots in sorted order, skipping NO_BATTLE units and units the team set
    // reports as already placed. Slots stay empty if candidates run out.
    for(int i=0; i<list.Count; ++i)
    {
      if (team_slot >= 3)
        break;
      if (list[i].IsLimitType(CharacterLimitType.NO_BATTLE))
        continue;
      if (teamSet.CheckSameUnit(list[i]))
        continue;
      teamSet.SetTeamUnit(team_slot, list[i]);
      dm.SetUserCharacter(team_selected, team_slot, list[i].uid);
      team_slot++;
    }

    IsModifyTeam = true;
    SetTeamStats();
  }

  /// <summary>
  /// Sorts in descending order of attack + hp + attackDistance. For example, if x sums to 120 and y
  /// to 150, 150.CompareTo(120) is positive, so y comes before x.
  /// </summary>
  int CompareUserCharacter(UserCharacter x, UserCharacter y)
  {
    int compareValue_x = x.attack + x.hp + x.attackDistance;
    return (y.attack + y.hp + y.attackDistance).CompareTo(compareValue_x);
  }
}
