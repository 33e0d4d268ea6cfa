/*
 * Shows a cube-crafting popup for a cube piece. SetPieceItem spawns a new piece widget under
 * "piece_position", copies the given item's piece data into it, and sets the cube frame from the
 * piece grade and the cube icon from its element.
 */
using UnityEngine;

public class UIPopupCubeMake : UIPopupBase
{
  private Transform trans_root;
  private UISprite cubeFrame;
  private UISprite cubeIcon;
  private UIUnitPieceItem pieceItem;

  void Awake()
  {
    trans_root = this.transform;

    cubeFrame = trans_root.FindChild("cubeItem/frame").GetComponent<UISprite>();
    cubeIcon  = trans_root.FindChild("cubeItem/img").GetComponent<UISprite>();
  }

  public void SetPieceItem(UIUnitPieceItem _pieceitem)
  {
    // Each call adds another piece instance; earlier ones are not removed here.
    var temp = Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/Unit/ui_cube_piece"));
    temp.transform.parent = trans_root.FindChild("piece_position");
    temp.transform.localPosition = Vector3.zero;
    temp.transform.localScale = Vector3.one;
    pieceItem = temp.GetComponent<UIUnitPieceItem>();

    pieceItem.SetPieceData(_pieceitem.PieceData, false);

    cubeFrame.spriteName = SpriteNameHelper.GetSlotFlameName(_pieceitem.PieceData.grade);
    // Resizes the sprite to the native size of the newly chosen frame, and the same is done for
    // the icon below.
    cubeFrame.MakePixelPerfect();
    cubeIcon.spriteName = SpriteNameHelper.GetCubeIconName(_pieceitem.PieceData.element);
    cubeIcon.MakePixelPerfect();
  }
}
