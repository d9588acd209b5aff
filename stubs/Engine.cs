// Stand-in for the game engine (UnityEngine) host: it runs the frames (Start, input, Update,
// coroutines, Invoke, tweens, triggers, OnGUI), builds and loads scenes, and takes the host's touches.
// Engine is the small host API that the example and the tests drive; no renderer exists.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Drives a simulated frame loop over shared lists of objects, behaviours, coroutines and
    /// Invoke timers. Build wakes the behaviours made while it runs. Each Step sets Time and Input,
    /// calls Start and then Update by reflection, advances the coroutines that are due, and runs
    /// posted continuations and due timers. It then updates tweens, checks triggers and calls
    /// OnGUI. Scenes are build actions registered by index, and whichever thread calls Build, Step
    /// or Reset becomes the main thread.
    /// </summary>
    public static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public string name; public float at; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static int building;
        static readonly FrameContext context = new FrameContext();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly List<Touch> nextTouches = new List<Touch>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int mainThread = Environment.CurrentManagedThreadId;
        static double clock;
        static GameObject mouseTarget;

        /// <summary>The scene index last loaded, -1 before any.</summary>
        public static int loadedScene { get; private set; } = -1;

        /// <summary>The packages the stand-in Android device lists as installed.</summary>
        public static readonly List<string> installedPackages = new List<string>();

        public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);

        /// <summary>Runs build as a scene file would: objects made in it get Awake when it ends.</summary>
        public static void Build(Action build)
        {
            MainThread();
            building++;
            try { build(); }
            finally { building--; }
            if (building > 0) return;
            List<MonoBehaviour> pending = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (MonoBehaviour mb in pending)
                if (mb && mb.gameObject.activeInHierarchy && !mb.awoken) mb.WakeUp();
        }

        public static void LoadScene(string name) => LoadScene(scenes.First(s => s.Value.name == name).Key);

        /// <summary>Destroys the roots not kept by DontDestroyOnLoad, builds the scene, then tells the kept ones.</summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
                if (root) root.DestroyTree(true);
            List<GameObject> kept = objects.Where(g => g.transform.parent == null).ToList();
            loadedScene = index;
            Build(scenes[index].build);
            foreach (GameObject root in kept)
                foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>()) Call(mb, "OnLevelWasLoaded", index);
        }

        /// <summary>Feeds a touch (screen pixels) for the next frame.</summary>
        public static void Touch(int fingerId, Vector2 screenPosition, TouchPhase phase)
            => nextTouches.Add(new Touch { fingerId = fingerId, position = screenPosition, phase = phase });

        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
        }

        /// <summary>One frame.</summary>
        public static void Step(float deltaTime = 1 / 60f)
        {
            MainThread();
            Time.frameCount++;
            clock += deltaTime;
            Time.time = (float)clock;
            Time.deltaTime = deltaTime;
            Input.touches = nextTouches.ToArray();
            nextTouches.Clear();

            int posted = context.posted.Count;
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && Alive(mb))
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            Mouse();
            foreach (MonoBehaviour mb in live)
                if (mb.started && Alive(mb)) Call(mb, "Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (coroutines.Contains(co) && Ready(co)) Advance(co);
            // Work posted to the main thread before this frame began runs where the frame runs its coroutines.
            for (; posted > 0 && context.posted.TryDequeue(out (SendOrPostCallback callback, object state) work); posted--)
                work.callback(work.state);
            foreach (Timer timer in invokes.Where(t => t.at <= Time.time).OrderBy(t => t.at).ToList())
            {
                invokes.Remove(timer);
                if (timer.owner) Call(timer.owner, timer.name);
            }
            DG.Tweening.DOTween.Update(deltaTime);
            Physics2D.CheckTriggers();
            // OnGUI runs once per Step here, while Unity may call it several times a frame, once
            // per GUI event.
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started) Call(mb, "OnGUI");
        }

        /// <summary>Destroys everything, kept objects too, and clears time, input, tweens and, unless kept, prefs.</summary>
        public static void Reset(bool keepPrefs = false)
        {
            MainThread();
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList())
                if (root) root.DestroyTree(true);
            objects.Clear();
            pendingAwake.Clear();
            coroutines.Clear();
            invokes.Clear();
            context.posted.Clear();
            nextTouches.Clear();
            Input.touches = new Touch[0];
            Input.held = false;
            mouseTarget = null;
            scenes.Clear();
            loadedScene = -1;
            installedPackages.Clear();
            Application.systemLanguage = SystemLanguage.English;
            clock = 0;
            Time.time = 0;
            Time.frameCount = 0;
            if (!keepPrefs) PlayerPrefs.DeleteAll();
            DG.Tweening.DOTween.Clear();
            Physics2D.contacts.Clear();
        }

        /// <summary>The calling thread runs the frames and holds the engine's SynchronizationContext.</summary>
        static void MainThread()
        {
            mainThread = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        sealed class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue((callback, state));
        }

        static bool Alive(MonoBehaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Behaviours()
            => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(mb => mb.enabled && mb.awoken).ToList();

        /// <summary>Finger 0 drives the mouse; OnMouseDown and OnMouseUp go to the object whose collider was pressed.</summary>
        static void Mouse()
        {
            Input.down = Input.up = false;
            foreach (Touch touch in Input.touches.Where(t => t.fingerId == 0))
            {
                Input.mousePosition = touch.position;
                if (touch.phase == TouchPhase.Began)
                {
                    Input.down = Input.held = true;
                    Camera camera = Camera.main;
                    mouseTarget = camera ? Physics2D.Raycast(camera.ScreenToWorldPoint(touch.position), Vector2.zero).collider?.gameObject : null;
                    SendMessage(mouseTarget, "OnMouseDown");
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    Input.up = true;
                    Input.held = false;
                    SendMessage(mouseTarget, "OnMouseUp");
                    mouseTarget = null;
                }
            }
        }

        internal static void SendMessage(GameObject target, string method, params object[] args)
        {
            if (target && target.activeInHierarchy)
                foreach (MonoBehaviour mb in target.components.OfType<MonoBehaviour>().ToList())
                    if (Alive(mb)) Call(mb, method, args);
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message method, of any visibility, if the script has one; errors are logged as the engine does.</summary>
        internal static void Call(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null) return;
            try { method.Invoke(target, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        /// <summary>
        /// Unlike Unity, which logs an error and refuses to start a coroutine on an inactive
        /// object, this stub starts it anyway and checks only the thread.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (Environment.CurrentManagedThreadId != mainThread)
                throw new InvalidOperationException("StartCoroutine can only be called from the main thread.");
            var co = new Coroutine { owner = owner, name = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Stops the coroutines of destroyed or deactivated objects.</summary>
        internal static void StopInactiveCoroutines()
            => coroutines.RemoveAll(c => !c.owner || !c.owner.gameObject.activeInHierarchy);

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case WaitForSeconds w: return Time.time >= co.waitStart + w.seconds - 1e-4f;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                // Null and any yielded type not listed resume on the next Step; Unity resumes
                // WaitForEndOfFrame later in the same frame.
                default: return Time.frameCount > co.waitFrame;
            }
        }

        static void Advance(Coroutine co)
        {
            try
            {
                while (co.stack.Count > 0)
                {
                    IEnumerator top = co.stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.stack.Pop();
                        continue;
                    }
                    if (!coroutines.Contains(co)) return;
                    if (top.Current is IEnumerator nested)
                    {
                        co.stack.Push(nested);
                        continue;
                    }
                    co.waitFor = top.Current;
                    co.waitFrame = Time.frameCount;
                    co.waitStart = Time.time;
                    return;
                }
            }
            catch (Exception e) { Debug.LogError(e); }
            co.done = true;
            coroutines.Remove(co);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>The touches the host fed for this frame; finger 0 also drives the mouse.</summary>
    public static class Input
    {
        internal static bool down, held, up;
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }
}
