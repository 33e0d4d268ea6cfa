/*
 * Keeps the static registries for a battle: all entities, active units, user and mob units, game
 * items, skill objects and damage lines. It also hands out entity ids from one counter. Initailize
 * resets the counter, clears the lists and builds the pool that CreateMobUnit draws mob units
 * from. DeleteMobUnit returns those units to the pool. The create methods build units, items and
 * skill objects, fill in their stats and register them. Lookup helpers search the user and mob
 * lists. ComputeEntitySortingLayer orders entityList by screen position and hands out sorting
 * orders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using BattleResult;
using ItemCount = System.Collections.Generic.KeyValuePair<string, float>;

public static class EntityManager
{
    public static List<Entity> EntityList
    {
        get { return entityList; }
    }

    public static List<Unit> ActiveUnitList
    {
        get { return activeUnitList; }
    }

    public static List<Unit> UserUnitList
    {
        get { return userUnitList; }
    }

    public static List<Unit> MobUnitList
    {
        get { return mobUnitList; }
    }

    public static List<GameItemObject> GameItemList
    {
        get { return gameItemList; }
    }

    public static List<SkillObject> SkillObjectList
    {
        get { return skillObjectList; }
    }

    public static List<DamageLine> DamageLineList
    {
        get { return damageLineList; }
    }

    /// <summary>
    /// Each entity created here takes the next value and increments it, so ids within a battle rise
    /// in creation order; Initailize and Reset start it again at 1.
    /// </summary>
    private static int entityLastId = 1;
    private static List<Entity> entityList = new List<Entity>();
    private static List<Unit> activeUnitList = new List<Unit>();
    private static List<Unit> userUnitList = new List<Unit>();
    private static List<Unit> mobUnitList = new List<Unit>();
    private static List<GameItemObject> gameItemList = new List<GameItemObject>();
    private static List<SkillObject> skillObjectList = new List<SkillObject>();
    private static List<DamageLine> damageLineList = new List<DamageLine>();
    public static int lastInstanceId = 1;

    public static Unit    FisrtUnit
    {
        get
        {
            // Reads index 0 of userUnitList, so at least one user unit must exist.
            return userUnitList[0];
        }
    }

    public static Unit    LastUnit
    {
        get
        {
            // Reads fixed index 3, so userUnitList must hold at least four units or the indexer
            // throws.
            return userUnitList[3];
        }
    }

    public static int     AliveMobCount
    {
        get
        {
            List<Unit> list = MobUnitList;
            int count = 0;

            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].IsAlive)
                    count++;
            }

            return count;
        }
    }

    public static GameObjectPool<Unit> mobUnitGameObjectPool = null;

    public static Unit AttackUnit { get; set; }

    //===============================================
    // Public method
    //===============================================

    public static void Initailize()
    {
        // Clear also sets the mob pool to null, so the pool must be rebuilt below before any
        // CreateMobUnit call.
        entityLastId = 1;
        Clear();

        // The factory builds a mob-configured unit from the Game/Unit prefab, parked at (-100,
        // -100) under the Entities object; the pool takes the remaining arguments as given.
        mobUnitGameObjectPool = new GameObjectPool<Unit>(delegate() {

            GameObject goEntities = GameObject.Find("Entities");

            GameObject prefab = ResourceHelper.LoadPrefab("Game/Unit");
            GameObject go = UnityEngine.Object.Instantiate(prefab, new Vector3(-100f, -100f), Quaternion.identity) as GameObject;
            go.transform.parent = goEntities.transform;

            Unit unit = go.GetComponent<Unit>();            
            unit.entityType = Entity.EntityType.Unit;
            unit.Mob = unit.gameObject.AddComponent<UnitMob>();
            unit.Sound = go.AddComponent<UnitSound>();
            unit.AnimationControl = go.AddComponent<UnitAnimationControl>();
            unit.FXControl = go.AddComponent<UnitFXControl>();
            unit.UnitType = Unit.Type.Mob;
            return unit;

        }, null, 6, 2);
    }

    public static void Reset()
    {
        entityLastId = 1;
        // Clear sets the pool to null, so Initailize must run again before mobs can be created
        // after a Reset.
        Clear();
    }

    public static int GetActiveMobUnitCount()
    {
        int count = 0;

        for (int i = 0; i < mobUnitList.Count; ++i)
        {
            // Counts mobs that are alive and no longer on standby, unlike AliveMobCount, which
            // also counts standby mobs.
            if (mobUnitList[i].IsAlive && mobUnitList[i].Mob.IsStandBy == false)
                count++;
        }

        return count;
    }

    public static int GetDeadMobUnitCount()
    {
        int count = 0;

        for (int i = 0; i < mobUnitList.Count; ++i)
        {
            if (mobUnitList[i].IsDead)
                count++;
        }

        return count;
    }

    public static Unit GetUnitByUid(long uid)
    {
        Unit targetUnit = null;
        // Both lists are searched in turn, and a match in mobUnitList replaces one found among
        // user units, so a mob wins when the two share a uid.
        for (int i = 0; i < userUnitList.Count; ++i)
        {
            if (userUnitList[i].Uid == uid)
            {
                targetUnit = userUnitList[i];
                break;
            }
        }

        for (int i = 0; i < mobUnitList.Count; ++i)
        {
            if (mobUnitList[i].Uid == uid)
            {
                targetUnit = mobUnitList[i];
                break;
            }
        }

        return targetUnit;
    }

    public static Unit GetMobUnitByUid(int uid)
    {
        Unit targetUnit = null;
        for (int i = 0; i < mobUnitList.Count; ++i)
        {
            if (mobUnitList[i].Uid == uid)
            {
                targetUnit = mobUnitList[i];
                break;
            }
        }
        return targetUnit;
    }

    public static List<SkillObject> GetSkillObject(Unit owner)
    {
        var find = skillObjectList.FindAll(so => so.Owner == owner);
        return find;
    }

    public static void Clear()
    {
        // skillObjectList and damageLineList are left as they are here.
        entityList.Clear();
        activeUnitList.Clear();
        userUnitList.Clear();
        mobUnitList.Clear();
        gameItemList.Clear();
        mobUnitGameObjectPool = null;
    }

    public static void ClearMobUnit()
    {
        // Walks backwards because DeleteMobUnit removes each unit from mobUnitList during the
        // loop.
        for (int i = mobUnitList.Count - 1; i >= 0; --i)
        {
            Unit mobUnit = mobUnitList[i];
            RemoveActiveUnit(mobUnit);
            DeleteMobUnit(mobUnit);
        }
    }

    //리스타트시 게임 아이템 강제로 파괴시켜주기
    public static void ClearGameItem()
    {
        // Backwards for the same reason: DeleteGameItem removes from gameItemList.
        for (int i = gameItemList.Count - 1; i >= 0; --i)
        {
            GameItemObject gameItem = gameItemList[i];
            DeleteGameItem(gameItem);
        }
    }

    public static void AddEntity(Entity entity)
    {
        entityList.Add(entity);
    }

    public static bool RemoveEntity(Entity entity)
    {
        return entityList.Remove(entity);
    }

    public static void AddActiveUnit(Unit unit)
    {
        activeUnitList.Add(unit);
    }

    public static void RemoveActiveUnit(Unit unit)
    {
        activeUnitList.Remove(unit);
    }

    public static void RemoveUserUnit(Unit unit)
    {
        userUnitList.Remove(unit);
    }

    public static void AddSkillObject(SkillObject skillObject)
    {
        skillObjectList.Add(skillObject);
    }

    public static void RemoveSkillObject(SkillObject skillObject)
    {
        skillObjectList.Remove(skillObject);
    }

    public static void AddDamageLineObject(DamageLine obj)
    {
        damageLineList.Add(obj);
    }

    public static void RemoveDamageLineObject()
    {
        // Each line removes itself first, then the list is emptied in one step.
        for (int i = 0; i < damageLineList.Count; ++i)
            damageLineList[i].RemoveSelf();
        damageLineList.Clear();
    }

    public static Unit GetBossMobUnit()
    {
        // Returns the first boss in mobUnitList, or null if there is none.
        var mob = mobUnitList.Find(u => u.Mob.IsBoss);
        return mob;
    }

    public static void AddItem(GameItemObject item)
    {
        gameItemList.Add(item);
    }

    public static void RemoveItem(GameItemObject item)
    {
        gameItemList.Remove(item);
    }

    public static int CountUserSex(CharacterSex sex)
    {
        int count = 0;

        for (int i = 0; i < userUnitList.Count; ++i)
        {
            if (userUnitList[i].Sex == sex)
                count++;
        }

        return count;
    }

    public static IEnumerator CreateUserUnit(UserCharacter userCharacter, int orderNo, Action<Unit> callback)
    {
        // Runs to completion in one step; it is written as a coroutine, but it yields nothing
        // before calling the callback.
        Unit unit = null;

        GameObject goEntities = GameObject.Find("Entities");

        GameObject prefab = ResourceHelper.LoadPrefab("Game/Unit");
        GameObject go = UnityEngine.Object.Instantiate(prefab, new Vector3(-100f, -100f), Quaternion.identity) as GameObject;
        go.transform.parent = goEntities.transform;

        unit = go.GetComponent<Unit>();
        unit.User = go.AddComponent<UnitUser>();
        unit.Sound = go.AddComponent<UnitSound>();
        unit.AnimationControl = go.AddComponent<UnitAnimationControl>();
        unit.FXControl = go.AddComponent<UnitFXControl>();
        unit.userCharacter = userCharacter;
        unit.OrderNo = orderNo;
        unit.entityType = Entity.EntityType.Unit;
        // User units take a fresh entity id here, just as mob units do in CreateMobUnit.
        unit.entityId = entityLastId++;
        unit.UnitName = userCharacter.Name;
        unit.UserOid = userCharacter.UserUnit.user_oid;
        unit.OwnerUserOid = userCharacter.UserUnit.user_oid;
        unit.Uid = userCharacter.uid;
        unit.Id = userCharacter.char_id;
        unit.PersonId = userCharacter.personId;
        unit.TeamId = userCharacter.teamId;
        unit.Grade = userCharacter.grade;
        unit.Job = userCharacter.job;
        unit.Sex = userCharacter.sex;
        unit.Level = userCharacter.level;
        unit.Element = userCharacter.property;
        unit.Radius = userCharacter.size.MeterGame;
        unit.state1.attack = userCharacter.attack; //공격력 int형이니까 캐스팅샤용 
        // Back attack bonus starts at 50 percent; the other bonuses start at 0.
        unit.state1.backAttackBonus = 50.0f; //최초의 공격력 보너스는 50%
        unit.state1.hitcountBonus = 0.0f;
        unit.state1.fullhpAttackBonus = 0.0f;
        unit.state1.attackBonusWithMale = 0.0f;
        unit.state1.attackBonusWithFemale = 0.0f;
        unit.state1.attackBonusWithNoSex = 0.0f;
        unit.DefaultHPMax = userCharacter.hp;
        unit.DefaultMovementDistanceUserMeter = userCharacter.attackDistance;
        unit.DefaultMovemnetSpeedUserMeter = userCharacter.attackSpeed;
        unit.DefaultKnockbackDistanceUserMeter = userCharacter.knockbackDistance;
        unit.DefaultKnockbackSpeedUserMeter = userCharacter.knockbackSpeed;
        // ApplyState runs after the default stats are filled in and before the HP is set.
        unit.ApplyState();
        unit.SetHP(userCharacter.hp);
        unit.MultiHitNum = userCharacter.multiHitNum;
        unit.MultiHitTime = userCharacter.multiHitTime;
        unit.attackType = userCharacter.attackType;
        unit.baseAttackType = userCharacter.attackType;
        unit.ignoreKnockback = false;
        unit.isSeige = false;
        // The code maps 0 to a normal unit, 1 to ignoring knockback and 2 to siege; any other
        // value leaves both flags false.
        switch (userCharacter.ignoreKnockback)
        {
        case 0:
            break;
        case 1:
            unit.ignoreKnockback = true;
            break;
        case 2:
            unit.isSeige = true;
            break;
        }

        unit.resourceData = userCharacter.resourceData;
        unit.Sound.MakeSoundDic(userCharacter.soundData);
        string spriteName = userCharacter.resCharacter;
        unit.AnimationControl.AddSprite(spriteName);
        unit.FXControl.CreateFXBarrier();
        unit.User.CreateSkill(userCharacter);
        unit.LookAtDirection = new Vector3(1, -1, 0);
        // The unit starts off-screen at (-10, -10); it is registered and passed to the callback
        // before being placed anywhere.
        unit.CenterPosition = new Vector3(-10, -10, 0);

        userUnitList.Add(unit);

        callback(unit);

        yield break;
    }

    public static IEnumerator CreateMobUnit(ExCharacterData exportCharacter, ExMobStatData mobStatData, int orderNo, Action<Unit> callback)
    {
        Unit unit = null;

        GameObject goEntities = GameObject.Find("Entities");
        // Requires the pool built by Initailize; the pooled unit is reset before each field is
        // overwritten, so no stats carry over from its earlier use.
        unit = mobUnitGameObjectPool.Get();
        unit.transform.parent = goEntities.transform;
        unit.Reset();

        unit.OrderNo = orderNo;
        unit.entityId = entityLastId++;
        unit.UnitName = exportCharacter.Name;
        unit.PersonId = exportCharacter.personId;
        unit.TeamId = exportCharacter.teamId;
        unit.Id = exportCharacter.char_id;
        unit.Mob.MobId = mobStatData.id;
        unit.Grade = exportCharacter.grade;
        unit.Job = exportCharacter.job;
        unit.Element = exportCharacter.element;
        unit.Sex = exportCharacter.sex;
        // Mob level is always 1; its combat stats come from mobStatData rather than from the
        // level.
        unit.Level = 1;
        unit.Radius = exportCharacter.size.MeterGame;
        unit.state1.attack = mobStatData.attack; //공격력 int형이니까 캐스팅샤용 
        unit.state1.backAttackBonus = 50.0f; //최초의 공격력 보너스는 50%
        unit.state1.hitcountBonus = 0.0f;
        unit.state1.fullhpAttackBonus = 0.0f;
        unit.state1.attackBonusWithMale = 0.0f;
        unit.state1.attackBonusWithFemale = 0.0f;
        unit.state1.attackBonusWithNoSex = 0.0f;
        unit.DefaultHPMax = mobStatData.hp;
        unit.DefaultMovementDistanceUserMeter = mobStatData.distance;
        unit.DefaultMovemnetSpeedUserMeter = mobStatData.speed;
        unit.DefaultKnockbackDistanceUserMeter = mobStatData.knockbackDistance;
        unit.DefaultKnockbackSpeedUserMeter = mobStatData.knockbackSpeed;
        unit.ApplyState();
        unit.SetHP(mobStatData.hp);
        unit.MultiHitNum = exportCharacter.multiHitNum;
        unit.MultiHitTime = exportCharacter.multiHitTime;
        unit.attackType = mobStatData.attackType;
        unit.baseAttackType = mobStatData.attackType;
        unit.ignoreKnockback = false;
        unit.isSeige = false;
        switch (mobStatData.ignoreKnockback)
        {
        case 0:
            break;
        case 1:
            unit.ignoreKnockback = true;
            break;
        case 2:
            unit.isSeige = true;
            break;
        }

        unit.resourceData = exportCharacter.resourceData;
        unit.Sound.MakeSoundDic(exportCharacter.soundData);
        // Unlike user units, mobs take a scale from their stat data.
        unit.Scale = mobStatData.scale;
        string spriteName = exportCharacter.resourceData.resCharacter;
        unit.AnimationControl.AddSprite(spriteName);
        unit.FXControl.CreateFXBarrier();

        unit.Mob.CreateSkill(mobStatData);

        // Mobs are added to mobUnitList only, not to activeUnitList; DeleteMobUnit later removes
        // them from both.
        mobUnitList.Add(unit);

        callback(unit);

        yield break;
    }

    public static GameObject Create<T>() where T : Entity
    {
        GameObject go = null;

        // T must be one of the five handled types; for any other type go stays null and the
        // GetComponent call below throws.
        if (typeof(T) == typeof(GravityField))
        {
            go = new GameObject(typeof(T).ToString(), typeof(T));
        }
        else if (typeof(T) == typeof(LandMine))
        {
            go = new GameObject(typeof(T).ToString(), typeof(T));
        }
        else if (typeof(T) == typeof(DamageField))
        {
            // Only DamageField comes from a prefab; the other types are bare objects with the
            // component added.
            GameObject prefab = ResourceHelper.LoadPrefab("Game/DamageField");
            go = GameObject.Instantiate(prefab);
        }
        else if (typeof(T) == typeof(SOShield))
        {
            go = new GameObject(typeof(T).ToString(), typeof(T));
        }
        else if (typeof(T) == typeof(DamageLine))
        {
            go = new GameObject(typeof(T).ToString(), typeof(T));
        }

        // Every entity created here takes a new id, but none is added to a registry list; callers
        // do that.
        Entity entity = go.GetComponent<Entity>();
        entity.entityId = entityLastId++;

        return go;
    }

    public static GameObject Create<T>(Transform parent) where T : Entity
    {
        GameObject go = Create<T>();
        if (go == null)
            return null;

        // Places the new object at its parent's origin at unit scale.
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static GameItem CreateGameItem(ExGameItemData data)
    {
        GameItem gameItem = null;

        // A null data object or the NONE type returns null without consuming an entity id.
        if (data == null || data.itemType == GameItemType.NONE)
            return gameItem;
        
        // The object's name combines type and value, for example "Item HP 30" for an HP item of
        // value 30.
        GameObject go = new GameObject(string.Format("Item {0} {1}", data.itemType, data.value), typeof(GameItem));
        gameItem = go.GetComponent<GameItem>();
        gameItem.SetGameItemData(data);
        gameItem.entityId = entityLastId++;
        gameItemList.Add(gameItem);

        return gameItem;
    }

    public static GameBattleItem CreateGameBattleItem()
    {
        GameBattleItem item = null;

        GameObject go = new GameObject("Item Battle", typeof(GameBattleItem));
        item = go.GetComponent<GameBattleItem>();
        item.entityId = entityLastId++;
        gameItemList.Add(item);

        return item;
    }

    public static void DeleteMobUnit(Unit unit)
    {
        // Non-mob units are ignored, so user units are never released into the mob pool.
        if (!unit.IsMob)
            return;

        mobUnitList.Remove(unit);
        activeUnitList.Remove(unit);

        //리소스 재사용하기 위해 풀에 보관
        mobUnitGameObjectPool.Release(unit);
    }

    public static void DeleteGameItem(GameItemObject item)
    {
        gameItemList.Remove(item);

        // Removed from the list first, then destroyed; GameItemObject.OnAfterKill removes by the
        // same list call.
        UnityEngine.Object.Destroy(item.gameObject);
    }

    public static void ComputeEntitySortingLayer()
    {
        entityList.Sort(delegate (Entity a, Entity b)
        {
            // Higher bottom y comes first, then lower x, then lower entity id; the id step gives
            // entities at the same spot a fixed order.
            if (a.BottomPosition.y > b.BottomPosition.y)
                return -1;
            else if (a.BottomPosition.y < b.BottomPosition.y)
                return 1;

            if (a.BottomPosition.x < b.BottomPosition.x)
                return -1;
            else if (a.BottomPosition.x > b.BottomPosition.x)
                return 1;

            if (a.entityId < b.entityId)
                return -1;
            else if (a.entityId > b.entityId)
                return 1;

            return 0;
        });

        int order = 0;

        // Only sorting-enabled entities take numbers, and numbers are consecutive: with entities
        // at bottom y 3, 1 and -2 where the middle one is disabled, the others get 0 and 1, so the
        // lower one gets the higher order.
        for (int i = 0; i < entityList.Count; ++i)
        {
            if (entityList[i].EnableSorting == true)
            {
                entityList[i].SortingOrder = order++;
            }
        }
    }
}
