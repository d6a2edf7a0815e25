// The host's side of the device (for UnityEngine.Input, Ping): touches, tilt, mouse and axes that the host sets.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class Device
    {
        public static List<Touch> touches = new List<Touch>();
        public static Vector3 acceleration, mousePosition;
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        // Reply time of every Ping in ms; -1 means no reply.
        public static int pingTime = 1;

        // Back to no input (tests call it between cases).
        public static void Reset()
        {
            touches.Clear();
            axes.Clear();
            acceleration = mousePosition = Vector3.zero;
            pingTime = 1;
        }

        public static float Axis(string name)
        {
            float v;
            return axes.TryGetValue(name, out v) ? v : 0f;
        }
    }
}
