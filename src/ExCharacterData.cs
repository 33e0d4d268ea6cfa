/*
 * Json.NET model for one character's master-data row, mapping snake_case JSON keys to fields and
 * enum types. Related records (text, stats, resources, sound and boost stats) are not in the JSON.
 * Instead, properties fetch each one from DataManager.Instance on first access, by text_id,
 * char_id or res_sound, and cache it in a private field. After deserialization a callback fills
 * grade_ex from grade when grade_ex is left at NoneGrade.
 */
using UnityEngine;
using System.Runtime.Serialization;
using Newtonsoft.Json;

[System.Serializable]
public class ExCharacterData
{
    [JsonProperty("idx")]
    public int index;
    [JsonProperty("char_id")]
    public int char_id;
    [JsonProperty("person_id")]
    public int personId;
    [JsonProperty("team_id")]
    public int teamId;
    [JsonProperty("collection_visible")]
    public int collection_visible;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("code")]
    public int code;
    [JsonProperty("text_id")]
    public int text_id;
    [JsonProperty("char_type")]
    public CharacterType	char_type;
    [JsonProperty("limit_type")]
    public CharacterLimitType	limitType;
    [JsonProperty("grade")]
    public CharacterGrade grade;
    [JsonProperty("grade_ex")]
    public CharacterGradeEX grade_ex;
    [JsonProperty("job")]
    public CharacterJob job;
    [JsonProperty("element")]
    public CharacterElement element;
    [JsonProperty("sex")]
    public CharacterSex sex;
    [JsonProperty("size")]
    public GameMeterData size;
    [JsonProperty("hit_n")]
    public int multiHitNum;
    [JsonProperty("hit_t")]
    public float multiHitTime;
    [JsonProperty("skill_active")]
    public int skillActive;
    [JsonProperty("skill_ability1")]
    public int skillAbility1;
    [JsonProperty("skill_ability2")]
    public int skillAbility2;
    [JsonProperty("skill_ability3")]
    public int skillAbility3;
    [JsonProperty("skill_ultimate")]
    public int skillUltimate;
    [JsonProperty("team_cost")]
    public int teamCost;
    [JsonProperty("mat_exp")]
    public int matarialExp;
    [JsonProperty("ultimate_exp")]
    public int ultimateExp;
    [JsonProperty("sell_price")]
    public int sellPrice;
    [JsonProperty("overlevel_id")]
    public int overLevelId;
    [JsonProperty("evolution_id")]
    public int evolution_id;
	[JsonProperty("mutation_id")]
	public int mutation_id;
    [JsonProperty("max_boost_attack")]
    public int max_boost_attack;
    [JsonProperty("max_boost_hp")]
    public int max_boost_hp;
    [JsonProperty("max_boost_distance")]
    public int max_boost_distance;
    [JsonProperty("max_luck_point")]
    public int max_luck_point;
    [JsonProperty("res_sound")]
    public int res_sound;
    [JsonProperty("cube_attachable")]
    public bool cube_attachable;
    [JsonProperty("dual_active")]
    public int dual_active;
    [JsonProperty("satk_group_id")]
    public int satk_group_id;
    [JsonProperty("timing_tick")]
    public int timing_tick;
    [JsonProperty("timing_good1")]
    public int timing_good1;
    [JsonProperty("timing_good2")]
    public int timing_good2;
    [JsonProperty("timing_good3")]
    public int timing_good3;
    [JsonProperty("timing_perfect1")]
    public int timing_perfect1;
    [JsonProperty("timing_perfect2")]
    public int timing_perfect2;
    [JsonProperty("timing_perfect3")]
    public int timing_perfect3;

    /// <summary>
    /// Caches for the lazy properties below. JsonIgnore keeps them out of serialization, so only
    /// the lookup ids travel in JSON.
    /// </summary>
    [JsonIgnore]
    ExCharacterText _characterText;
    [JsonIgnore]
    ExCharacterStatData _characterStat;
    [JsonIgnore]
    ExCharacterResourceData _resourceData;
    [JsonIgnore]
    ExCharacterSoundData _soundData;
    [JsonIgnore]
    ExBoostStatData _boostStatData;

    public ExCharacterData()
    {
    }

    /// <summary>
    /// Name, Info and CVName all read through characterText, so they need a non-null text record
    /// for text_id or they throw NullReferenceException.
    /// </summary>
    [JsonIgnore]
    public string Name
    {
        get
        {
            return characterText.name;
        }
    }

    [JsonIgnore]
    public string Info
    {
        get
        {
            return characterText.info;
        }
    }

    [JsonIgnore]
    public string CVName
    {
        get
        {
            return characterText.cv_name;
        }
    }

    /// <summary>
    /// The cache is filled only when the lookup returns non-null, so a missing record is looked up
    /// again on each access instead of being remembered.
    /// </summary>
    [JsonIgnore]
    public ExCharacterText characterText
    {
        get
        {
            if (_characterText == null)
            {
                _characterText = DataManager.Instance.GetExCharacterTextByID(text_id);
            }
            
            return _characterText;
        }
    }

    /// <summary>
    /// Keyed by char_id, not by index or code; resourceData and boostStatData follow the same lazy
    /// pattern.
    /// </summary>
    [JsonIgnore]
    public ExCharacterStatData characterStat
    {
        get
        {
            if (_characterStat == null)
            {
                _characterStat = DataManager.Instance.GetStatDataByCharacterId(char_id);
            }

            return _characterStat;
        }
    }

    [JsonIgnore]
    public ExCharacterResourceData resourceData
    {
        get
        {
            if (_resourceData == null)
            {
                _resourceData = DataManager.Instance.GetResourceDataByCharacterId(char_id);
            }

            return _resourceData;
        }
    }

    /// <summary>
    /// Unlike the other lookups this one is guarded: when res_sound is 0 or negative, no lookup
    /// happens and null is returned every time.
    /// </summary>
    [JsonIgnore]
    public ExCharacterSoundData soundData
    {
        get
        {
            if (_soundData == null && res_sound > 0)
            {
                _soundData = DataManager.Instance.GetSoundDataById(res_sound);
            }

            return _soundData;
        }
    }

    [JsonIgnore]
    public ExBoostStatData boostStatData
    {
        get
        {
            if (_boostStatData == null)
            {
                _boostStatData = DataManager.Instance.GetBoostStatDataByCharacterId(char_id);
            }

            return _boostStatData;
        }
    }

    /// <summary>
    /// Json.NET calls this after populating the fields, so grade is already set when it runs.
    /// </summary>
    [OnDeserialized]
    public void OnDeserializedMethod(StreamingContext context)
    {
        //grade_ex가 존재하지 않으면 grade로 대체.
        if (grade_ex == CharacterGradeEX.NoneGrade)
        {
            // The cast maps by underlying number, so a grade whose integer value is 3 becomes the
            // CharacterGradeEX member with value 3.
            grade_ex = (CharacterGradeEX)grade;
        }
    }
}
