/*
 * A pickup that heals HP or SP. SetGameItemData stores the item data and picks the matching
 * sprite. OnUnitCollision applies the item's value to the attacking unit that touches it.
 */
using UnityEngine;
using Utils;
using Newtonsoft.Json.Linq;

public class GameItem : GameItemObject
{
    const string itemHP = "Game/ef_buff_hp_item";
    const string itemSP = "Game/ef_buff_mp_item";

    [SerializeField] ExGameItemData itemData;
    public ExGameItemData ItemData {  get { return itemData; } }

    Animator animator;

    // Use this for initialization
    public void SetGameItemData(ExGameItemData data)
    {
        itemData = data;

        // Only HP and SP have sprites; any other type keeps no sprite.
        if (ItemData.itemType == GameItemType.HP)
            AddSprite(itemHP);
        if (ItemData.itemType == GameItemType.SP)
            AddSprite(itemSP);
    }

    //===============================================
    // Event Handler
    //===============================================

    public override void OnUnitCollision(Unit unit)
    {        
        if (unit.Attacker == false)
            return;

        Used = true;

        if (itemData.itemType == GameItemType.HP)
        {
            // Any attacking unit, user or mob, recovers HP by the item's value as a percent.
            unit.RecoveryHPPercent(null, itemData.value, 0);
        }
        else if (unit.IsUser && itemData.itemType == GameItemType.SP)
        {
            unit.User.RecoverySP(itemData.value);
        }
    }
}
