/*
 * Defines JSON-mapped records for server data: a user's unit, a post box message with an
 * attachment, a cube whose skill is looked up on demand, and a grade-and-element value. Newtonsoft
 * JsonProperty attributes bind snake_case keys to public fields, sometimes under a different field
 * name (unit_table_index into unit_id, ultimateskill into ultimateskill_uid). ApiUserUnit can also
 * be built from friend, search or save records, and each of those constructors stamps take_time
 * with the current TimeManager time instead of copying one. The Clone methods copy field by field.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

[Serializable]
public class ApiUserUnit
{
    [JsonProperty("unit_oid")]
    public long unit_oid;

    [JsonProperty("user_oid")]
    public long user_oid;

    /// <summary>
    /// The JSON key unit_table_index is stored in unit_id, which the conversion constructors fill
    /// from the source record's table index or id.
    /// </summary>
    [JsonProperty("unit_table_index")]
    public int unit_id;

    [JsonProperty("unit_total_exp")]
    public int unit_total_exp;

    /// <summary>
    /// Starts at 1, so a unit made by the parameterless constructor, or deserialized from JSON
    /// lacking this key, reads as level 1 rather than 0.
    /// </summary>
    [JsonProperty("unit_level")]
    public int unit_level = 1;

    [JsonProperty("unit_level_upgrade")]
    public int level_upgrade = 0;

    [JsonProperty("unit_luck_point")]
    public int unit_luck_point;

    [JsonProperty("boost_attack")]
    public int boost_attack;

    [JsonProperty("boost_distance")]
    public int boost_distance;

    [JsonProperty("boost_hp")]
    public int boost_hp;
    
    [JsonProperty("ultimateskill")]
    public int ultimateskill_uid;

    [JsonProperty("ultimateskill_exp")]
    public int ultimateskill_exp;

    [JsonProperty("activeskill")]
    public int activeskill_uid;

    [JsonProperty("doubleskill")]
    public int doubleskill_uid;

    [JsonProperty("unit_equip_cubeid")]
    public int unit_equip_cubeid = 0;

    [JsonProperty("ishold")]
    public bool ishold;

    [JsonProperty("take_time")]
    public DateTime take_time;

    public  ApiUserUnit(){}

    /// <summary>
    /// Both unit_oid and unit_id receive unit_table_index here. level_upgrade, unit_equip_cubeid
    /// and the skill uids keep their defaults because this source has no values for them.
    /// </summary>
    public ApiUserUnit(
            ApiLineFriendGamePlayer lineInfo)
    {
        if(lineInfo==null)
        {
            throw new NullReferenceException("Reference Null Friend Data");
        }

        this.unit_oid = lineInfo.unit_table_index;
        this.user_oid = lineInfo.user_oid;
        this.unit_id = lineInfo.unit_table_index;
        this.unit_total_exp = lineInfo.unit_total_exp;
        this.unit_level = lineInfo.unit_level;
        this.unit_luck_point = lineInfo.unit_luck_point;
        this.ultimateskill_exp = lineInfo.ultimateskill_exp;
        this.boost_attack = lineInfo.boost_attack;
        this.boost_distance= lineInfo.boost_distance;
        this.boost_hp = lineInfo.boost_hp;
        this.take_time = Singleton<TimeManager>.Instance.Now;
    }

    /// <summary>
    /// unit_oid comes from lastused_leaderoid, the friend's last used leader. Unlike the
    /// line-player constructor, this one also copies level_upgrade and unit_equip_cubeid.
    /// </summary>
    public ApiUserUnit(ApiUserFriend friendInfo)
    {
        if(friendInfo==null)
        {
            throw new NullReferenceException("Reference Null Friend Data");
        }

        this.unit_oid = friendInfo.lastused_leaderoid;
        this.user_oid = friendInfo.user_oid;
        this.unit_id = friendInfo.unit_table_index;
        this.unit_total_exp = friendInfo.unit_total_exp;
        this.unit_level = friendInfo.unit_level;
        this.level_upgrade= friendInfo.unit_level_upgrade;
        this.unit_luck_point = friendInfo.unit_luck_point;
        this.ultimateskill_exp = friendInfo.ultimateskill_exp;
        this.boost_attack = friendInfo.boost_attack;
        this.boost_distance = friendInfo.boost_distance;
        this.boost_hp = friendInfo.boost_hp;

        this.take_time = Singleton<TimeManager>.Instance.Now;
        this.unit_equip_cubeid = friendInfo.unit_equip_cubeid;
    }

    /// <summary>
    /// ultimateskill_exp is not copied from search info, so it stays 0 along with the skill uids.
    /// </summary>
    public ApiUserUnit(
            ApiUserSearchInfo friendInfo)
    {
        if(friendInfo==null)
        {
            throw new NullReferenceException("Reference Null Friend Data");
        }

        this.unit_oid = friendInfo.unit_oid;
        this.user_oid = friendInfo.user_oid;
        this.unit_id = friendInfo.unit_table_index;
        this.unit_total_exp = friendInfo.unit_total_exp;
        this.unit_level = friendInfo.unit_level;
        this.level_upgrade= friendInfo.unit_level_upgrade;
        this.unit_luck_point = friendInfo.unit_luck_point;
        this.boost_attack = friendInfo.boost_attack;
        this.boost_distance = friendInfo.boost_distance;
        this.boost_hp = friendInfo.boost_hp;

        this.take_time = Singleton<TimeManager>.Instance.Now;
        this.unit_equip_cubeid = friendInfo.unit_equip_cubeid;
    }

    /// <summary>
    /// There is no null check, so a null argument fails with a NullReferenceException at the first
    /// field read. The save data's cubeSkillUid is stored as unit_equip_cubeid, while
    /// activeskill_uid, doubleskill_uid and ishold keep their defaults.
    /// </summary>
    public ApiUserUnit (UnitSaveData unitSaveData)
    {
        this.unit_oid = unitSaveData.unitOid;
        this.user_oid = unitSaveData.userOid; 
        this.unit_id = unitSaveData.id;
        this.unit_total_exp = unitSaveData.totalExp;
        this.unit_level = unitSaveData.level;
        this.level_upgrade = unitSaveData.levelUpgrade;
        this.unit_luck_point = unitSaveData.luckPoint;
        this.boost_attack = unitSaveData.boostAttack;
        this.boost_distance = unitSaveData.boostDistance;
        this.boost_hp = unitSaveData.boostHP;
        this.ultimateskill_uid = unitSaveData.ultimateSkillUid;
        this.ultimateskill_exp = unitSaveData.ultimateSkillExp;
        this.unit_equip_cubeid = unitSaveData.cubeSkillUid;

        take_time = Singleton<TimeManager>.Instance.Now;
    }

    /// <summary>
    /// Copies every field, including take_time. A clone therefore keeps the original acquisition
    /// time, whereas the conversion constructors stamp the current time.
    /// </summary>
    public ApiUserUnit Clone()
    {
        return new ApiUserUnit()
        {
            unit_oid = this.unit_oid,
            user_oid = this.user_oid,
            unit_id = this.unit_id,
            unit_total_exp = this.unit_total_exp,
            unit_level = this.unit_level,
            level_upgrade = this.level_upgrade,
            unit_luck_point = this.unit_luck_point,
            boost_attack = this.boost_attack,
            boost_distance = this.boost_distance,
            boost_hp= this.boost_hp,
            ultimateskill_uid = this.ultimateskill_uid,
            ultimateskill_exp = this.ultimateskill_exp,
            activeskill_uid = this.activeskill_uid,
            doubleskill_uid = this.doubleskill_uid ,
            ishold = this.ishold,
            take_time = this.take_time,
            unit_equip_cubeid = this.unit_equip_cubeid
        };
    }

    [System.Runtime.Serialization.OnDeserialized]
    internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
    {
    }
}

[Serializable]
public class ApiPostBoxData
{
    /// <summary>
    /// Members 0 to 4 line up with the attach_oid codes that AttachItemType casts directly. UnitTag
    /// (999) is returned only through the attach_type check, never by that cast.
    /// </summary>
    public enum AttachItem 
    {
        None        = 0,
        Crystal     = 1,
        Gold        = 2,
        FriendPoint = 3,
        AP          = 4,
        Unit        = 5,
        UnitTag     = 999
    }

    public enum PostAttachType
    {
        None        = 0,
        Goods       = 1,
        Unit        = 2,
        UnitTag     = 3
    }

    [JsonProperty("postbox_oid")]
    public long postbox_oid;

    [JsonProperty("subject")]
    public string subject;

    [JsonProperty("body")]
    public string body;

    [JsonProperty("receive_date")]
    public DateTime receive_date;

    [JsonProperty("is_read")]
    public bool is_read;

    [JsonProperty("attach_type")]
    public PostAttachType attach_type;

    [JsonProperty("attach_oid")]
    public long attach_oid;

    [JsonProperty("attach_value")]
    public int attach_value;

    [JsonProperty("attach_unit_lv")]
    public int attach_unit_lv;

    [JsonProperty("attach_unit_luck")]
    public int attach_unit_luck;

    [JsonProperty("attach_unit_boost_attk")]
    public int attach_unit_boost_attk;

    [JsonProperty("attach_unit_boost_hp")]
    public int attach_unit_boost_hp;

    [JsonProperty("attach_unit_boost_dist")]
    public int attach_unit_boost_dist;

    [JsonProperty("is_hold")]
    public bool is_hold;

    public ApiPostBoxData(){}

    /// <summary>
    /// Works out the attachment kind in order. A UnitTag attach_type wins first. Otherwise any
    /// attach_oid below 5 is cast straight to the enum, for example 2 gives Gold. Anything 5 or
    /// above, such as a unit's oid, gives Unit. A negative attach_oid also passes the below-5 test
    /// and casts to a value with no named member.
    /// </summary>
    public AttachItem AttachItemType()
    {
        if(attach_type == PostAttachType.UnitTag)
        {
            return AttachItem.UnitTag;
        }
        else if(attach_oid < 5)
        {
            return (AttachItem)attach_oid;
        }

        return AttachItem.Unit;
    }
}

[Serializable]
public class ApiCubeData 
{
    [JsonProperty("cube_id")]
    public long cube_id;

    [JsonProperty("cube_table_index")]
    public int cube_table_index;

    [JsonProperty("cube_upgrade")]
    public int cube_upgrade;

    /// <summary>
    /// Excluded from JSON, so the skill is never sent or read with the cube and is only filled
    /// through CubeSkill.
    /// </summary>
    [JsonIgnore] private ExCubeSkill cubeskill;

    public ApiCubeData(){}

    /// <summary>
    /// On the first read, the getter asks DataManager for the skill by cube_table_index and caches
    /// it. A null result is not cached, so the next read queries again. Changing cube_table_index
    /// after caching does not refresh the skill. The setter replaces the cache, and setting null
    /// forces a fresh lookup.
    /// </summary>
    public ExCubeSkill CubeSkill 
    {
        get
        {
            if (cubeskill == null)
            {
                cubeskill = Singleton<DataManager>.Instance.GetExportCubeSkillByUid(cube_table_index);
            }

            return cubeskill;
        }

        set 
        {
            cubeskill = value;
        }
    }

    /// <summary>
    /// Copies the backing field rather than the property, so cloning never triggers a lookup. If
    /// nothing was cached yet, the clone does its own lookup on first read.
    /// </summary>
    public ApiCubeData Clone()
    {
        return new ApiCubeData()
        {
            cube_id = this.cube_id,
            cube_table_index = this.cube_table_index,
            cube_upgrade = this.cube_upgrade,
            cubeskill = this.cubeskill
        };
    }
}

/// <summary>
/// Holds an integer value for one grade and element pair, with both enums read from their JSON
/// keys.
/// </summary>
[Serializable]
public class ApiPieceData
{
    [JsonProperty("grade")]
    public CharacterGrade grade;

    [JsonProperty("element")]
    public CubeElement element;

    [JsonProperty("value")]
    public int value;

    public  ApiPieceData(){}
}
