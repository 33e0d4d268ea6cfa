using UnityEngine;

/// <summary>
/// Keeps the renderers on this object, which are not NGUI widgets (particle effects), drawn next
/// to a widget: their material render queue follows the widget's draw call, one below it for Back,
/// so the effect shows behind the widget but above whatever the panel draws before it.
/// </summary>
public class UIWidgetRenderQ : MonoBehaviour
{
	public enum Type
	{
		Back,
	}

	public UIWidget targetWidget;
	public Type type = Type.Back;

	void LateUpdate()
	{
		// The widget has no draw call until its panel has drawn it once.
		if (targetWidget == null || targetWidget.drawCall == null)
		{
			return;
		}

		int renderQueue = targetWidget.drawCall.renderQueue - 1;

		Renderer[] renderers = GetComponents<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i].material != null && renderers[i].material.renderQueue != renderQueue)
			{
				renderers[i].material.renderQueue = renderQueue;
			}
		}
	}
}
