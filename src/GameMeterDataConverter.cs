/*
 * Serializes a GameMeterData as a single JSON number holding its MeterUser value and rebuilds a
 * new GameMeterData from that number; no other state of the object is written.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Beebyte.Obfuscator.Skip]
public class GameMeterDataConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        GameMeterData meter_data = (GameMeterData)value;
        writer.WriteValue(meter_data.MeterUser);
    }
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        GameMeterData meter_data = new GameMeterData();
        // Convert.ToSingle accepts the token whether Json.NET read it as a long, a double or a
        // numeric string; a null token yields 0.
        meter_data.MeterUser = System.Convert.ToSingle(reader.Value);
        return meter_data;
    }
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(GameMeterData);
    }
}
