using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Builds a request body as a JSON object; ToString gives the JSON text. Adding a key that is
/// already there replaces its value.
/// </summary>
public class FGJsonObject
{
	private JObject jsonObject;

	public FGJsonObject()
	{
		jsonObject = new JObject();
	}

	public void Add(string key, string value)
	{
		jsonObject[key] = value;
	}

	public void Add(string key, int value)
	{
		jsonObject[key] = value;
	}

	public void Add(string key, long value)
	{
		jsonObject[key] = value;
	}

	public void Add(string key, bool value)
	{
		jsonObject[key] = value;
	}

	public void Add(string key, long[] values)
	{
		jsonObject[key] = (values != null) ? JArray.FromObject(values) : null;
	}

	public void Add(string key, FGJsonObject value)
	{
		jsonObject[key] = (value != null) ? value.jsonObject : null;
	}

	/// <summary>
	/// Adds the objects serialized as a JSON array (their JsonProperty names).
	/// </summary>
	public void AddAndSerialize(string key, object[] values)
	{
		jsonObject[key] = JToken.Parse(JsonConvert.SerializeObject(values));
	}

	/// <summary>
	/// Serializes the object and adds each of its properties at the top level, e.g. the device
	/// fields of ApiAccountDevice beside CMD.
	/// </summary>
	public void AppendAndSerialize(object value)
	{
		JObject append = JObject.Parse(JsonConvert.SerializeObject(value));
		foreach (JProperty property in append.Properties())
		{
			jsonObject[property.Name] = property.Value;
		}
	}

	public void ChangeValue(string key, string value)
	{
		jsonObject[key] = value;
	}

	public override string ToString()
	{
		return jsonObject.ToString(Formatting.None);
	}
}
