using System;
using UnityEngine;

/// <summary>
/// A 2D point or direction that Json.NET can write as plain x and y, for room messages and saved
/// skill objects. Converting from a Vector3 drops z, and converting back gives z = 0.
/// </summary>
[Serializable]
public class Vector2Serialize
{
	public float x;
	public float y;

	public Vector2Serialize()
	{
	}

	public Vector2Serialize(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public Vector2Serialize(Vector3 vector)
	{
		x = vector.x;
		y = vector.y;
	}

	public static implicit operator Vector3(Vector2Serialize value)
	{
		return new Vector3(value.x, value.y, 0f);
	}
}
