/*
 * Places a targeting marker on a unit and plays a short sweep of an arrow and a ring toward a
 * given direction. Setting Owner parents this transform to the unit's body and moves it to the
 * unit's center, so the value must be non-null.
 */
using UnityEngine;
using Holoville.HOTween;

public class UnitSelector : MonoBehaviour
{
	private Unit _owner;
	public Unit Owner {
		get {
			return _owner;
		}
		set {
			_owner = value;
			
			transform.parent = _owner.BodyTransform;
			transform.position = _owner.CenterPosition;
		}
	}
	
	public GameObject touchArrowEnemy;
	public GameObject touchCoverRingEnemy;
	
	/// <summary>
	/// Both objects start rotated from up toward firstDirection. They turn to secondDirection in
	/// 0.3 s and then to direction in 0.2 s. The two sequences have equal length, so the ring's
	/// final OnComplete hides both objects at the end of the 0.5 s sweep.
	/// </summary>
	public void ShowEnemyArrowAnimation(Vector3 direction, Vector3 firstDirection, Vector3 secondDirection)
	{
		touchArrowEnemy.SetActive(true);
		touchCoverRingEnemy.SetActive(true);
		
		touchArrowEnemy.transform.rotation = Quaternion.FromToRotation(Vector3.up, firstDirection);
		
		Sequence sequenceArrow = new Sequence();	
		
		sequenceArrow.Append( HOTween.To(
					touchArrowEnemy.transform,
					0.3f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, secondDirection)))
				);
		sequenceArrow.Append( HOTween.To(
					touchArrowEnemy.transform,
					0.2f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, direction)))
				);
				
		sequenceArrow.Play();
		
		
		//링 애니메이션
		touchCoverRingEnemy.transform.rotation = Quaternion.FromToRotation(Vector3.up, firstDirection);
		
		Sequence sequenceRing = new Sequence();	
		
		sequenceRing.Append( HOTween.To(
					touchCoverRingEnemy.transform,
					0.3f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, secondDirection)))
				);
		sequenceRing.Append( HOTween.To(
					touchCoverRingEnemy.transform,
					0.2f, new TweenParms().Prop("rotation", Quaternion.FromToRotation(Vector3.up, direction))
					.OnComplete(() => {
							touchArrowEnemy.SetActive(false);
							touchCoverRingEnemy.SetActive(false);
						})
					)
				);
				
		sequenceRing.Play();
		
		sequenceRing = null;
	}
}
