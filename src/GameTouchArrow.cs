/*
 * Draws the aiming arrow and pulsing rings around a unit. SetTarget puts it at the unit's center
 * and colors it by attack type. Ready starts looping ring tweens, and End completes them, kills
 * them and hides the object. Each LateUpdate resets the arrow to its parent. If the line from this
 * object to the arrow tip crosses a wall segment, it pulls the arrow back by the overshoot so the
 * tip rests on the wall.
 */
using UnityEngine;
using System.Collections.Generic;
using BraviTra.Defines;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.ActClass;
using CodeStage.AntiCheat.ActStruct;
using CodeStage.AntiCheat.TimeCore;

using System.Collections;

using Holoville.HOTween;
using UnityEngine.SceneManagement;

public class GameTouchArrow : MonoBehaviour
{
	public SpriteRenderer mainArrowSprite;
	public Sprite[] arrowSprite;
	public Color[] color;

	public GameObject touchRing01; 
	public GameObject[] touchRing;
	public AttackType attackType;

	public Sequence[] tweener = new Sequence[3];

	public Wall[] walls;
	public GameObject arrowPoint;

	Tweener t1;

	public bool IsReady;
	Unit target;
	Vector3 direction = Vector3.zero;
	void Awake ()
	{
		arrowPoint = mainArrowSprite.gameObject.FindChildGameObject ("object");
		GameObject localWalls = GameObject.Find ("Walls");
		// Awake fills this from the children of the scene object named Walls, in child order.
		// LateUpdate checks every entry.
		walls = new Wall[4];
		for (int i = 0; i < localWalls.transform.childCount; i++) {
			walls [i] = localWalls.transform.GetChild (i).GetComponent<Wall> ();
		}
	}

	void LateUpdate ()
	{
		// Resetting first makes the wall pull-back start from the unshifted pose each frame, so
		// the corrections don't add up across frames.
		mainArrowSprite.transform.localPosition = Vector3.zero;
		for (int i = 0; i < walls.Length; i++) {
			Vector3 point;
			if (GetCrossPoint (walls [i].p1, walls [i].p2, transform.position, arrowPoint.transform.position, out point)) {
				mainArrowSprite.transform.position -= (arrowPoint.transform.position - point);
			}
		}
	}

	/// <summary>
	/// Intersects segments a1–a2 and b1–b2 in the XY plane. parama and paramb are positions along
	/// each segment from 0 to 1. A zero denominator means the segments are parallel, and two zero
	/// numerators mean they lie on one line; both cases return false. Example: a from (0,0) to
	/// (2,0) and b from (1,-1) to (1,1) give denominator 4, numerator1 2 and parama 0.5, so point
	/// is (1,0). Point's z is always 0.
	/// </summary>
	bool GetCrossPoint (Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, out Vector3 point)
	{
		point = Vector3.zero;
		float parama, paramb, denominator, numerator1, numerator2;

		denominator = (b2.y - b1.y) * (a2.x - a1.x) - (b2.x - b1.x) * (a2.y - a1.y);
		if (denominator == 0.0f) {
			return false;
		}
		numerator1 = (b2.x - b1.x) * (a1.y - b1.y) - (b2.y - b1.y) * (a1.x - b1.x);
		numerator2 = (a2.x - a1.x) * (a1.y - b1.y) - (a2.y - a1.y) * (a1.x - b1.x);

		parama = numerator1 / denominator;
		paramb = numerator2 / denominator;

		// don't care about endpoints
		if (parama < 0.0f || parama > 1.0f || paramb < 0.0f || paramb > 1.0f) {
			return false;
		}
		if (numerator1 == 0 && numerator2 == 0) {
			return false;
		}
		point.x = a1.x + parama * (a2.x - a1.x);
		point.y = a1.y + parama * (a2.y - a1.y);
		return true;
	}

	public void SetTarget (Unit unit)
	{
		target = unit;
		SetType (target.attackType);
		transform.position = target.CenterPosition;
	}

