using UnityEngine;

/// <summary>
/// One alpha for every widget under this object, so a group of widgets can be faded together,
/// e.g. by tweening "alpha" with HOTween. Each widget's alpha is set to this value when it
/// changes.
/// </summary>
public class UIWidgetAlpha : MonoBehaviour
{
	[Range(0.0f, 1.0f)]
	public float alpha = 1.0f;

	private float lastAlpha = 1.0f;

	void LateUpdate()
	{
		ExecuteCommit();
	}

	void ExecuteCommit()
	{
		if (lastAlpha != alpha)
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; i++)
			{
				widgets[i].alpha = alpha;
			}
			lastAlpha = alpha;
		}
	}
}
