using System;
using UnityEngine;

/// <summary>
/// A Vector3 that Json.NET can write as plain x, y and z, for the battle save file.
/// </summary>
[Serializable]
public class Vector3Serialize
{
	public float x;
	public float y;
	public float z;

	public Vector3Serialize()
	{
	}

	public Vector3Serialize(Vector3 vector)
	{
		x = vector.x;
		y = vector.y;
		z = vector.z;
	}

	public static implicit operator Vector3Serialize(Vector3 value)
	{
		return new Vector3Serialize(value);
	}

	public static explicit operator Vector3(Vector3Serialize value)
	{
		return new Vector3(value.x, value.y, value.z);
	}
}
