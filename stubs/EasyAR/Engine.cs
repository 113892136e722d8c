// Stand-in for EasyAR's Engine: records pause, resume and quit.
namespace EasyAR
{
    public static class Engine
    {
        public static bool IsPaused { get; private set; }
        public static bool QuitCalled { get; private set; }

        public static void Pause() { IsPaused = true; UnityEngine.Debug.Log("EasyAR engine paused"); }

        public static void Resume() { IsPaused = false; UnityEngine.Debug.Log("EasyAR engine resumed"); }

        public static void OnApplicationQuit() { QuitCalled = true; UnityEngine.Debug.Log("EasyAR engine quit"); }
    }
}
