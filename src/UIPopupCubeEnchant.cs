/*
 * Shows a before/after preview of enchanting a cube together with the gold cost. Awake loads the
 * cube prefab once, spawns two copies under "befo/cube_position" and "after/cube_position", and
 * gathers each side's option slots and main-option label. SetCubeData fills the before side with
 * the given cube and the after side with a clone raised one upgrade level. ENCHANT_CONTINUE
 * exposes the state of a "continue" toggle to callers.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupCubeEnchant : UIPopupBase
{
  /// <summary>
  /// Holds the loaded prefab, not an instance; it is instantiated twice in Awake.
  /// </summary>
  private GameObject cubeObj;

  private class SubOption
  {
    public GameObject lock_obj;
    public GameObject open_obj;
    /// <summary>
    /// Only looked up for the after list; the before slots leave it null.
    /// </summary>
    public GameObject soon_obj;
    public UILabel    stat;
    public UILabel    value;
  }

  private List<SubOption> befoSubList;
  private List<SubOption> afterSubList;
  private UILabel befoMainDec;
  private UILabel afterMainDec;

  private UIUnitCubeItem befoCubeItem;
  private UIUnitCubeItem afterCubeItem;
  private UILabel ui_cost_label;

  private UIToggle btn_continue;

  public bool ENCHANT_CONTINUE
  {
    // Reads the UIToggle each time, so it reflects the current state of the checkbox.
    get { return  btn_continue.value; }
  }

  private DataManager dataManager;

  void Awake()
  {
    dataManager = Singleton<DataManager>.Instance;

    var trans = this.transform;
    cubeObj = ResourceHelper.LoadPrefab("prefabs/GNBUnit/cubeItem");

    btn_continue = trans.FindChild("btn_continue").GetComponent<UIToggle>();

    befoSubList = new List<SubOption>();

    var befo_sub_decs = this.transform.FindChild("befo/sub_dec");
    // Slot children are found by two-digit names, so index 0 resolves "00/lock" and "00/open".
    for (int i=0; i<befo_sub_decs.childCount; ++i)
    {
      var sub_dec = new SubOption();
      sub_dec.lock_obj = befo_sub_decs.FindChild(string.Format("{0:00}/lock",i)).gameObject;
      sub_dec.open_obj = befo_sub_decs.FindChild(string.Format("{0:00}/open",i)).gameObject;
      sub_dec.stat = sub_dec.open_obj.transform.FindChild("stat").GetComponent<UILabel>();
      sub_dec.value = sub_dec.open_obj.transform.FindChild("value").GetComponent<UILabel>();
      befoSubList.Add(sub_dec);
    }

    befoMainDec = trans.FindChild("befo/main_dec").GetComponent<UILabel>();

    var befoTmpCube = UnityEngine.Object.Instantiate(cubeObj) as GameObject;
    befoTmpCube.name = "befoCubeObj";
    // Parenting with the transform property keeps world placement, so local position and scale are
    // reset right after to center the cube at normal size.
    befoTmpCube.transform.parent = trans.FindChild("befo/cube_position");
    befoTmpCube.transform.localPosition = Vector3.zero;
    befoTmpCube.transform.localScale = Vector3.one;
    befoCubeItem = befoTmpCube.GetComponent<UIUnitCubeItem>();
    befoCubeItem.ShowSelectIcon = false;


    afterSubList = new List<SubOption>();

    var after_sub_decs = this.transform.FindChild("after/sub_dec");
    for (int i=0; i<after_sub_decs.childCount; ++i)
    {
      var sub_dec = new SubOption();
      sub_dec.lock_obj = after_sub_decs.FindChild(string.Format("{0:00}/lock",i)).gameObject;
      sub_dec.open_obj = after_sub_decs.FindChild(string.Format("{0:00}/open",i)).gameObject;
      // The after side also needs a "soon" child in every slot, or this lookup throws.
      sub_dec.soon_obj = after_sub_decs.FindChild(string.Format("{0:00}/soon",i)).gameObject;
      sub_dec.stat = sub_dec.open_obj.transform.FindChild("stat").GetComponent<UILabel>();
      sub_dec.value = sub_dec.open_obj.transform.FindChild("value").GetComponent<UILabel>();
      afterSubList.Add(sub_dec);
    }

    afterMainDec = trans.FindChild("after/main_dec").GetComponent<UILabel>();

    var afterTmpCube = UnityEngine.Object.Instantiate(cubeObj) as GameObject;
    afterTmpCube.name = "afterCubeObj";
    afterTmpCube.transform.parent = trans.FindChild("after/cube_position");
    afterTmpCube.transform.localPosition = Vector3.zero;
    afterTmpCube.transform.localScale = Vector3.one;
    afterCubeItem = afterTmpCube.GetComponent<UIUnitCubeItem>();
    afterCubeItem.ShowSelectIcon = false;

    ui_cost_label = trans.FindChild("need_gold").GetComponent<UILabel>();
  }

  public void SetCubeData(ApiCubeData _cubeData,int cost_value)
  {
    // Without a main skill nothing is updated, so labels and cubes keep whatever an earlier call
    // set.
    if (_cubeData.CubeSkill == null)
      return;

    befoCubeItem.CubeData = _cubeData;
    // Label text and skill description are joined with no separator between them.
    this.befoMainDec.text  = string.Format("{0}{1}",dataManager.GetGameText("text_main_option"),_cubeData.CubeSkill.SkillDescription);

    // The level increment is applied to the object returned by Clone, not to _cubeData, so the
    // before item keeps the current level.
    afterCubeItem.CubeData = _cubeData.Clone();
    // Levels cap at 9: a cube at 8 previews as 9, and a cube already at 9 previews unchanged.
    if (_cubeData.cube_upgrade < 9)
      afterCubeItem.CubeData.cube_upgrade++;

    // N0 adds group separators and drops decimals, e.g. 12500 becomes "12,500" in a culture that
    // groups with commas.
    ui_cost_label.text = string.Format("{0:N0}",cost_value);
  }
}
