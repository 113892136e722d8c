// Stand-in for Unity's immediate-mode GUI (UnityEngine): what OnGUI draws is recorded in GUI.Drawn; the host clicks buttons by label.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        // What OnGUI drew in the last frame, e.g. "Box: text", "Button: OK".
        public static readonly List<string> Drawn = new List<string>();
        static readonly List<string> clicked = new List<string>();

        // Host side: the next frame's GUI.Button with this label returns true (a click not drawn then is lost).
        public static void ClickButton(string label) => clicked.Add(label);

        public static void Box(Rect position, string text) => Drawn.Add("Box: " + text);
        public static void Label(Rect position, string text) => Drawn.Add("Label: " + text);

        public static bool Button(Rect position, string text)
        {
            Drawn.Add("Button: " + text);
            return clicked.Remove(text);
        }

        internal static void BeginFrame() => Drawn.Clear();
        internal static void EndFrame() => clicked.Clear();
        internal static void Reset() { Drawn.Clear(); clicked.Clear(); }
    }
}
