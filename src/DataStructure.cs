/*
 * Plain data rows for game tables, filled from JSON by Newtonsoft through the JsonProperty keys,
 * with public fields or read-only properties over private fields. A few types work out their
 * values instead of only holding them. ExportCutInData turns [X,Y] arrays into Unity vectors and
 * Z-axis rotations. ExportSoundData sets its bundle name once deserialization finishes.
 * ExportNovelTeam and ExportNovelPerson compute unlock and new-novel state on demand by asking
 * DataManager for per-user records, with the team summing over its persons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.CompilerServices;

[Serializable]
public class ExportTextData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("name")]
    public string name;
}

[Serializable]
public class ExportChapterBossInfoData
{
    /// <summary>
    /// The JSON key "id" fills chapter_ID, so the field name and the key differ here.
    /// </summary>
    [JsonProperty("id")]
    public int chapter_ID = 0;
    [JsonProperty("boss_unit_id")]
    public int boss_unit_id = 0;
    [JsonProperty("gimmick")]
    public List<string> gimmickList;
}

[Serializable]
public class ExportGameTip
{
    [JsonProperty("no")]
    public int no;
    /// <summary>
    /// Newtonsoft fills this private field because it carries JsonProperty, so callers can read it
    /// only through Text; JsonIgnore on Text keeps the same value from being written out a second
    /// time on serialization.
    /// </summary>
    [JsonProperty("text")]
    private string text;
    [JsonIgnore]
    public string Text
    {
        get { return text; }
    }
}

[Serializable]
public class ExportSystemText
{
    [JsonProperty("name")]
    public string name;
    [JsonProperty("text")]
    private string text;
    [JsonIgnore]
    public string Text
    {
        get { return text; }
    }
}

[Serializable]
public class ExportGameText
{
    [JsonProperty("name")]
    public string name;
    [JsonProperty("text")]
    private string text;
    [JsonIgnore]
    public string Text
    {
        get { return text; }
    }
}

[Serializable]
public class ExportSkilText
{
    [JsonProperty("sk_id")] public int sk_id;
    /// <summary>
    /// The JSON key "name" fills the field called text, which Text exposes.
    /// </summary>
    [JsonProperty("name")] public string text;
    [JsonIgnore] public string Text { get { return text; } }
}

[Serializable]
public class ExportServerText
{        
    [JsonProperty("code")]
    public int code;
    [JsonProperty("text")]
    private string text;
    [JsonIgnore]
    public string Text
    {
        get { return text; }
    }                
}

[Serializable]
public class ExportCutInData
{
    [JsonProperty("no")]
    public int no;
    [JsonProperty("cutin_id")]
    public int cutin_id;
    [JsonProperty("res_image")]
    public string res_image;
    /// <summary>
    /// Each [X,Y] array here must hold at least two elements, since the properties below index [0]
    /// and [1] without a length check.
    /// </summary>
    [JsonProperty("ultimate_pos")]
    public float[] ultimate_position; // [X,Y]
    [JsonProperty("ultimate_rot")]
    public float ultimate_rotate;
    [JsonProperty("ultimate_scale")]
    public float[] ultimate_scale; // [X,Y]
    [JsonProperty("ability_pos")]
    public float[] ability_position; // [X,Y]
    [JsonProperty("ability_rot")]
    public float ability_rotate;
    [JsonProperty("ability_scale")]
    public float[] ability_scale; // [X,Y]

    /// <summary>
    /// Uses the two-argument Vector3 constructor, so z is always 0; for example, ultimate_pos [120,
    /// -40] gives (120, -40, 0), and the same holds for the scale vectors.
    /// </summary>
    public Vector3 UltimatePosition
    {
        get { return new Vector3((float)ultimate_position[0], (float)ultimate_position[1]); }
    }
    public Quaternion UltimateRoate
    {
        // The angle is applied only about the Z axis, in degrees; for example, ultimate_rot 90
        // gives a quarter turn in the 2D plane, with X and Y rotation fixed at 0.
        get { return Quaternion.Euler(new Vector3(0, 0, ultimate_rotate)); }
    }
    public Vector3 UltimateScale
    {
        get { return new Vector3((float)ultimate_scale[0], (float)ultimate_scale[1]); }
    }
    public Vector3 AbilityPosition
    {
        get { return new Vector3((float)ability_position[0], (float)ability_position[1]); }
    }
    public Quaternion AbilityRotate
    {
        get { return Quaternion.Euler(new Vector3(0, 0, ability_rotate)); }
    }
    public Vector3 AbilityScale
    {
        get { return new Vector3((float)ability_scale[0], (float)ability_scale[1]); }
    }
}

[Serializable]
public class ExportSoundData
{
    [Beebyte.Obfuscator.Skip]
    public enum BundleType
    {
        AssetDirSndBGM = 1,
        AssetDirSndEFT = 2,
        AssetDirSndSkill = 3,
        AssetDirSndUI = 4,
        AssetDirSndV00 = 20,
        AssetDirSndV01 = 21,
        AssetDirSndV02 = 22,
        AssetDirSndV03 = 23,
        AssetDirSndV04 = 24,
        AssetDirSndStart = 30,
    }

    [JsonProperty("key")]
    public string key;
    [JsonProperty("name")]
    public string fname;
    [JsonProperty("bt")]
    public BundleType btype;
    /// <summary>
    /// Not read from JSON; OnDeserializedMethod derives it from btype.
    /// </summary>
    [JsonIgnore]
    public string bundle;
    [JsonIgnore]
    public AudioClip audio_clip;
    /// <summary>
    /// Stays 1.0 when the row has no "vol" key, because Newtonsoft leaves the initializer value in
    /// place for a missing key.
    /// </summary>
    [JsonProperty("vol")]
    public float volume = 1.0f;

    /// <summary>
    /// Newtonsoft calls this after it fills the fields, so bundle is already set when the
    /// deserialized object is returned.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
    {
        SetBundleTypeName();
    }

    /// <summary>
    /// Enum ToString gives the member name, so bt 2 becomes "AssetDirSndEFT"; a number with no
    /// matching member, such as 5, becomes "5".
    /// </summary>
    public void SetBundleTypeName() { bundle = btype.ToString(); }
}

[Serializable]
public class ExportCutSceneTitle
{
    public enum SceneType
    {
        GameIntro = 1,
        GameExit = 2,
    }

    [JsonProperty("cutscene_id")]
    public int cutscene_id;
    [JsonProperty("stage_id")]
    public int stage_id;
    [JsonProperty("scene_type")]
    public SceneType scene_type;
    [JsonProperty("res_bg")]
    public string res_bg;
    [JsonProperty("sound_bgm")]
    public string sound_bgm;
}

[Serializable]
public class ExportCutSceneWord
{
    public enum EffectType
    {
        None,
        BGFadeInBlack,
        BGFadeOutBlack,
    }

    [JsonProperty("index")]
    public int index;
    [JsonProperty("cutscene_id")]
    public int cutscene_id;
    [JsonProperty("name")]
    private string name;
    [JsonProperty("res_image")]
    public string res_image;
    [JsonProperty("res_sound")]
    public string res_sound;
    [JsonProperty("ftype")]
    public EffectType ftype;
    [JsonProperty("words")]
    private string words;
    [JsonIgnore]
    public string Name
    {
        get { return name; }
    }
    [JsonIgnore]
    public string Text
    {
        get { return words; }
    }
}

[Serializable]
public class ExportEmojiData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("res_image")]
    public string res_image;
}

[Serializable]
public class ExportTutorialWord
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("mode")]
    public int mode;
    [JsonProperty("step")]
    public int step;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("word")]
    private string word;

    [JsonIgnore]
    public string Text
    {
        get { return word; }
    }
}

public class ExportPrologueData
{
    [JsonProperty("no")]
    public int no;
    [JsonProperty("name")]
    public string name;
}


[Serializable]
public class ExportNovelTeam
{
    [JsonProperty("team_id")]
    public int team_id;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("emblem_uid")]
    public int emblem_uid;
    [JsonProperty("res_thumb")]
    public string res_thumb;
    /// <summary>
    /// Not read from JSON, so it stays null until other code assigns it; the three properties below
    /// treat null as an empty team.
    /// </summary>
    [JsonIgnore]
    [SerializeField]
    public List<ExportNovelPerson> exNovelPersonList;

    /// <summary>
    /// Stops at the first person whose IsNewNovel is true; each check may query DataManager, so the
    /// cost grows with the list length.
    /// </summary>
    public bool HasNewNovel
    {
        get
        {
            if (exNovelPersonList != null)
            {
                for (int i = 0; i < exNovelPersonList.Count; i++)
                {
                    if (exNovelPersonList[i].IsNewNovel)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public int PersonCount
    {
        get
        {
            if (exNovelPersonList != null)
            {
                return exNovelPersonList.Count;
            }

            return 0;
        }
    }

    /// <summary>
    /// Counts persons whose IsUnlock is true; for example, with three persons of whom two have a
    /// user record, the result is 2.
    /// </summary>
    public int UnLockCount
    {
        get
        {
            if (exNovelPersonList != null)
            {
                return exNovelPersonList.Count(a => a.IsUnlock);
            }

            return 0;
        }
    }
}


[Serializable]
public class ExportNovelPerson
{
    [JsonProperty("pidx")]
    public int pidx;
    [JsonProperty("team_id")]
    public int team_id;
    [JsonProperty("person_id")]
    public int person_id;
    [JsonProperty("novel_type")]
    public NovelType novel_type;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("text_id")]
    public int text_id;
    [JsonIgnore]
    ExportTextData exportNovelPersonText;
    [JsonIgnore]
    public string Title
    {
        // Looks up the text record on first access and keeps it in exportNovelPersonText; text_id
        // must resolve to a record, since name is read from the lookup result without a null
        // check.
        get
        {
            if (exportNovelPersonText == null)
            {
                exportNovelPersonText = DataManager.Instance.GetNovelPersonTextById(text_id);
            }
            return exportNovelPersonText.name;
        }
    }
    [JsonProperty("res_thumb")]
    public string res_thumb;
    [JsonProperty("res_cover")]
    public string res_cover;
    [JsonProperty("res_text")]
    public string res_text;
    [JsonIgnore]
    [SerializeField]
    public List<ExportNovelPage> exNovelPageList;
    [JsonIgnore]
    [SerializeField]
    bool isUnlock;
    /// <summary>
    /// Once a user record exists for pidx, the true result is cached and never rechecked; while the
    /// flag is false, every read queries DataManager again.
    /// </summary>
    public bool IsUnlock
    {
        get
        {
            if (isUnlock)
                return true;

            var userParam = DataManager.Instance.GetNovelUserParam(pidx);
            if (userParam != null)
            {
                isUnlock = true;
            }

            return isUnlock;
        }
    }
    [JsonIgnore]
    [SerializeField]
    bool isNewNovel;
    public bool IsNewNovel
    {
        // A cached true returns at once, but a false value is refreshed from the user record's
        // is_new on each read. Setting it to false therefore lasts only while that record is
        // absent or reports is_new as false.
        get
        {
            if (isNewNovel)
                return true;

            var userParam = DataManager.Instance.GetNovelUserParam(pidx);
            if (userParam != null)
            {
                isNewNovel = userParam.is_new;
            }

            return isNewNovel;
        }
        set
        {
            isNewNovel = value;
        }
    }
}

[Serializable]
public class ExportNovelPage
{
    [JsonProperty("pidx")]
    public int pidx;
    [JsonProperty("page")]
    public int page;
    [JsonProperty("res_image")]
    public string res_image;
}

[Serializable]
public class ExportEventAssetUI
{
    /// <summary>
    /// StringEnumConverter makes the "gnb" value map to a GNBLayerMode member by name rather than
    /// only by number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("gnb")]
    public GNBLayerMode gnb;
    [JsonProperty("prefab")]
    public string prefab;
    /// <summary>
    /// Newtonsoft parses "btime" and "etime" into DateTime values; the pair gives the window this
    /// UI asset belongs to.
    /// </summary>
    [JsonProperty("btime")]
    public DateTime begin_time;
    [JsonProperty("etime")]
    public DateTime end_time;
}

[Serializable]
public class ExportEventAssetBG
{
    [JsonProperty("bg")]
    public LayerBGType bg_type;
    [JsonProperty("image")]
    public string image;
    [JsonProperty("btime")]
    public DateTime begin_time;
    [JsonProperty("etime")]
    public DateTime end_time;
    
}

[Serializable]
public class ExportStartPackageData
{
    [JsonProperty("pk_id")]
    public int pk_id;
    [JsonProperty("image")]
    public string image;
    [JsonProperty("image_main")]
    public string image_main;
    [JsonProperty("image_sub")]
    public string image_sub;
    [JsonProperty("desc")]
    public string desc;

    [JsonIgnore] public string Image{get { return image; }}
    [JsonIgnore] public string ImageMain{get { return image_main; }}
    [JsonIgnore] public string ImageSub{get { return image_sub; }}
    [JsonIgnore] public string Desc { get { return desc; } }
}

#region Battle Netguring
[Serializable]
public class ExGameItemData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("type")]
    public GameItemType itemType;
    [JsonProperty("val")]
    public int value;
}

[Serializable]
public class ExGameItemInfoData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("item_id")]
    public int itemId;
    [JsonProperty("prob")]
    public int prob;
}

[Serializable]
public class ExGameBattleEffectData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("type")]
    public GameBattleItemType type;
    [JsonProperty("text_id")]
    public int textId;
    [JsonProperty("val")]
    public int value;
    /// <summary>
    /// name and description are not read from this row's JSON; ExGameBattleEffectTextData holds
    /// fields of the same names, keyed by id.
    /// </summary>
    [JsonIgnore]
    public string name;
    [JsonIgnore]
    public string description;
}

[Serializable]
public class ExGameBattleEffectTextData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("name")]
    public string name;
    [JsonProperty("desc")]
    public string description;
}

[Serializable]
public class ExGameBattleEffectInfoData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("effect_id")]
    public int effectId;
    /// <summary>
    /// Unlike the single prob in ExGameItemInfoData and ExGameItemBombInfoData, this row carries an
    /// array of values.
    /// </summary>
    [JsonProperty("prob")]
    public int[] prob;
}

[Serializable]
public class ExGameItemBombInfoData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("prob")]
    public int prob;
}

#endregion
