/*
 * Shifts the sorting order of this sprite and its child sprites by an offset, remembering the
 * offset already applied so SetOffset adds only the difference.
 */
using UnityEngine;

[AddComponentMenu("Lannovia/SortingLayer")]
[RequireComponent(typeof(SpriteRenderer))]
public class SortingLayerSpriteRendererExtension : MonoBehaviour
{
    private int _offset;
    private SpriteRenderer[] _childsRenderer;

    void OnEnable()
    {
        // Includes inactive children and this object's own SpriteRenderer; sprites added after
        // enabling are not shifted.
        _childsRenderer = GetComponent<Renderer>().GetComponentsInChildren<SpriteRenderer>(true);
    }

    private void AddOrder(int order)
    {
        if (_childsRenderer != null)
        {
            for (int i = 0; i < _childsRenderer.Length; i++)
            {
                SpriteRenderer r = _childsRenderer[i];
                r.sortingOrder += order;
            }
        }
    }

    public void SetOffset(int offset)
    {
        if (_offset != offset)
        {
            // Example: offset 0, SetOffset(5) adds 5, then SetOffset(3) adds -2, leaving each
            // order 3 above its start.
            int add = offset - _offset;
            AddOrder(add);
            _offset = offset;
        }
    }

}
