/*
 * One cube piece slot shows its grade frame, element icon and owned count against the count needed
 * for a change. SetPieceData has to be called before Start, because InitUI reads pieceData there
 * and also sets make_need_count. Clicks are passed on through onClick.
 */
using System;
using UnityEngine;

public class UIUnitPieceItem : MonoBehaviour
{
    public Action<UIUnitPieceItem> onClick;

    private ApiPieceData pieceData = null;

    public ApiPieceData PieceData
    {
        get
        {
            return pieceData;
        }
    }
    //슬롯 테두리.
    private UISprite ui_slot_frame = null;
    //큐브 속성.
    private UISprite ui_piece_icon = null;
    //갖고 있는 피스 갯수.
    private UILabel ui_count = null;
    //선택 아이콘.
    private GameObject select_icon;

    //변환에 필요한 피스 카운트.
    private int make_need_count;

    private bool ShowSelectCubeIcon = true;
    #region MONO

    void Awake()
    {
        Transform trans = transform;
        ui_slot_frame = trans.FindChild("size/ui_slot_frame").GetComponent<UISprite>();
        ui_piece_icon = trans.FindChild("size/ui_piece_icon").GetComponent<UISprite>();
        ui_count = trans.FindChild("size/ui_count").GetComponent<UILabel>();
        select_icon = trans.FindChild("size/select_icon").gameObject;
    }

    void Start()
    {
        InitUI();
    }

    void OnClick()
    {
        if (onClick != null) onClick(this); 
    }

    #endregion

    /// <summary>
    /// Compares owned pieces with make_need_count, which stays 0 until InitUI runs in Start.
    /// </summary>
    public bool IsPossibleCubeChange
    {
        get
        {
            return pieceData.value >= make_need_count;
        }
    }

    public void SetPieceData(ApiPieceData _piece, bool _showSelectIcon = true)
    {
        pieceData = _piece;
        ShowSelectCubeIcon = _showSelectIcon;
    }

    private void InitUI()
    {
        ui_slot_frame.spriteName = SpriteNameHelper.GetSlotFlameName(pieceData.grade);
        ui_slot_frame.MakePixelPerfect();


        ui_piece_icon.spriteName = SpriteNameHelper.GetCubePieceIconName(pieceData.element, pieceData.grade); 
        ui_piece_icon.MakePixelPerfect();

        //get data
        var mData = Singleton<DataManager>.Instance;

        //make piece need count.
        make_need_count = mData.GetExportPieceChangeNeedCount(pieceData.element, pieceData.grade);

        //has piece count text color.
        if (pieceData.value >= make_need_count)
        {
            ui_count.text = string.Format("[FFD800]{0}[00BDF0]/{1}", pieceData.value, make_need_count);
            select_icon.SetActive(ShowSelectCubeIcon);
        }
        else
        {
            ui_count.text = string.Format("[FB1E92]{0}[00BDF0]/{1}", pieceData.value, make_need_count);
            select_icon.SetActive(false);
        }
    }
}
