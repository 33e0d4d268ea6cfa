/*
 * Sets this object's local y against the top, bottom or a target position of a layout 568 units
 * from centre, and stretches the offset when the screen is taller than the reference aspect. By
 * default Update runs once and then disables itself.
 */
using UnityEngine;

[ExecuteInEditMode]
/// <summary>
/// cocos锚点
/// </summary>
public class FGAnchor : MonoBehaviour {
	
	public enum Align
	{
		Top,
		Bottom,
		TargetPosition,
	}
	
	public Vector3 targetPosition;	
	public Align align;
	public int padding;
	
	/// <summary>
	/// 增量padding
	/// </summary>
	public float addtionalPadding = 0;
	
	//只执行一次
	public bool oneShot = true;
	
	
	void Awake () {
		
	}
	
	void OnEnable () {
		
	}
	
	void Start () {
		
	}
	
	public static float GetAspectScreen(){
		float aspect = (float)Screen.width/(float)Screen.height;
		float match = 0.5633803f;
		// With aspect 0.4615, att is 0.5633803 / 0.4615 ≈ 1.22. Any screen at or wider than the
		// reference ratio is clamped to 1.
		float att = match / aspect;
		if(att < 1f){
			att = 1f;
		}
		return att;
	}

	
	void Update () {
		float att = GetAspectScreen();
		if(align == Align.Top){
			float y = 568 * att - padding - (att-1)*addtionalPadding;
			transform.localPosition = targetPosition + new Vector3(0, y, 0);
		}else if(align == Align.Bottom){
			float y = -568 * att + padding + (att-1)*addtionalPadding;
			transform.localPosition = targetPosition + new Vector3(0, y, 0);
		}else if(align == Align.TargetPosition){
			float y = (att-1)*addtionalPadding + padding;
			transform.localPosition = targetPosition + new Vector3(0, y, 0);
		}
		
		if(oneShot){
			enabled = false;
		}
	}
}
