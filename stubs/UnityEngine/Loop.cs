// Stand-in for Unity's UnityEngine: the player loop (fixed-step frames), Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime;
        public static float time => (float)s_Time;
        /// <summary>
        /// Inside FixedUpdate this still holds the frame's scaled step, while Unity's deltaTime
        /// returns fixedDeltaTime there.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static double unscaledTimeAsDouble => s_UnscaledTime;
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// This advances only by the fixed steps of PlayerLoop.Frame, so it stays the same for a
        /// whole frame, whereas Unity's value is wall-clock time that keeps moving during the
        /// frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    // The host drives the game through this: one call to Frame() is one frame at a fixed step.
    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double due)> s_PendingDestroy = new List<(Object, double)>();
        private static readonly Dictionary<Type, int> s_OrderCache = new Dictionary<Type, int>();
        internal static int s_Phase; // 0 outside a frame, 1 before end of frame, 2 in end of frame
        private static double s_FixedAccumulator;
        internal static bool s_QuitAsked; // Application.Quit

        // the program has ended (Application.Quit): the frame that asked for it ended with OnApplicationQuit, no frame runs after it
        public static bool hasQuit { get; private set; }

        // Length of one frame in seconds (unscaled); Time.deltaTime = deltaTime * Time.timeScale.
        public static float deltaTime { get; set; } = 1f / 60f;

        // Hooks for other stand-ins (event system, tweens, networking) that run inside the frame.
        public static event Action EarlyUpdate;
        public static event Action PreLateUpdate;
        public static event Action PostLateUpdate;
        public static event Action EndOfFrame;
        public static event Action AfterReset; // stand-ins clear their own state (live tweens)

        internal static void Register(MonoBehaviour mb) => s_Behaviours.Add(mb);

        static PlayerLoop() => StaticState.Record();

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Frame()
        {
            if (s_Phase != 0) throw new InvalidOperationException("PlayerLoop.Frame() called inside a frame");
            if (hasQuit) return;
            s_Phase = 1;
            try
            {
                float step = deltaTime;
                Time.frameCount++;
                Time.unscaledDeltaTime = step;
                Time.deltaTime = step * Time.timeScale;
                Time.s_UnscaledTime += step;
                Time.s_Time += Time.deltaTime;

                SceneManagement.SceneManager.ProcessPending();
                EarlyUpdate?.Invoke();

                // FixedUpdate at its own step
                s_FixedAccumulator += Time.deltaTime;
                int guard = 0;
                // At most 10 FixedUpdate calls run per frame, and any time left over stays in the
                // accumulator for later frames. Unity instead bounds the catch-up by clamping each
                // frame's time to Time.maximumDeltaTime.
                while (Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime - 1e-7 && guard++ < 10)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    RunMessage("FixedUpdate");
                }

                RunStarts();
                RunMessage("Update");
                RunCoroutines(false);
                PreLateUpdate?.Invoke();
                RunMessage("LateUpdate");
                PostLateUpdate?.Invoke();
                s_Phase = 2;
                RunCoroutines(true);
                EndOfFrame?.Invoke();
                RunDestroys();
                if (s_QuitAsked) { RunMessage("OnApplicationQuit"); hasQuit = true; }
            }
            finally
            {
                s_Phase = 0;
                Input.EndFrame();
            }
        }

        // Destroys every object and resets time, input and random state: runs repeat exactly.
        public static void Reset()
        {
            s_Phase = 0;
            var behaviours = s_Behaviours.ToArray();
            foreach (var go in GameObject.s_All.ToArray())
                if (Object.IsAlive(go) && go.transform.parent == null) Object.DestroyImmediate(go);
            foreach (var go in GameObject.s_All.ToArray()) Object.DestroyImmediate(go);
            GameObject.s_All.Clear();
            foreach (var so in ScriptableObject.s_All.ToArray()) so.m_Destroyed = true;
            ScriptableObject.s_All.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_FixedAccumulator = 0;
            s_QuitAsked = hasQuit = false;
            Time.frameCount = 0;
            Time.s_Time = Time.s_UnscaledTime = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Random.InitState(0);
            Input.ResetAll();
            SceneManagement.SceneManager.ResetState();
            Resources.ResetCache();
            PlayerPrefs.ResetCache();
            StaticState.Restore(behaviours);
            AfterReset?.Invoke();
        }

        private static int OrderOf(Type t)
        {
            if (!s_OrderCache.TryGetValue(t, out int o))
            {
                var attr = t.GetCustomAttribute<DefaultExecutionOrder>(true);
                o = attr != null ? attr.order : 0;
                s_OrderCache[t] = o;
            }
            return o;
        }

        private static MonoBehaviour[] Snapshot()
        {
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            var arr = s_Behaviours.ToArray();
            var keys = new (int, int)[arr.Length];
            for (int i = 0; i < arr.Length; i++) keys[i] = (OrderOf(arr[i].GetType()), arr[i].m_Sequence);
            Array.Sort(keys, arr);
            return arr;
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var mb in Snapshot())
                {
                    if (mb.m_Started || !Object.IsAlive(mb) || !mb.isActiveAndEnabled || mb.gameObject.m_IsAsset) continue;
                    mb.m_Started = true;
                    any = true;
                    var result = Messages.Call(mb, "Start");
                    if (result is IEnumerator e && Object.IsAlive(mb) && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e);
                }
                if (!any) break;
            }
        }

        private static void RunMessage(string message)
        {
            foreach (var mb in Snapshot())
            {
                if (!mb.m_Started || !Object.IsAlive(mb) || !mb.isActiveAndEnabled) continue;
                var m = Messages.Find(mb.GetType(), message);
                if (m != null) Messages.Invoke(m, mb, null);
            }
        }
        // ---- coroutines ----
        internal static void AddCoroutine(Coroutine c) => s_Coroutines.Add(c);
        internal static void RemoveCoroutine(Coroutine c) => s_Coroutines.Remove(c);

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) { s_Coroutines.Remove(c); continue; }
                if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy) { Coroutines.Stop(c); continue; }
                if (c.IsReady(endOfFrame)) Coroutines.Step(c);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            double due = Time.s_Time + Math.Max(0f, delay);
            s_PendingDestroy.Add((obj, due));
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 4 && s_PendingDestroy.Count > 0; pass++)
            {
                var list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var (obj, due) in list)
                {
                    if (due > Time.s_Time + 1e-6) { s_PendingDestroy.Add((obj, due)); continue; }
                    Object.DestroyImmediate(obj);
                }
                if (Array.TrueForAll(list, p => p.due > Time.s_Time + 1e-6)) break;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private float m_Progress;
        public bool isDone => m_IsDone;
        public float progress => m_IsDone ? 1f : m_Progress;
        public bool allowSceneActivation { get; set; } = true;

        public AsyncOperation() { }

        internal void SetProgress(float p) { m_Progress = p; }
        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            m_Progress = 1f;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;

        // wait state
        internal int m_Kind;          // 0 next frame, 1 game time, 2 end of frame, 3 predicate
        internal int m_Frame;         // earliest frame to resume (kinds 0, 2)
        internal double m_ResumeTime; // kind 1
        internal Func<bool> m_Ready;  // kind 3

        internal bool IsReady(bool endOfFrame)
        {
            if (m_Kind == 2) return endOfFrame && Time.frameCount >= m_Frame;
            if (endOfFrame) return false;
            switch (m_Kind)
            {
                case 0: return Time.frameCount >= m_Frame;
                case 1: return Time.s_Time >= m_ResumeTime - 1e-6 && Time.frameCount >= m_Frame;
                case 3:
                    if (Time.frameCount < m_Frame) return false;
                    try { return m_Ready(); }
                    catch (Exception e) { Debug.LogException(e); m_Done = true; return false; }
                default: return true;
            }
        }
    }

    internal static class Coroutines
    {
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            PlayerLoop.AddCoroutine(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            c.m_Owner?.m_Coroutines.Remove(c);
            PlayerLoop.RemoveCoroutine(c);
        }

        private static int NextFrame() => Time.frameCount + 1;
        private static int EndOfFrameTarget() => PlayerLoop.s_Phase == 1 ? Time.frameCount : Time.frameCount + 1;

        // Runs the coroutine until its next wait.
        internal static void Step(Coroutine c)
        {
            int guard = 0;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Stop(c); return; }
                // A coroutine that takes 100000 steps without yielding is logged as an error and
                // stopped. In Unity such a coroutine blocks the main thread without end.
                if (++guard > 100000) { Debug.LogError("Coroutine ran too long without yielding"); Stop(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        c.m_Kind = 0; c.m_Frame = NextFrame(); return;
                    case WaitForSeconds ws:
                        c.m_Kind = 1; c.m_ResumeTime = Time.s_Time + ws.m_Seconds; c.m_Frame = NextFrame(); return;
                    case WaitForEndOfFrame _:
                        c.m_Kind = 2; c.m_Frame = EndOfFrameTarget(); return;
                    case Coroutine other:
                        if (other.m_Done) { c.m_Kind = 0; c.m_Frame = NextFrame(); return; }
                        c.m_Kind = 3; c.m_Ready = () => other.m_Done; c.m_Frame = Time.frameCount; return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        c.m_Kind = 3; c.m_Ready = () => !cy.keepWaiting; c.m_Frame = NextFrame(); return;
                    case AsyncOperation op:
                        c.m_Kind = 3; c.m_Ready = () => op.isDone; c.m_Frame = NextFrame(); return;
                    case IEnumerator nested:
                        c.m_Stack.Push(nested); continue;
                    default:
                        c.m_Kind = 0; c.m_Frame = NextFrame(); return;
                }
            }
        }
    }
}
