/*
 * Displays the outcome of a cube enchant. Awake finds the title label, the main-option label and
 * the option slots under "sub_dec", and spawns one cube item under "cube_position" with its select
 * icon hidden. SetResult picks a success or failure title from the game text table and shows the
 * resulting cube with its main option text.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupCubeEnchantResult : UIPopupBase
{
  private class SubOption
  {
    public GameObject lock_obj;
    public GameObject open_obj;
    public GameObject soon_obj;
    public UILabel    stat;
    public UILabel    value;
  }

  private List<SubOption> SubList;

  private UILabel ui_title;
  private DataManager dataManager;

  private UIUnitCubeItem cubeItem;
  private UILabel main_dec;

  void Awake()
  {
    dataManager = Singleton<DataManager>.Instance;

    var trans = this.transform;
    ui_title = trans.FindChild("ui_title").GetComponent<UILabel>();

    SubList = new List<SubOption>();

    var sub_decs = this.transform.FindChild("sub_dec");
    // Slots must be named "00", "01" and so on, matching their order among sub_dec's children.
    for (int i=0; i<sub_decs.childCount; ++i)
    {
      var sub_dec = new SubOption();
      sub_dec.lock_obj = sub_decs.FindChild(string.Format("{0:00}/lock",i)).gameObject;
      sub_dec.open_obj = sub_decs.FindChild(string.Format("{0:00}/open",i)).gameObject;
      sub_dec.stat = sub_dec.open_obj.transform.FindChild("stat").GetComponent<UILabel>();
      sub_dec.value = sub_dec.open_obj.transform.FindChild("value").GetComponent<UILabel>();
      SubList.Add(sub_dec);
    }

    var obj = Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/GNBUnit/cubeItem")) as GameObject;
    obj.transform.parent = trans.FindChild("cube_position");
    obj.transform.localPosition = Vector3.zero;
    obj.transform.localScale = Vector3.one;
    cubeItem = obj.GetComponent<UIUnitCubeItem>();
    cubeItem.ShowSelectIcon = false;

    main_dec = trans.FindChild("main_dec").GetComponent<UILabel>();
  }

  private void SetResult(ApiCubeData _cubeData, bool _success)
  {
    // The title is the only part that differs between success and failure; the cube and main
    // option are shown the same way in both cases.
    if (_success)
    {
      this.ui_title.text = dataManager.GetGameText("text_cube_enchant_success");
    }
    else
    {
      this.ui_title.text = dataManager.GetGameText("text_cube_enchant_fail");
    }

    this.cubeItem.CubeData = _cubeData;
    // There is no fallback for a missing skill here, so _cubeData.CubeSkill must be set or this
    // line throws.
    this.main_dec.text     = string.Format("{0}{1}",dataManager.GetGameText("text_main_option"),_cubeData.CubeSkill.SkillDescription);
  }
}
