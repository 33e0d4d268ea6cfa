/// <summary>
/// 
/// <pre>
/// 用来追踪指定对象的NGUI物体 
/// 1.把此脚本挂载到NGUI物体,上，然后将NGUI物体赋值到parent，即可达到追踪效果
/// </pre>
/// </summary>
using UnityEngine;

public class AttachNGUI : MonoBehaviour {
	
	public GameObject parent;
	public Vector3 padding = Vector3.zero;
	
	private Camera guiCamera;//ngui相机
	private Camera woldCamera;//模型相机
	
	void Start (){
		this.guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		this.woldCamera = NGUITools.FindCameraForLayer(parent.layer);
		
	}
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so parent's position read here already
	/// includes this frame's movement.
	/// </summary>
	void LateUpdate (){
		Vector3 pos = woldCamera.WorldToViewportPoint(this.parent.transform.position);
		
		// Viewport coordinates mean the same screen spot for both cameras, so this maps the
		// parent's screen point into GUI space.
		Vector3 tarPos = guiCamera.ViewportToWorldPoint(pos);
		tarPos.z = 0;
		this.transform.position = tarPos + this.padding;
	}
}
