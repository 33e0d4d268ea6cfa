/*
 * Holds two step sizes and removes itself on Awake when its GameObject carries another
 * TransformGameObject.
 */
using UnityEngine;

[AddComponentMenu("Lannovia/TransformGameObject")]
public class TransformGameObject : MonoBehaviour
{
    [Range(0f, 10f)]
    public float step = 0.01f;

    [Range(0f, 100f)]
    public float stepControl = 0.1f;

    void Awake()
    {
        TransformGameObject[] transArray = GetComponents<TransformGameObject>();
        if (transArray.Length > 1)
        {
            // DestroyImmediate removes this instance at once, so a later duplicate's Awake counts
            // one fewer and one copy remains.
            DestroyImmediate(this);
        }
    }
}
