// Stand-in for Unity's Behaviour, MonoBehaviour and coroutines (UnityEngine): enabled state, StartCoroutine and the yield instructions.
// A coroutine may yield: null or any other object (next frame), WaitForSeconds (game time), WaitForEndOfFrame,
// a Coroutine (until it ends), an IEnumerator (run as a sub-coroutine; WWW is
// an IEnumerator), or an object with a public bool isDone property such as AsyncOperation (until it is true).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal bool awoken, live, started;   // live: OnEnable called and OnDisable not since

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                EngineHost.Sync(this);
            }
        }

        // As in Unity (IsAddedToManager): true from OnEnable on, so not yet while a parent's OnEnable runs.
        public bool isActiveAndEnabled => live && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (destroyed || m_go == null || m_go.isPrefab || !m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            routines.Add(c);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in routines) c.done = true;
            routines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;

        // What it waits for.
        int resumeFrame;           // not before this frame
        float resumeTime;          // not before this game time
        int endOfFrame = -1;       // resume in the end-of-frame phase of this frame
        Coroutine waitCoroutine;
        object waitDone; PropertyInfo isDoneProperty;

        static readonly Dictionary<Type, PropertyInfo> isDoneCache = new Dictionary<Type, PropertyInfo>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFramePhase)
        {
            if (done) return false;
            if (endOfFrame >= 0) return endOfFramePhase && Time.frameCount >= endOfFrame;
            if (endOfFramePhase || Time.frameCount < resumeFrame || Time.time < resumeTime) return false;
            if (waitCoroutine != null) return waitCoroutine.done;
            if (waitDone != null) return (bool)isDoneProperty.GetValue(waitDone);
            return true;
        }

        internal void Step()
        {
            resumeFrame = 0; resumeTime = 0; endOfFrame = -1; waitCoroutine = null; waitDone = null;
            while (!done)
            {
                if (stack.Count == 0) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine finished && finished.done) continue;
                Wait(y);
                return;
            }
        }

        // Coroutines waiting for this one go on at once.
        void Finish()
        {
            done = true;
            owner.routines.Remove(this);
            foreach (Coroutine c in EngineHost.coroutines.ToArray())
                if (c.waitCoroutine == this && !c.done) c.Step();
        }

        void Wait(object y)
        {
            int frame = Time.frameCount;
            switch (y)
            {
                case WaitForEndOfFrame _:
                    endOfFrame = EngineHost.inEndOfFrame ? frame + 1 : frame;
                    return;
                case WaitForSeconds w:
                    resumeFrame = frame + 1;
                    resumeTime = Time.time + w.seconds;
                    return;
                case Coroutine c:
                    waitCoroutine = c;
                    return;
            }
            resumeFrame = frame + 1;
            if (y == null) return;
            Type t = y.GetType();
            PropertyInfo p;
            lock (isDoneCache)
            {
                if (!isDoneCache.TryGetValue(t, out p))
                {
                    p = t.GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
                    if (p != null && p.PropertyType != typeof(bool)) p = null;
                    isDoneCache[t] = p;
                }
            }
            if (p != null) { waitDone = y; isDoneProperty = p; }
        }
    }
}
