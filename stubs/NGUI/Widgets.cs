// Replacement for NGUI's widgets (UIRect, UIWidget, UISprite, UILabel, UITexture, UIPanel, UIRoot, AnimatedAlpha): they hold their state, nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
    public GameObject cachedGameObject { get { return gameObject; } }
    public Transform cachedTransform { get { return transform; } }
    public UIRect parent { get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent.gameObject) : null; } }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int depth;
    public int width = 100;
    public int height = 100;

    public override float alpha { get { return color.a; } set { color.a = value; } }

    public void MarkAsChanged()
    {
    }

    // The widget's rectangle (placed by its pivot) in the space of relativeParent.
    public Bounds CalculateBounds(Transform relativeParent)
    {
        float x0 = -((int)pivot % 3) * 0.5f * width;
        float y0 = -(1f - ((int)pivot / 3) * 0.5f) * height;
        Bounds b = new Bounds(relativeParent.InverseTransformPoint(transform.TransformPoint(new Vector3(x0, y0, 0f))), Vector3.zero);
        b.Encapsulate(relativeParent.InverseTransformPoint(transform.TransformPoint(new Vector3(x0 + width, y0, 0f))));
        b.Encapsulate(relativeParent.InverseTransformPoint(transform.TransformPoint(new Vector3(x0, y0 + height, 0f))));
        b.Encapsulate(relativeParent.InverseTransformPoint(transform.TransformPoint(new Vector3(x0 + width, y0 + height, 0f))));
        return b;
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public Flip flip = Flip.Nothing;
    float mFill = 1f;

    public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UILabel : UIWidget
{
    public string text = "";
    public Font trueTypeFont;
}

public class UIDrawCall
{
    public enum Clipping { None, SoftClip }
}

public class UIPanel : UIRect
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    float mAlpha = 1f;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    /// <summary>
    /// This is always manualHeight, whatever the screen, whereas NGUI's UIRoot works it out from
    /// its scaling style and the screen height.
    /// </summary>
    public int activeHeight { get { return manualHeight; } }
}

// Puts its alpha on the widget or panel of its object every frame.
public class AnimatedAlpha : MonoBehaviour
{
    public float alpha = 1f;

    void LateUpdate()
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null) rect.alpha = alpha;
    }
}
