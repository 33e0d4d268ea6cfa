/*
 * Holds one player's profile and unit statistics as sent at game start, with each field mapped
 * from its JSON key. The userCharacter property wraps the whole object first in an ApiUserUnit and
 * then in a UserCharacter on first access, and caches the result so that later reads return the
 * same instance.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

/// <summary>
/// ゲーム開始時に渡されるプレイヤーのユーザー情報、ユニット情報を格納するクラス。
/// </summary>
[Serializable]
public class ApiLineFriendGamePlayer
{
    /// <summary>ユーザーキー</summary>
    [JsonProperty("userKey")]
    public string userKey;
    /// <summary>ユーザーの名前</summary>
    [JsonProperty("displayName")]
    public string displayName;
    /// <summary>ユーザーの画像</summary>
    [JsonProperty("pictureUrl")]
    public string pictureUrl;
    /// <summary>ユーザーID</summary>
    [JsonProperty("user_oid")]
    public long user_oid;
    /// <summary>ユーザーレベル</summary>
    [JsonProperty("user_level")]
    public int user_level;
    /// <summary>ユーザーのニックネーム </summary>
    [JsonProperty("nickname")]
    public string nickname;
    /// <summary>ユーザーの一言メッセージ </summary>
    [JsonProperty("today_comment")]
    public string today_comment;
    /// <summary>ユーザーのログインした日時 </summary>
    [JsonProperty("user_login_time")]
    public DateTime user_login_time;
    /// <summary>ユーザーのユニットのテーブルインデックス</summary>
    [JsonProperty("unit_table_index")]
    public int unit_table_index;
    /// <summary>ユーザーのユニットの総経験値</summary>
    [JsonProperty("unit_total_exp")]
    public int unit_total_exp;
    /// <summary>ユーザーのユニットレベル </summary>
    [JsonProperty("unit_level")]
    public int unit_level;
    /// <summary>ユーザーのユニットの運 </summary>
    [JsonProperty("unit_luck_point")]
    public int unit_luck_point;
    /// <summary>ユーザーのユニットのアタックステータス</summary>
    [JsonProperty("boost_attack")]
    public int boost_attack;
    /// <summary>ユーザーのユニットの飛距離ステータス </summary>
    [JsonProperty("boost_distance")]
    public int boost_distance;
    /// <summary>ユーザーのユニットのHPステータス </summary>
    [JsonProperty("boost_hp")]
    public int boost_hp;
    /// <summary>ユーザーのユニットの必殺技オブジェクトID</summary>
    [JsonProperty("ultimateskill")]
    public int ultimateskill;
    /// <summary>ユーザーのユニットの現在の必殺技経験値</summary>
    [JsonProperty("ultimateskill_exp")]
    public int ultimateskill_exp;
    /// <summary>ユニットの飛距離pt貯金サイクル番号 </summary>
    [JsonProperty("rspoint_cycle")]
    public int rspoint_cycle;
    /// <summary>ユニットの飛距離pt貯金量</summary>
    [JsonProperty("rspoint")]
    public int rspoint;
    /// <summary>飛距離pt貯金の達成報酬 </summary>
    [JsonProperty("rspoint_reward_oid")]
    public int rspoint_reward_oid;
    /// <summary>飛距離pt貯金の達成報酬数量 </summary>
    [JsonProperty("rspoint_reward_value")]
    public int rspoint_reward_value;
    /// <summary>飛距離pt貯金達成したかどうか </summary>
    [JsonProperty("is_rspoint_achieve")]
    public bool is_rspoint_achieve;
    /// <summary>フレンドかどうか </summary>
    [JsonProperty("is_friend")]
    public bool is_friend;

    /// <summary>
    /// ユーザーのユニット情報。ゲーム内で本当にデータが必要なタイミングで初めてインスタンス化するよう遅延評価する。
    /// </summary>
    [System.NonSerialized]
    private UserCharacter userCharacterData = null;
    /// <summary>
    /// The backing field is private and marked NonSerialized, so a freshly deserialized player
    /// starts with it null; the first read therefore constructs the character from the fields
    /// already filled in.
    /// </summary>
    public UserCharacter userCharacter
    {
        get
        {
            // Null is the only signal for "not built yet". Once the object exists, no read
            // rebuilds it, so construction happens at most once per player object.
            if (this.userCharacterData == null)
            {
                // The whole player record is passed to ApiUserUnit, which UserCharacter then
                // wraps.
                userCharacterData = new UserCharacter(new ApiUserUnit(this));
            }
            // Returns the cached instance, so every caller shares one UserCharacter for this
            // player.
            return userCharacterData;
        }
    }
}