	public void SetType (AttackType type)
	{
		attackType = type;
		// The sprite and color arrays are indexed by attack type minus one, so the first value in
		// use maps to index 0.
		mainArrowSprite.sprite = arrowSprite [(int)attackType - 1];

		Color localColor = color [(int)attackType - 1];
		touchRing01.GetComponent<SpriteRenderer> ().material.color = new Color (localColor.r, localColor.g, localColor.b, 1f);
		for (int i = 0; i < touchRing.Length; i++) {
			touchRing [i].GetComponent<SpriteRenderer> ().material.color = new Color (localColor.r, localColor.g, localColor.b, 1f);
		}
	}

	public void Ready ()
	{
		IsReady = true;
		gameObject.SetActive (true);
		SetActiveArrow (false);
		StartCoroutine (StartTween ());
	}

	public void End ()
	{
		IsReady = false;
		StopCoroutine (StartTween ());

		// Completing before killing leaves each ring at its end state. Nulling the slot lets the
		// next Ready build a new sequence.
		for (int i = 0; i < touchRing.Length; i++) {
			if (tweener [i] != null) {
				tweener [i].Complete ();
				tweener [i].Kill ();
				tweener [i] = null;
			}
		}
		SetActiveArrow (false);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Resets every ring to scale 0 at full alpha before any sequence starts. Each ring then gets
	/// an endlessly restarting 3-second sequence that grows it to 1.3 while fading it to alpha 0.
	/// The one-second wait after each start staggers the rings. Rings that already have a sequence
	/// are skipped without waiting.
	/// </summary>
	IEnumerator StartTween ()
	{
		Color localColor = color [(int)attackType - 1];
		for (int i = 0; i < touchRing.Length; i++) {
			touchRing [i].transform.SetLocalScale (0, 0, 0);
			touchRing [i].transform.GetComponent<SpriteRenderer> ().material.color = new Color (localColor.r, localColor.g, localColor.b, 1f);
		}

		for (int i = 0; i < touchRing.Length; i++) {
			if (tweener [i] == null) {
				Sequence localSequence = new Sequence (new SequenceParms ().Loops (-1, LoopType.Restart));
				localSequence.Append (HOTween.To (touchRing [i].transform, 3f, new TweenParms ()
						.Prop ("localScale", new Vector3 (1.3f, 1.3f, 1f))
				));

				localSequence.Insert (0, HOTween.To (touchRing [i].GetComponent<SpriteRenderer> ().material, 3f, new TweenParms ()
						.Prop ("color", new Color (localColor.r, localColor.g, localColor.b, 0f))
				));
				tweener [i] = localSequence;
				tweener [i].Play ();

				yield return new WaitForSeconds (1f);
			}
		}
	}

	public void SetActiveArrow (bool value)
	{
		mainArrowSprite.gameObject.SetActive (value);
	}

	public void SetTouchArrowDirection (Vector3 direction)
	{
		this.direction = direction;
		// FromToRotation depends only on direction, so the raw argument gives the same rotation as
		// the stored normalized vector.
		this.direction.Normalize ();
		mainArrowSprite.transform.rotation = Quaternion.FromToRotation (Vector3.up, direction);
	}

	public void SetTouchArrowDirectionLerp (Vector3 direction)
	{
		// Completing the previous tween snaps the arrow to that target, so the new half-second
		// tween starts from a settled rotation.
		if (t1 != null)
			t1.Complete ();

		t1 = HOTween.To (mainArrowSprite.transform, 0.5f, new TweenParms ()
				.Prop ("rotation", Quaternion.FromToRotation (Vector3.up, direction))
		);
		t1.id = "unit_arrow_tween";
	}

	public void SetTouchArrowScale (float value)
	{
		// Height is value times 0.6, clamped to 0.5–1.5. Width grows more gently as 0.8 plus a
		// fifth of the height. For example, value 2 gives height 1.2 and width 1.04.
		float localScale = value * 0.6f;
		localScale = Mathf.Clamp (localScale, 0.5f, 1.5f);
		mainArrowSprite.transform.localScale = new Vector3 (0.8f + (localScale * 0.2f), localScale, 1f);
	}
}
