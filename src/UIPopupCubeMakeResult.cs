/*
 * Shows the cube produced by crafting. Awake spawns a cube item under "cube_position"; SetCubeData
 * assigns the cube, hides its select icon and writes the main option line, falling back to "---"
 * when the cube has no skill.
 */
using UnityEngine;

public class UIPopupCubeMakeResult : UIPopupBase
{
  private UILabel main_dec;
  private Transform cube_position;
  private UIUnitCubeItem cubeItem;

  void Awake()
  {
    var trans = this.transform;
    this.main_dec = trans.FindChild("main_dec").GetComponent<UILabel>();
    this.cube_position = trans.FindChild("cube_position");

    var obj = UnityEngine.Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/GNBUnit/cubeItem"));
    obj.transform.parent = this.cube_position;
    obj.transform.localScale = Vector3.one;
    obj.transform.localPosition = Vector3.zero;
    this.cubeItem = obj.GetComponent<UIUnitCubeItem>();
  }

  public void SetCubeData(ApiCubeData _cubeData)
  {
    cubeItem.ShowSelectIcon = false;
    cubeItem.CubeData = _cubeData;

    var dataManger = Singleton<DataManager>.Instance;
    // A cube without a skill still gets a main option line, e.g. "<main option text>---", instead
    // of throwing.
    if (_cubeData.CubeSkill != null)
    {
      this.main_dec.text  = string.Format("{0}{1}",dataManger.GetGameText("text_main_option"),_cubeData.CubeSkill.SkillDescription);
    }
    else
    {
      this.main_dec.text  = string.Format("{0}---",dataManger.GetGameText("text_main_option"));
    }
  }
}
