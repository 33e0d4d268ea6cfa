/*
 * Builds the cube decomposition popup: on Awake it spawns one cube item under the popup and
 * collects the lock/open slot objects and labels for each numbered child of "sub_dec". SetCubeData
 * then hands a cube to that item with its select icon hidden, so it can only be called after Awake
 * has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupCubeDecomposition : UIPopupBase
{
  private UIUnitCubeItem   cubeItem;

  private class SubOption
  {
    public GameObject lock_obj;
    public GameObject open_obj;
    public UILabel    stat;
    public UILabel    value;
  }

  private List<SubOption> subList;

  public void SetCubeData(ApiCubeData _data)
  {
    cubeItem.CubeData = _data;
    cubeItem.ShowSelectIcon = false;
  }

  void Awake()
  {
    var trans = this.transform;

    var prefab = ResourceHelper.LoadPrefab("prefabs/GNBUnit/cubeItem");
    // The spawned cube item is parented under this popup so it closes along with it.
    var tmp = Object.Instantiate(prefab) as GameObject;
    // Passing false keeps the prefab's local position, rotation and scale rather than its world
    // placement.
    tmp.transform.SetParent(trans, false);
    cubeItem = tmp.GetComponent<UIUnitCubeItem>();

    subList = new List<SubOption>();

    var sub_decs = trans.FindChild("sub_dec");
    // Each child of sub_dec must be named with a two-digit index, e.g. i=3 looks up "03/lock" and
    // "03/open"; a missing name makes FindChild return null and the .gameObject access throw.
    for (int i=0; i<sub_decs.childCount; ++i)
    {
      var sub_dec = new SubOption();
      sub_dec.lock_obj = sub_decs.FindChild(string.Format("{0:00}/lock",i)).gameObject;
      sub_dec.open_obj = sub_decs.FindChild(string.Format("{0:00}/open",i)).gameObject;
      sub_dec.stat = sub_dec.open_obj.transform.FindChild("stat").GetComponent<UILabel>();
      sub_dec.value = sub_dec.open_obj.transform.FindChild("value").GetComponent<UILabel>();
      subList.Add(sub_dec);
    }
  }

  void Start()
  {
    this.InitUI();
  }

  private void InitUI()
  {
  }
}
