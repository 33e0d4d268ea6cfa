// Stand-in for NGUI (UIButtonColor, the base of UIButton), written from the project's callers.
using UnityEngine;

// Nothing is tinted. A button is enabled while the script is enabled and, when its object has 2D
// colliders, one of them is enabled.
public class UIButtonColor : MonoBehaviour
{
    // Setting it switches the object's colliders, or the script itself when there are none.
    public bool isEnabled
    {
        get
        {
            if (!enabled)
            {
                return false;
            }
            Collider2D[] colliders = GetComponents<Collider2D>();
            if (colliders.Length == 0)
            {
                return true;
            }
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].enabled)
                {
                    return true;
                }
            }
            return false;
        }
        set
        {
            Collider2D[] colliders = GetComponents<Collider2D>();
            if (colliders.Length == 0)
            {
                enabled = value;
                return;
            }
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = value;
            }
            if (value)
            {
                enabled = true;
            }
        }
    }
}
