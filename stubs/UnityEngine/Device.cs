// Stand-in for Unity's device access (Input, Touch, KeyCode, Screen, SystemInfo, Ping, AndroidJavaObject/Class): reads what the host sets in StandIn.Device and records Android calls in StandIn.Android.
using StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Minus = 45,
        Equals = 61,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        public static Touch[] touches { get { return Device.touches.ToArray(); } }
        public static int touchCount { get { return Device.touches.Count; } }
        public static Vector3 acceleration { get { return Device.acceleration; } }
        public static Vector3 mousePosition { get { return Device.mousePosition; } }

        public static Touch GetTouch(int index) { return Device.touches[index]; }
        public static float GetAxis(string axisName) { return Device.Axis(axisName); }
        /// <summary>
        /// This returns the same host value as GetAxis. Unity's GetAxis smooths keyboard and
        /// joystick input, while GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return Device.Axis(axisName); }
        // The host presses no keys or mouse buttons.
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 and callers can overwrite it. Unity reports the real
        /// screen size through read-only properties.
        /// </summary>
        public static int width = 1280, height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The value is the same on every run. Unity gives each device its own value.
        /// </summary>
        public static string deviceUniqueIdentifier = "standin-device-0001";
    }

    // Never leaves this machine: done at once, with the reply time the host set in StandIn.Device.pingTime.
    public class Ping
    {
        public string ip;

        public Ping(string address)
        {
            ip = address;
        }

        public bool isDone { get { return true; } }
        public int time { get { return Device.pingTime; } }

        public void DestroyPing() { }
    }

    public delegate void AndroidJavaRunnable();

    // A Java object on the device: every call is recorded in StandIn.Android.Calls and answers default(T),
    // or a new recording object where an AndroidJavaObject is asked for.
    public class AndroidJavaObject
    {
        public string className;

        protected AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Android.Record(className, "new", args);
        }

        public void Call(string methodName, params object[] args)
        {
            Android.Record(className, methodName, args);
            // The runnable runs at once on the calling thread. On a device, runOnUiThread posts it
            // to Android's UI thread.
            if (methodName == "runOnUiThread" && args.Length > 0 && args[0] is AndroidJavaRunnable runnable)
            {
                runnable();
            }
        }

        public void CallStatic(string methodName, params object[] args) { Android.Record(className, methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Android.Record(className, methodName, args);
            return Answer<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            Android.Record(className, fieldName, new object[0]);
            return Answer<T>(fieldName);
        }

        public override string ToString() { return className; }

        T Answer<T>(string member)
        {
            object answer;
            if (Android.Answers.TryGetValue(member, out answer))
            {
                return (T)answer;
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject { className = className + "." + member };
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            this.className = className;
        }
    }
}
