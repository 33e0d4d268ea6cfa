/*
 * Base class for item pickups on the field. Awake sets up a circular, sortable collider with a
 * fixed radius. AddSprite swaps in a single visual named "Entity Sprite" under the body.
 * OnAfterKill unregisters the item from EntityManager and destroys it.
 */
using UnityEngine;
using Utils;
using Newtonsoft.Json.Linq;

public class GameItemObject : Entity
{
    //기존에 존재하던 아이템이 사용되었을 경우
    public bool Used { get; set; }

    protected override void Awake()
    {
        base.Awake();

        entityType = EntityType.GameItem;
        colliderType = ColliderType.Circle;
        Used = false;
        EnableSorting = true;
        // Every item uses a 5 user-meter radius, converted into game meters.
        Radius = GameMeterData.UserMeterToGameMeter(5f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected void AddSprite(string spriteName)
    {
        GameObject go = GameObjectExtension.FindChildGameObject(Body, "Entity Sprite");
        if (go != null)
        {
            // Unity's Destroy only takes effect at the end of the frame, so the old sprite is
            // detached first to get it out from under the body at once.
            go.transform.parent = null;
            Destroy(go);
            go = null;
        }

        GameObject prefab = ResourceHelper.LoadPrefab(spriteName);
        GameObject sprite = Instantiate(prefab);
        // Subclasses look the sprite up by this name, so it must stay "Entity Sprite".
        sprite.name = "Entity Sprite";
        sprite.transform.parent = BodyTransform;
        sprite.transform.Reset();
    }

    public virtual void OnUnitCollision(Unit unit)
    {
    }

    protected override void OnAfterKill()
    {
        base.OnAfterKill();
        // Removes the item from the game item list before destroying the object.
        EntityManager.RemoveItem(this);
        Destroy(gameObject);
    }
}
