using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads one crystal_info entry into ApiCrystalItem, filling the Obscured fields through their
/// implicit conversions. The price is kept as text whether the server sends it as a string or as a
/// number. A key that is missing or null leaves the field at its default.
/// </summary>
[Beebyte.Obfuscator.Skip]
public class ApiCrystalItemConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ApiCrystalItem);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        JObject json = JObject.Load(reader);
        ApiCrystalItem item = new ApiCrystalItem();
        JToken token;

        if (TryGetToken(json, "event_type", out token))      item.event_type = token.ToObject<ApiCrystalItem.CrystalType>(serializer);
        if (TryGetToken(json, "no", out token))              item.no = token.ToObject<int>(serializer);
        if (TryGetToken(json, "item_code", out token))       item.item_code = (string)token;
        if (TryGetToken(json, "volume", out token))          item.volume = token.ToObject<int>(serializer);
        if (TryGetToken(json, "bonus", out token))           item.bonus = token.ToObject<int>(serializer);
        if (TryGetToken(json, "special_bonus", out token))   item.special_bonus = token.ToObject<int>(serializer);
        if (TryGetToken(json, "price", out token))           item.price = (string)token;

        return item;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        ApiCrystalItem item = (ApiCrystalItem)value;
        JObject json = new JObject();

        json["event_type"] = (int)item.event_type;
        json["no"] = (int)item.no;
        json["item_code"] = (string)item.item_code;
        json["volume"] = (int)item.volume;
        json["bonus"] = (int)item.bonus;
        json["special_bonus"] = (int)item.special_bonus;
        json["price"] = (string)item.price;

        json.WriteTo(writer);
    }

    private static bool TryGetToken(JObject json, string key, out JToken token)
    {
        return json.TryGetValue(key, out token) && token.Type != JTokenType.Null;
    }
}
