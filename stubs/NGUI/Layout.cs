// Replacement for NGUI's layout and scrolling (UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild, SpringPanel): positions are set, nothing is clipped.
using System.Collections.Generic;
using UnityEngine;

// Lays the active children out in cells, in sibling order, on Start and when repositionNow is set.
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly;
    public bool repositionNow;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public void Reposition()
    {
        int n = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            int x = maxPerLine > 0 ? n % maxPerLine : n;
            int y = maxPerLine > 0 ? n / maxPerLine : 0;
            n++;
            Vector3 pos = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, 0f) : new Vector3(cellWidth * y, -cellHeight * x, 0f);
            pos.z = t.localPosition.z;
            // A smooth move springs the child there, as a panel is sprung.
            if (animateSmoothly) SpringPanel.Begin(t.gameObject, pos, 13f);
            else t.localPosition = pos;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;
    public float momentumAmount = 35f;
    public Vector3 currentMomentum = Vector3.zero;
    Vector3 mStart;

    public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
    public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    void Awake()
    {
        mStart = transform.localPosition;
    }

    // Back to where the panel started, at rest.
    public void ResetPosition()
    {
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null) spring.enabled = false;
        transform.localPosition = mStart;
        currentMomentum = Vector3.zero;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;

    // Springs the panel above so that target comes to the panel's centre.
    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel == null || target == null) return;
        Transform panelTransform = panel.cachedTransform;
        Vector3 pos = panelTransform.localPosition - panelTransform.InverseTransformPoint(target.position);
        UIScrollView scrollView = panel.GetComponent<UIScrollView>();
        if (scrollView != null && !scrollView.canMoveHorizontally) pos.x = panelTransform.localPosition.x;
        if (scrollView != null && !scrollView.canMoveVertically) pos.y = panelTransform.localPosition.y;
        SpringPanel.Begin(panel.cachedGameObject, pos, springStrength);
    }
}

// Moves its object's local position to target over frames.
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null) spring = go.AddComponent<SpringPanel>();
        spring.target = pos;
        spring.strength = strength;
        spring.enabled = true;
        return spring;
    }

    void Update()
    {
        Vector3 p = Vector3.Lerp(transform.localPosition, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
        if ((p - target).sqrMagnitude < 0.0001f)
        {
            p = target;
            enabled = false;
        }
        transform.localPosition = p;
    }
}
