/*
 * Message and snapshot shapes for a multiplayer room. RoomJson wraps a type tag and a data string.
 * The other classes capture game state for check turns, attack ends and replays: unit positions,
 * speeds and HP, the shared user HP, per-slot SP, hit and damage totals, and connected users.
 * Their Record methods are iterators that do their work only when enumerated, and they append to
 * lists the instance owns. Unit snapshots build on RoomJsonDataUnit: the mob form adds HP and the
 * Ex form adds the current pattern list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SkillEffect;

[System.Serializable]
public class RoomJson
{
    /// <summary>
    /// These fields have no JsonProperty attributes, so they serialize under their field names,
    /// type and data.
    /// </summary>
    public RoomJsonDataType type;
    public string data;

    public RoomJson()
    { }
    public RoomJson(RoomJsonDataType type)
    {
        this.type = type;
    }
    public RoomJson(RoomJsonDataType type, string data)
    {
        this.type = type;
        this.data = data;
    }

    /// <summary>
    /// Parses a whole RoomJson text and copies its two fields, so the new object is separate from
    /// the parsed one.
    /// </summary>
    public RoomJson(string jsonData)
    {
        RoomJson json = JsonHelper.DeserializeObject<RoomJson>(jsonData);
        this.type = json.type;
        this.data = json.data;
    }

    public string Serialize()
	{
		return JsonHelper.SerializeObject(this);
	}
}

[System.Serializable]
public class RoomJsonUserData
{
    public long userOid = 0;
}

[System.Serializable]
public class RoomJsonInitGameData
{
	public List<ApiGameData> gameDataList;
	public List<List<ApiLootData>> lootDataList;
}
 

[System.Serializable]
public class RoomJsonGameShootingMobUnit
{
	 public int entityId;
	 public long uid;
	 public Vector2Serialize direction;

	 public List<RoomJsonGameUseMobActiveSkill> skill;
}
[System.Serializable]
public class RoomJsonGameUseMobActiveSkill
{
    public int entityId;
    public int uid;
    public List<int> exDataList;
}


// 체크턴
[System.Serializable]
public class RoomJsonCheckTurnData
{
    /// <summary>
    /// Stays null until Record assigns the spawn data it is given, which may itself be null.
    /// </summary>
    public GameItemSpawnData gameItemSpawnData = null;
    public List<RoomJsonUserData> connectedUserList = new List<RoomJsonUserData>();
    public List<RoomJsonUserData> disconnectedUserList = new List<RoomJsonUserData>();

    public List<RoomJsonDataUserUnit> userUnitList = new List<RoomJsonDataUserUnit>();
    public List<RoomJsonDataMobUnitEx> mobList = new List<RoomJsonDataMobUnitEx>();
    public int hp = 0;
    /// <summary>
    /// The constructor sizes this to four. Record writes slot i for the i-th user unit, so slots
    /// past the unit count stay 0, and at most four units fit.
    /// </summary>
    public int[] sp;

	public RoomJsonCheckTurnData()
	{
		sp = new int[4];
	}

    /// <summary>
    /// As an iterator, nothing runs until it is enumerated; one MoveNext does all the recording and
    /// then ends. Entries are appended, so recording twice into one instance duplicates them.
    /// </summary>
    public IEnumerator Record(List<Unit> unitList, List<Unit> mobUnitList, List<NetworkUser> _connectedUserList, List<NetworkUser> _disconnectedUserList, GameItemSpawnData spawnData)
    {
        for (int i = 0; i < unitList.Count; i++)
        {
            var unit = unitList[i];
            userUnitList.Add(new RoomJsonDataUserUnit(unit));
            sp[i] = unit.User.SP;
        }

        // Unit.UserHP is a single static value, so one hp stands for all user units rather than
        // one per unit.
        hp = Unit.UserHP;

        for (int i = 0; i < mobUnitList.Count; ++i)
        {
            // Mob entries use the Ex form, which also carries each mob's current pattern list.
            mobList.Add(new RoomJsonDataMobUnitEx(mobUnitList[i]));
        }

        gameItemSpawnData = spawnData;

        // Only the user oids are kept, one RoomJsonUserData per NetworkUser, in the order of the
        // given lists.
        RecordUserList(_connectedUserList, _disconnectedUserList);
        yield break;
    }

    void RecordUserList( List<NetworkUser> _connectedUserList, List<NetworkUser> _disconnectedUserList )
    {
        for( int i = 0; i < _connectedUserList.Count; ++i )
        {
            RoomJsonUserData connectedUser = new RoomJsonUserData();
            connectedUser.userOid = _connectedUserList[ i ].UserOid;
            connectedUserList.Add( connectedUser );
        }

        for( int i = 0; i < _disconnectedUserList.Count; ++i )
        {
            RoomJsonUserData disconnectedUser = new RoomJsonUserData();
            disconnectedUser.userOid = _disconnectedUserList[ i ].UserOid;
            disconnectedUserList.Add( disconnectedUser );
        }
    }

}

// 공격 종료
[System.Serializable]
public class RoomJsonAttackEndData
{
	/// <summary>
	/// These short string keys are the names used in the JSON. Renaming one stops data written
	/// under the old key from mapping back.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("00")]
	public List<RoomJsonDataUserUnit> userUnitList = new List<RoomJsonDataUserUnit>();
	[Newtonsoft.Json.JsonProperty("01")]
	public List<RoomJsonDataMobUnit> mobUnitList = new List<RoomJsonDataMobUnit>();
	[Newtonsoft.Json.JsonProperty("10")]
	public int hp = 0;
	[Newtonsoft.Json.JsonProperty("11")]
	public int[] sp;
	[Newtonsoft.Json.JsonProperty("50")]
	public int hitCount;
	[Newtonsoft.Json.JsonProperty("51")]
	public int slingShotHitCount;
	[Newtonsoft.Json.JsonProperty("52")]
	public long totalDamage;

	public RoomJsonAttackEndData()
	{
		sp = new int[4];
	}

	/// <summary>
	/// Like the check-turn Record, this runs only when enumerated and appends to the lists. Mobs
	/// use the plain form, without pattern lists.
	/// </summary>
	public IEnumerator Record(List<Unit> unitList, List<Unit> mobList, Unit attackUnit)
	{
		for (int i = 0; i < unitList.Count; i++)
        {
            var unit = unitList[i];
            userUnitList.Add(new RoomJsonDataUserUnit(unit));
			sp[i] = unit.User.SP;
        }

        hp = Unit.UserHP;

        for (int i = 0; i < mobList.Count; ++i)
        {
            mobUnitList.Add(new RoomJsonDataMobUnit(mobList[i]));
        }

		// The totals are read from the attacking unit's feedbackData at the moment the iterator
		// runs.
		hitCount = attackUnit.feedbackData.AccumulatedHitCount;
		slingShotHitCount = attackUnit.feedbackData.AccumulatedSlingShotHitCount;
		totalDamage = attackUnit.feedbackData.AccumulatedDamage;

		yield break;
	}
}

[System.Serializable]
public class RoomJsonReplay
{
    [Newtonsoft.Json.JsonProperty("00")]
    public long userOid = 0;
    [Newtonsoft.Json.JsonProperty("10")]
    public Vector2Serialize shootDirection = new Vector2Serialize(0, 0); // 발사방향
    [Newtonsoft.Json.JsonProperty("11")]
    public List<RoomJsonReplayTickData> replayTickDataList = new List<RoomJsonReplayTickData>(); // 틱별로 기록하는 데이터 리스트

    /// <summary>
    /// -1 is the value both the constructor and Reset set, which keeps it apart from tick 0.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("30")]
    public int activeSkillTick = -1;
    [Newtonsoft.Json.JsonProperty("31")]
    public int ultimateSkillTick = -1;

	[Newtonsoft.Json.JsonProperty("40")]
	public int hp = 0;
	[Newtonsoft.Json.JsonProperty("41")]
	public int[] sp;
    [Newtonsoft.Json.JsonProperty("50")]
    public int hitCount;
    [Newtonsoft.Json.JsonProperty("51")]
    public int slingShotHitCount;
    [Newtonsoft.Json.JsonProperty("52")]
    public long totalDamage;
    [Newtonsoft.Json.JsonProperty("53")]
    public long luckDamage;

    public RoomJsonReplay()
    {
        userOid = 0;
        shootDirection = new Vector2Serialize(0, 0);
		replayTickDataList = new List<RoomJsonReplayTickData>();
        activeSkillTick = -1;
        ultimateSkillTick = -1;

		sp = new int[4];
    }

    /// <summary>
    /// Returns the instance to its constructed values for reuse. The tick list and sp are cleared
    /// in place, and shootDirection is zeroed field by field rather than replaced.
    /// </summary>
    public void Reset()
    {
        userOid = 0;
        shootDirection.x = 0;
        shootDirection.y = 0;
        replayTickDataList.Clear();
        activeSkillTick = -1;
        ultimateSkillTick = -1;
		hp = 0;
		hitCount = 0;
		slingShotHitCount = 0;
		totalDamage = 0;
		luckDamage = 0;

		for (int i = 0; i < sp.Length; i++)
			sp[i] = 0;
		
    }
    /// <summary>
    /// Fills only the end-of-shot summary: sp, the shared hp and the feedback totals including
    /// luckDamage. Per-tick positions are added separately through RoomJsonReplayTickData. It runs
    /// only when enumerated.
    /// </summary>
    public IEnumerator Record(List<Unit> list, Unit attackUnit)
    {
        for (int i = 0; i < list.Count; i++)
        {
            var unit = list[i];
            sp[i] = unit.User.SP;

        }
        hp = Unit.UserHP;

		hitCount = attackUnit.feedbackData.AccumulatedHitCount;
		slingShotHitCount = attackUnit.feedbackData.AccumulatedSlingShotHitCount;
		totalDamage = attackUnit.feedbackData.AccumulatedDamage;
		luckDamage = attackUnit.feedbackData.LuckPointDamage;

		yield break;
    }

}

[System.Serializable]
public class RoomJsonReplayTickData
{
    [Newtonsoft.Json.JsonProperty("00")]
    public int tick = 0;
    [Newtonsoft.Json.JsonProperty("01")]
    public int hp = 0;
    [Newtonsoft.Json.JsonProperty("10")]
    public List<RoomJsonDataUserUnit> userUnitList = new List<RoomJsonDataUserUnit>();
    [Newtonsoft.Json.JsonProperty("11")]
    public List<RoomJsonDataMobUnit> mobUnitList = new List<RoomJsonDataMobUnit>();

    /// <summary>
    /// Appends one entry per unit in list order and never clears the list first.
    /// </summary>
    public void RecordUserUnitList(List<Unit> list)
    {
        for (int i = 0; i != list.Count; i++)
        {
            this.userUnitList.Add(new RoomJsonDataUserUnit(list[i]));
        }
    }
    public void RecordMobUnitList(List<Unit> list)
    {
        for (int i = 0; i != list.Count; i++)
        {
            mobUnitList.Add(new RoomJsonDataMobUnit(list[i]));
        }
    }
}

[System.Serializable]
public class RoomJsonDataUnit
{
    [Newtonsoft.Json.JsonProperty("1")]
    public Vector2Serialize p = new Vector2Serialize();
    [Newtonsoft.Json.JsonProperty("2")]
    public Vector2Serialize d = new Vector2Serialize();
    [Newtonsoft.Json.JsonProperty("3")]
    public float speed = 0;
    [Newtonsoft.Json.JsonProperty("4")]
    public float dist = 0;

    public RoomJsonDataUnit()
    { }
    /// <summary>
    /// Captures the unit's center position into p, its direction into d, and its current move speed
    /// and move distance.
    /// </summary>
    public RoomJsonDataUnit(Unit unit)
    {
        p = new Vector2Serialize(unit.CenterPosition);
        d = new Vector2Serialize(unit.Direction);
        speed = unit.CurrentMoveSpeed;
        dist = unit.currentMoveDistance;
    }
}

/// <summary>
/// 유닛의 리플레이 프로파일의 데이터
/// </summary>
[System.Serializable]
public class RoomJsonDataUserUnit : RoomJsonDataUnit
{
    public RoomJsonDataUserUnit()
    { }
    public RoomJsonDataUserUnit(Unit unit) : base(unit)
    {
    }
}

/// <summary>
/// 몹의 리플레이 프로파일의 데이터
/// </summary>
[System.Serializable]
public class RoomJsonDataMobUnit : RoomJsonDataUnit
{
    /// <summary>
    /// Key "10" is separate from the base keys "1" to "4", so both sets fit in one JSON object.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("10")]
    public int hp = 0;

    public RoomJsonDataMobUnit()
    { }
    public RoomJsonDataMobUnit(Unit unit) : base(unit)
    {
        this.hp = unit.HP;
    }
}

[System.Serializable]
public class RoomJsonDataMobUnitEx : RoomJsonDataMobUnit
{
    public RoomJsonDataMobUnitEx() : base()
    {
    }

    public RoomJsonDataMobUnitEx(Unit unit) : base (unit)
    {
		// Assigns the list that CurrentPaturnList returns rather than copying its elements, unlike
		// UnitSaveData, which copies with AddRange.
		currentPatternList = unit.Mob.CurrentPaturnList;
    }

    [Newtonsoft.Json.JsonProperty("100")]
    public List<int> currentPatternList;
}

[System.Serializable]
public class RoomJsonUnitToucheArrowData
{
    public long userOid;
    public long unitOid = 0;
    public bool enable = false;
    public bool shoot = false;
    public Vector2Serialize direction = new Vector2Serialize();
}

[System.Serializable]
public class RoomJsonUnitUltimate
{
    public long userOid;
    public long unitOid = 0;
    public bool enable = false;
}

[System.Serializable]
public class RoomJsonDataReady
{
    public long userOid;
    public int code = 0;
}

[System.Serializable]
public class RoomJsonDataSkip
{
    public long userOid;
    public long unitUid;

	public RoomJsonDataSkip()
	{

	}
}

[System.Serializable]
public class RoomJsonDataGameEnd
{
    public int exitType = 0;
}


[System.Serializable]
public class RoomJsonEmojiMessage
{
    public long userOid;
    public int emojiId;
}

[System.Serializable]
public class RoomJsonBattleIndicator
{
    public int finalRound;
    public int currentRound;
    public int maxMobCount;
    public int deadMobCount;
    public float progress;

    public int bombCount; //총폭탄
    public bool bombExplosion; //폭발성공
	public int bossHP;
}

[System.Serializable]
public class RoomJsonBattleBombCount
{
    public int count;
}

[System.Serializable]
public class RoomJsonBattleGameClear
{
    public float clearTime;
}
