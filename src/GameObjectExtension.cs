using UnityEngine;

/// <summary>
/// Child lookup and transform shortcuts. A path may name a nested child, e.g. "Cut_in_NameTag/Label".
/// </summary>
public static class GameObjectExtension
{
	/// <summary>
	/// The child at path, or null when there is none.
	/// </summary>
	public static GameObject FindChildGameObject(this GameObject go, string path)
	{
		Transform child = go.transform.FindChild(path);
		if (child == null)
		{
			return null;
		}
		return child.gameObject;
	}

	/// <summary>
	/// Component T of the child at path, or null when the child or the component is missing.
	/// </summary>
	public static T FindComponentInChildren<T>(this GameObject go, string path) where T : Component
	{
		Transform child = go.transform.FindChild(path);
		if (child == null)
		{
			return null;
		}
		return child.GetComponent<T>();
	}

	/// <summary>
	/// The direct child named name, made at the parent's origin when there is none.
	/// </summary>
	public static GameObject FindChildOrCreateGameObject(this GameObject go, string name)
	{
		Transform child = go.transform.FindChild(name);
		if (child != null)
		{
			return child.gameObject;
		}

		GameObject newChild = new GameObject(name);
		newChild.transform.parent = go.transform;
		newChild.transform.Reset();
		return newChild;
	}

	/// <summary>
	/// Instantiates prefab under go with NGUITools.AddChild, so the copy takes go's layer and a
	/// local identity transform.
	/// </summary>
	public static GameObject AddChild(this GameObject go, GameObject prefab)
	{
		return NGUITools.AddChild(go, prefab);
	}

	/// <summary>
	/// Local position, rotation and scale back to identity.
	/// </summary>
	public static void Reset(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static void SetLocalPosition(this Transform transform, float x, float y)
	{
		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
	}

	public static void SetLocalPosition(this Transform transform, float x, float y, float z)
	{
		transform.localPosition = new Vector3(x, y, z);
	}

	public static void SetLocalPositionY(this Transform transform, float y)
	{
		Vector3 position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}

	public static void SetLocalScale(this Transform transform, float x, float y, float z)
	{
		transform.localScale = new Vector3(x, y, z);
	}

	/// <summary>
	/// True when a direct child is named name.
	/// </summary>
	public static bool HasChild(this Transform transform, string name)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).name == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sets z on the caller's own variable: v.SetZ(0f) changes v.
	/// </summary>
	public static void SetZ(ref this Vector3 vector, float z)
	{
		vector.z = z;
	}
}
