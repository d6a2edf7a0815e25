// Replacement for NGUI's EventDelegate and input widgets (UIButton, UIToggle, UIProgressBar, UISlider, UIInput): no touch handling, the host sends "OnClick" or sets values.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCallback = call;
        target = call.Target as MonoBehaviour;
        methodName = call.Method.Name;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        Set(target, methodName);
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        this.target = target;
        this.methodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName)) return false;
        // Only a method with no parameters is found, so a target method that takes parameters
        // makes Execute return false; NGUI's EventDelegate can pass parameters to it.
        MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        if (m == null) return false;
        m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        return true;
    }

    public override bool Equals(object obj)
    {
        EventDelegate d = obj as EventDelegate;
        if (d == null) return false;
        if (mCallback != null) return mCallback.Equals(d.mCallback);
        return d.mCallback == null && target == d.target && methodName == d.methodName;
    }

    public override int GetHashCode()
    {
        return methodName != null ? methodName.GetHashCode() : 0;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        // NGUI has a one-shot flag that this class lacks, so every delegate stays in the list
        // after it runs.
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null) d.Execute();
        }
    }
}

public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color disabledColor = Color.grey;
    protected bool mOn = true;
    Color? mDefault;

    UIWidget widget { get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>(); } }

    // Taken from the target widget until set.
    public Color defaultColor
    {
        get { return mDefault ?? (widget != null ? widget.color : Color.white); }
        set
        {
            mDefault = value;
            UpdateColor();
        }
    }

    protected void UpdateColor()
    {
        mDefault = defaultColor;
        // The color changes at once, whereas NGUI's UIButtonColor tweens toward it over a
        // duration.
        if (widget != null) widget.color = mOn ? mDefault.Value : disabledColor;
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get { return enabled && mOn; }
        set
        {
            mOn = value;
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            UpdateColor();
        }
    }

    public void OnClick()
    {
        if (!isEnabled) return;
        UIButton prev = current;
        current = this;
        EventDelegate.Execute(onClick);
        current = prev;
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public int group;
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mValue;

    // Turning one on turns the others of its group off first.
    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value) return;
            if (value && group != 0)
            {
                foreach (UIToggle t in FindObjectsOfType<UIToggle>())
                {
                    if (t != this && t.group == group) t.value = false;
                }
            }
            mValue = value;
            if (activeSprite != null) activeSprite.alpha = value ? 1f : 0f;
            UIToggle prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }

    // A click cannot turn off the chosen toggle of a group.
    public void OnClick()
    {
        // NGUI's UIToggle has a setting that lets a group end with none chosen; there is no such
        // setting here.
        if (enabled && (group == 0 || !mValue)) value = !mValue;
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            UIProgressBar prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (value == mValue) return;
            mValue = value;
            Raise(onChange);
        }
    }

    public void Submit()
    {
        Raise(onSubmit);
    }

    void Raise(List<EventDelegate> list)
    {
        UIInput prev = current;
        current = this;
        EventDelegate.Execute(list);
        current = prev;
    }
}
