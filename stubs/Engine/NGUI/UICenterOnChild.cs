// Stand-in for NGUI (UICenterOnChild), written from the project's callers.
using UnityEngine;

// Centres a child of its object in the view of the scroll view above it: the scroll view springs
// (SpringPanel, springStrength) so that the child sits at the panel's centre along the axis it
// scrolls, and onCenter is called with the child at once. After a drag of the scroll view the
// nearest active child is centred.
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public OnCenterCallback onCenter;

    private GameObject mCenteredObject;

    public GameObject centeredObject
    {
        get { return mCenteredObject; }
    }

    // As NGUI's: the child nearest the centre is centred when the component starts.
    private void Start()
    {
        Recenter();
    }

    public void CenterOn(Transform target)
    {
        if (target == null)
        {
            return;
        }
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView != null)
        {
            Transform st = scrollView.transform;
            Vector3 offset = st.InverseTransformPoint(target.position) - st.InverseTransformPoint(PanelCenter(scrollView));
            if (!scrollView.canMoveHorizontally)
            {
                offset.x = 0f;
            }
            if (!scrollView.canMoveVertically)
            {
                offset.y = 0f;
            }
            offset.z = 0f;
            SpringPanel.Begin(scrollView.gameObject, st.localPosition - offset, springStrength);
        }
        mCenteredObject = target.gameObject;
        if (onCenter != null)
        {
            onCenter(mCenteredObject);
        }
    }

    // Centres the active child nearest to the panel's centre.
    internal void Recenter()
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView == null)
        {
            return;
        }
        Transform st = scrollView.transform;
        Vector3 center = st.InverseTransformPoint(PanelCenter(scrollView));
        Transform t = transform;
        Transform nearest = null;
        float best = float.MaxValue;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeInHierarchy)
            {
                continue;
            }
            Vector3 d = st.InverseTransformPoint(child.position) - center;
            float distance = (scrollView.canMoveHorizontally ? d.x * d.x : 0f) + (scrollView.canMoveVertically ? d.y * d.y : 0f);
            if (distance < best)
            {
                best = distance;
                nearest = child;
            }
        }
        if (nearest != null)
        {
            CenterOn(nearest);
        }
    }

    private static Vector3 PanelCenter(UIScrollView scrollView)
    {
        Vector3[] corners = scrollView.panel.worldCorners;
        return (corners[0] + corners[2]) * 0.5f;
    }
}
