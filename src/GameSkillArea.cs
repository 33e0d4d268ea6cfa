/*
 * Shows a skill's area marker by turning on one of three child objects and scaling it so its drawn
 * size matches the requested size. Callers set the type and size, can move the marker with
 * SetPosition, and then call Show. Both rectangle types share one object, and both cross types
 * share another. Each pair is told apart only by a Z rotation of 0, 90 or 45 degrees.
 */
using UnityEngine;

public class GameSkillArea : MonoBehaviour
{
	public GameObject circle;
	public GameObject straight;
	public GameObject cross;
	public SkillScopeType type;
	public float size;
	/// <summary>
	/// Size of the circle, straight and cross art at scale 1, at indexes 0, 1 and 2. Show divides
	/// size by the matching entry, so a size of 6 over 2 gives scale 3.
	/// </summary>
	public float[] defaultSize;
	public void SetSkillScopType (SkillScopeType value)
	{
		type = value;
	}

	public void SetSize (float value)
	{
		size = value;
	}

	public void SetPosition (Vector3 position)
	{
		transform.position = position;
	}

	public void Show ()
	{
		// Hiding everything first leaves only the chosen marker visible when the type changes
		// between calls.
		Hide ();
		if (type == SkillScopeType.CIRCLE) {
			circle.SetActive (true);
			float scale = size / defaultSize [0];
			circle.transform.SetLocalScale (scale, scale, 1f);
		} else if (type == SkillScopeType.RECT_HORIZONTAL) {
			straight.SetActive (true);
			straight.transform.Rotate (Vector3.zero);
			straight.transform.localRotation = Quaternion.Euler (Vector3.zero);
			float scale = size / defaultSize [1];
			straight.transform.SetLocalScale (scale, scale, 1f);
		} else if (type == SkillScopeType.RECT_VERTICAL) {
			straight.SetActive (true);
			straight.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 90.0f));
			float scale = size / defaultSize [1];
			straight.transform.SetLocalScale (scale, scale, 1f);
		} else if (type == SkillScopeType.CROSS) {
			cross.SetActive (true);
			cross.transform.Rotate (Vector3.zero);
			cross.transform.localRotation = Quaternion.Euler (Vector3.zero);
			float scale = size / defaultSize [2];
			cross.transform.SetLocalScale (scale, scale, 1f);
		} else if (type == SkillScopeType.SALTIRE) {
			cross.SetActive (true);
			cross.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 45.0f));
			float scale = size / defaultSize [2];
			cross.transform.SetLocalScale (scale, scale, 1f);
		}
	}

	public void Hide ()
	{
		circle.SetActive (false);
		straight.SetActive (false);
		cross.SetActive (false);
	}
}
