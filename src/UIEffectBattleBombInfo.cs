/*
 * Fills a cut-in panel for a bomb item: Awake finds the icon sprite and the name and description
 * labels under fixed child paths, and the setters write to them, so they must run after Awake.
 */
using System;
using UnityEngine;

public class UIEffectBattleBombInfo : MonoBehaviour {

    // 表示を切り換える用スプライト配列
    public Sprite[] sprites;
    // インデックス
    public int      iconIndex;
    // 変更対象になるスプライト
    private UI2DSprite _sprite2D;
    // アイテム名
    private UILabel _labelName;
    // 説明文
    private UILabel _labelDescription;

    void Awake () {
        _sprite2D = GameObjectExtension.FindComponentInChildren<UI2DSprite>(gameObject, "icon");
        _labelName = GameObjectExtension.FindComponentInChildren<UILabel>(gameObject, "Cut_in_NameTag/Label_01");
        _labelDescription = GameObjectExtension.FindComponentInChildren<UILabel>(gameObject, "Cut_in_NameTag/Label_02");
    }

    public void SetIconIndex(int index){
        // The index is clamped to 0–5, so sprites needs at least six elements.
        _sprite2D.sprite2D = sprites[Mathf.Clamp(index,0,5)];
    }

    public void SetName(String itemName){
        _labelName.text = itemName;
    }

    public void SetDescription(string description){
        _labelDescription.text = description;
    }
}
