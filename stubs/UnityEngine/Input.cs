// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode (UnityEngine): the host sets mouse, axes, touches and keys for the next frame.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[3], frameHeld = new bool[3], down = new bool[3], up = new bool[3];
        static Dictionary<string, float> nextAxes = new Dictionary<string, float>(), axes = new Dictionary<string, float>();
        static Touch[] nextTouches = new Touch[0], touches = new Touch[0];
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

        // ---- what the scripts read ----
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => frameHeld[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        // ---- host side, for the next frame (a mouse move or touch input means the pointer is off the UI;
        // a button pressed or released leaves the pointer where it is) ----
        public static void SetMousePosition(Vector3 position) { mouse = position; EventSystem.pointerOverUI = false; }
        public static void SetMouseButton(int button, bool isHeld) { held[button] = isHeld; }
        public static void SetAxis(string axis, float value) { nextAxes[axis] = value; }
        // As Unity simulates the mouse with touches, the first touch also moves mousePosition.
        public static void SetTouches(params Touch[] list)
        {
            nextTouches = list ?? new Touch[0];
            if (nextTouches.Length > 0) mouse = nextTouches[0].position;
            EventSystem.pointerOverUI = false;
        }
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            for (int i = 0; i < held.Length; i++)
            {
                down[i] = held[i] && !frameHeld[i];
                up[i] = !held[i] && frameHeld[i];
                frameHeld[i] = held[i];
            }
            axes = nextAxes; nextAxes = new Dictionary<string, float>();
            touches = nextTouches; nextTouches = new Touch[0];
            keys = nextKeys; nextKeys = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < held.Length; i++) down[i] = up[i] = false;
            axes.Clear();
            touches = new Touch[0];
            keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mouse = Vector3.zero;
            for (int i = 0; i < held.Length; i++) held[i] = frameHeld[i] = false;
            nextAxes.Clear();
            nextTouches = new Touch[0];
            nextKeys.Clear();
        }
    }
}
