// Stand-in for Unity's uGUI (UnityEngine.UI Slider, InputField, Button) and UnityEngine.Events: nothing is drawn; events hold their listeners and call them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        List<System.Action> listeners = new List<System.Action>();

        public void Invoke()
        {
            foreach (System.Action a in listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0>
    {
        List<System.Action<T0>> listeners = new List<System.Action<T0>>();

        public void AddListener(System.Action<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg)
        {
            foreach (System.Action<T0> a in listeners.ToArray()) a(arg);
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class InputField : MonoBehaviour
    {
        public UnityEvent<string> onValueChange = new UnityEvent<string>(), onEndEdit = new UnityEvent<string>();
        string currentText = "";

        // Setting the text (as typing would) raises onValueChange; the host raises onEndEdit when editing ends.
        public string text
        {
            get { return currentText; }
            set
            {
                if (value == currentText) return;
                currentText = value;
                onValueChange.Invoke(value);
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
