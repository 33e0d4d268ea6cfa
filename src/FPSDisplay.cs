/*
 * Counts frames per second of unscaled time and draws the last count and a rolling average of
 * three seconds in the top-left corner. The black label is drawn first and the white one is drawn
 * over it, offset up and left. The static field keeps the first instance, and any later one
 * removes itself in Start.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
	
	private static FPSDisplay pfsDisplay;
	private float timeA;
	public int fps;
	public int lastFPS;
	public int avgFPS;
	public int arrCount;
	public int[] arrFps = new int[3];
	public GUIStyle textStyle;
	public GUIStyle textStyle2;
	
	void Start () {
		if(!pfsDisplay) {
			pfsDisplay = this;
		}else {
			if(pfsDisplay != this){
				Destroy(this);
				return;
			}
		}
		
		timeA = Time.timeSinceLevelLoad;
		arrCount = 0;
		textStyle = new GUIStyle();
		textStyle.fontStyle = FontStyle.Bold;
		textStyle.normal.textColor = Color.black;
		
		textStyle2 = new GUIStyle();
		textStyle2.fontStyle = FontStyle.Bold;
		textStyle2.normal.textColor = Color.white;
		
		textStyle.fontSize = 28;
		textStyle2.fontSize = 28;
		
	}
	void OnDestory () {
		if(pfsDisplay == this) {
			pfsDisplay = null;
		}
	}
	
	
	void Update () {
	    if(Time.unscaledTime - timeA <= 1.0f)
		{
			fps ++;
		}else
		{
			// The frame that crosses the one-second mark is counted here, which is why one is
			// added.
			lastFPS = fps + 1;
			timeA = Time.unscaledTime;
			fps = 0;
			
			arrFps[arrCount] = lastFPS;
			arrCount++;
			
			int ringSize = arrFps.Length;
			if(arrCount >= ringSize)
			{
				arrCount = 0;
			}
			avgFPS = 0;
			for(int i = 0; i < ringSize; i++)
			{
				avgFPS += arrFps[i];
			}
			// Until three seconds have passed, the unfilled slots are zero and pull the average
			// down.
			avgFPS = avgFPS / ringSize;
		}
	}
	
	void  OnGUI ()
	{
		string text = string.Format("{0}, avg {1}", lastFPS,avgFPS);
		GUI.Label(new Rect(5, 5, 640, 30), text, textStyle);
		GUI.Label(new Rect(3.5f, 3.5f, 640, 30), text, textStyle2);
	}

}
