/*
 * Attaches the IntroBaseKorea intro controller to this GameObject when it awakes.
 */
using UnityEngine; 

public class IntroScene  : MonoBehaviour
{
	private void Awake()
	{
		gameObject.AddComponent<IntroBaseKorea>();
	}
}
