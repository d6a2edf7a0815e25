// The host's side of the device (for UnityEngine.Input, Ping): keys, touches, tilt, mouse and axes that the host sets.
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
        // Held keys and mouse buttons (KeyCode.Mouse0...) with the frame in which they count as gone down.
        static Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();

        // Back to no input (tests call it between cases).
        public static void Reset()
        {
            touches.Clear();
            axes.Clear();
            held.Clear();
            acceleration = mousePosition = Vector3.zero;
            pingTime = 1;
        }

        public static bool IsHeld(KeyCode key) { return held.ContainsKey(key); }

        public static bool WentDown(KeyCode key)
        {
            int frame;
            return held.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        public static float Axis(string name)
        {
            float v;
            return axes.TryGetValue(name, out v) ? v : 0f;
        }
    }
}
