/*
 * Converts the user_tbl JSON object to and from ApiUserInfo. ReadJson loads the whole object into
 * a JObject, then copies each present, non-null key into its member, converting the value with the
 * given serializer. WriteJson reverses this, casting every member to its plain type and writing
 * the same 29 keys, including the two whose key differs from the member name. TryGetToken is the
 * shared test that decides which keys reading skips.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads user_tbl into ApiUserInfo. Json.NET cannot fill the Obscured fields or the time
/// properties backed by obscured ticks by itself, so each key is read as its plain type and
/// assigned through the implicit conversions. A key that is missing or null leaves the field at
/// its default. Writing gives the same keys with plain values.
/// </summary>
[Beebyte.Obfuscator.Skip]
public class ApiUserInfoConverter : JsonConverter
{
    /// <summary>
    /// Only the exact type matches, so a subclass of ApiUserInfo is not handled by this converter.
    /// </summary>
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ApiUserInfo);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // A JSON null in place of the object gives null, not an ApiUserInfo with default fields.
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        // Loading the JObject consumes the whole object from the reader, and keys not listed below
        // are ignored.
        JObject json = JObject.Load(reader);
        ApiUserInfo info = new ApiUserInfo();
        JToken token;

        // ToObject uses the passed serializer, so its converters and date settings apply; a value
        // of the wrong kind, such as text where a number is expected, throws rather than being
        // skipped.
        if (TryGetToken(json, "user_oid", out token))                     info.user_oid = token.ToObject<long>(serializer);
        if (TryGetToken(json, "publisher_id", out token))                 info.publisher_id = (string)token;
        if (TryGetToken(json, "nickname", out token))                     info.nickname = (string)token;
        // The key today_comment fills the member todaycomment, and WriteJson writes it back under
        // the same key.
        if (TryGetToken(json, "today_comment", out token))                info.todaycomment = (string)token;
        if (TryGetToken(json, "unit_inventory_max", out token))           info.unit_inventory_max = token.ToObject<int>(serializer);
        if (TryGetToken(json, "friend_count_max", out token))             info.friend_count_max = token.ToObject<int>(serializer);
        if (TryGetToken(json, "last_energy", out token))                  info.last_energy = token.ToObject<int>(serializer);
        if (TryGetToken(json, "last_energy_check_time", out token))       info.last_energy_check_time = token.ToObject<DateTime>(serializer);
        if (TryGetToken(json, "game_money", out token))                   info.game_money = token.ToObject<long>(serializer);
        if (TryGetToken(json, "cash", out token))                         info.cash = token.ToObject<int>(serializer);
        if (TryGetToken(json, "vip_point", out token))                    info.vip_point = token.ToObject<int>(serializer);
        if (TryGetToken(json, "friendship_point", out token))             info.friendship_point = token.ToObject<int>(serializer);
        if (TryGetToken(json, "total_exp", out token))                    info.total_exp = token.ToObject<int>(serializer);
        if (TryGetToken(json, "user_level", out token))                   info.user_level = token.ToObject<int>(serializer);
        // The key created_time fills create_time, and it is written back under created_time.
        if (TryGetToken(json, "created_time", out token))                 info.create_time = token.ToObject<DateTime>(serializer);
        if (TryGetToken(json, "last_login_time", out token))              info.last_login_time = token.ToObject<DateTime>(serializer);
        if (TryGetToken(json, "tutorial_level", out token))               info.tutorial_level = token.ToObject<int>(serializer);
        if (TryGetToken(json, "battle_pass", out token))                  info.battle_pass = token.ToObject<int>(serializer);
        if (TryGetToken(json, "last_battlepass_check_time", out token))   info.last_battlepass_check_time = token.ToObject<DateTime>(serializer);
        if (TryGetToken(json, "server_time", out token))                  info.server_time = token.ToObject<DateTime>(serializer);
        if (TryGetToken(json, "battle_money", out token))                 info.battle_money = token.ToObject<int>(serializer);
        if (TryGetToken(json, "ovsobattlescore", out token))              info.ovsobattlescore = token.ToObject<int>(serializer);
        // The grade goes through enum conversion, so it may arrive as a number or as a member
        // name; WriteJson always writes it back as a number.
        if (TryGetToken(json, "ovsobattlescoregrade", out token))         info.ovsobattlescoregrade = token.ToObject<BattleTierGrade>(serializer);
        if (TryGetToken(json, "remain_goods", out token))                 info.remain_goods = token.ToObject<int>(serializer);
        if (TryGetToken(json, "remain_free_goods", out token))            info.remain_free_goods = token.ToObject<int>(serializer);
        if (TryGetToken(json, "tower_point", out token))                  info.tower_point = token.ToObject<int>(serializer);
        if (TryGetToken(json, "free_gacha", out token))                   info.free_gacha = token.ToObject<int>(serializer);
        if (TryGetToken(json, "last_freegacha_checktime", out token))     info.last_freegacha_checktime = token.ToObject<DateTime>(serializer);
        if (TryGetToken(json, "rankPkg_rank", out token))                 info.rankPkg_rank = token.ToObject<int>(serializer);

        // Any key that was absent or null leaves the member as the new ApiUserInfo set it.
        return info;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        ApiUserInfo info = (ApiUserInfo)value;
        JObject json = new JObject();

        // The casts take each member out as its plain type before it becomes a JValue.
        json["user_oid"] = (long)info.user_oid;
        // A null string becomes JSON null, which ReadJson skips, so a round trip leaves that
        // member at its default.
        json["publisher_id"] = (string)info.publisher_id;
        json["nickname"] = (string)info.nickname;
        json["today_comment"] = (string)info.todaycomment;
        json["unit_inventory_max"] = (int)info.unit_inventory_max;
        json["friend_count_max"] = (int)info.friend_count_max;
        json["last_energy"] = (int)info.last_energy;
        // DateTime members are stored as date values, and their text form depends on the writer's
        // date settings.
        json["last_energy_check_time"] = info.last_energy_check_time;
        json["game_money"] = (long)info.game_money;
        json["cash"] = (int)info.cash;
        json["vip_point"] = (int)info.vip_point;
        json["friendship_point"] = (int)info.friendship_point;
        json["total_exp"] = (int)info.total_exp;
        json["user_level"] = (int)info.user_level;
        json["created_time"] = info.create_time;
        json["last_login_time"] = info.last_login_time;
        json["tutorial_level"] = (int)info.tutorial_level;
        json["battle_pass"] = (int)info.battle_pass;
        json["last_battlepass_check_time"] = info.last_battlepass_check_time;
        json["server_time"] = info.server_time;
        json["battle_money"] = (int)info.battle_money;
        json["ovsobattlescore"] = (int)info.ovsobattlescore;
        json["ovsobattlescoregrade"] = (int)info.ovsobattlescoregrade;
        json["remain_goods"] = (int)info.remain_goods;
        json["remain_free_goods"] = (int)info.remain_free_goods;
        json["tower_point"] = (int)info.tower_point;
        json["free_gacha"] = (int)info.free_gacha;
        json["last_freegacha_checktime"] = info.last_freegacha_checktime;
        json["rankPkg_rank"] = (int)info.rankPkg_rank;

        // All 29 keys are always written, whether or not they were present when the object was
        // read.
        json.WriteTo(writer);
    }

    /// <summary>
    /// False when the key is missing or holds null.
    /// </summary>
    private static bool TryGetToken(JObject json, string key, out JToken token)
    {
        // JObject.TryGetValue matches the key exactly, so a key sent with different letter case
        // counts as missing.
        return json.TryGetValue(key, out token) && token.Type != JTokenType.Null;
    }
}
