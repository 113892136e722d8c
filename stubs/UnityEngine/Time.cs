// Stand-in for Unity's Time (UnityEngine): game time advanced by the host's frames, fixed steps of 0.02 s, wall clock.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly DateTime processStart = Process.GetCurrentProcess().StartTime;
        static float frameDelta = 0.02f, gameTime, fixedGameTime;
        static bool inFixed;

        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float time => inFixed ? fixedGameTime : gameTime;
        public static float fixedTime => fixedGameTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)(DateTime.Now - processStart).TotalSeconds;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            frameDelta = dt;
            gameTime += dt;
        }

        internal static void BeginFixed() { inFixed = true; }
        internal static void EndFixed() { fixedGameTime += fixedDeltaTime; inFixed = false; }

        /// <summary>
        /// Unity has no such call: here the host uses it to set game time, fixed time, frame count
        /// and the step sizes back to their starting values, as for a new world.
        /// </summary>
        internal static void Reset()
        {
            frameDelta = 0.02f;
            gameTime = fixedGameTime = 0;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            inFixed = false;
        }
    }
}
