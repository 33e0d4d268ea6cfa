/*
 * A battle item box. When an attacking unit touches it, it is marked used and every
 * IGameEventHandler is told through BroadcastSystem. When killed, it plays a "die" animation on
 * its sprite and waits three seconds before the base kill steps run.
 */
using UnityEngine;
using Utils;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using FrigLib;

public class GameBattleItem : GameItemObject
{
    const string itemName = "Game/ef_battle_itembox";

    Animator animator;

    // Use this for initialization
    void Start() 
    {
        // Loads the item box sprite through the base AddSprite, which names it "Entity Sprite" so
        // OnKilling can find it again.
        AddSprite(itemName);
    }

    //===============================================
    // Event Handler
    //===============================================

    public override void OnUnitCollision(Unit unit)
    {
        // Units that are not attacking leave the item untouched.
        if (unit.Attacker == false)
            return;

        Used = true;

        BroadcastSystem.Execute<IGameEventHandler>(null, delegate (IGameEventHandler x, UnityEngine.EventSystems.BaseEventData y) {
            x.OnCollisionGameItemBomb();
        });
    }

    //아이템 사용 후 자연스럽게 사라지는 루틴
    protected override IEnumerator OnKilling()
    {
        GameObject entitySprite = GameObjectExtension.FindChildGameObject(Body, "Entity Sprite");
        Animator animator = entitySprite.GetComponent<Animator>();
        if(animator != null)
        {
            // If the sprite has no Animator, the three-second wait still runs.
            animator.SetBool("die", true);
        }

        yield return new WaitForSeconds(3.0f);
    }
}
