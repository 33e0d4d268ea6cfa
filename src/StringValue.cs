using System;
using System.Reflection;

/// <summary>
/// A name attached to an enum member, e.g. [StringValue ("ActiveSkillAttack")], read back with
/// GetString. SkillFactory turns it into the skill component's class name.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class StringValue : Attribute
{
	private string value;

	public StringValue(string value)
	{
		this.value = value;
	}

	public string Value
	{
		get { return value; }
	}

	/// <summary>
	/// The StringValue of the member that value names, or null when the member has none.
	/// </summary>
	public static string GetString(Enum value)
	{
		FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
		StringValue[] attributes = fieldInfo.GetCustomAttributes(typeof(StringValue), false) as StringValue[];

		if (attributes.Length > 0)
		{
			return attributes[0].Value;
		}

		return null;
	}
}
