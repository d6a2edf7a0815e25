// The host's side of the Android device: every AndroidJavaObject/AndroidJavaClass call the game makes, for tests to read.
using System.Collections.Generic;

namespace StandIn
{
    public static class Android
    {
        public class Entry
        {
            public string ClassName, Method;
            public object[] Args;

            public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Args) + ")"; }
        }

        public static List<Entry> Calls = new List<Entry>();

        // What the device answers a call or field by its name, as the host sets it; else the default.
        public static Dictionary<string, object> Answers = new Dictionary<string, object>();

        public static void Clear() { Calls.Clear(); }

        public static void Record(string className, string method, object[] args)
        {
            Calls.Add(new Entry { ClassName = className, Method = method, Args = args });
        }
    }
}
