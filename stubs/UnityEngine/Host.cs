// Stand-in for the Unity player itself: scenes, prefabs, the frame loop, lifecycle calls, coroutines, collisions (the API the console host drives).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Runs the game: builds scenes, steps frames and calls the components' lifecycle methods.</summary>
    public static class Host
    {
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static Action resetHooks;
        private static bool building;
        internal static int suspended;

        public static event Action OnUpdate;

        public static bool QuitRequested { get; internal set; }

        public static List<GameObject> SceneObjects => sceneObjects;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterPrefab(string name, GameObject prefab) => prefabs[name] = MakePrefab(prefab);

        internal static GameObject GetPrefab(string name) => prefabs.TryGetValue(name, out var p) && p ? p : null;

        /// <summary>Takes a built tree out of the scene: it never gets callbacks and Find* skip it.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (var g in Tree(go))
            {
                g.isPrefab = true;
                sceneObjects.Remove(g);
            }
            return go;
        }

        internal static void Register(GameObject go) => sceneObjects.Add(go);

        private static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
            {
                foreach (var g in Tree(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        public static GameObject Find(string name) => sceneObjects.FirstOrDefault(g => g.name == name);

        /// <summary>Destroys the current scene's objects, runs the builder, then wakes the new objects in creation order.</summary>
        public static void LoadScene(string name)
        {
            // The new scene is built and woken within this call, whereas Unity's
            // SceneManager.LoadScene finishes loading only in the next frame.
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            pendingDestroy.Clear();
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (var go in sceneObjects.ToList())
            {
                foreach (var c in go.components.ToList())
                {
                    UpdateState(c);
                }
            }
        }

        internal static AsyncOperation QueueSceneLoad(string name, int frames)
        {
            var op = new AsyncOperation { sceneName = name, framesLeft = frames };
            loads.Add(op);
            return op;
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Input.NextFrame();
            var behaviours = Behaviours().ToList();
            foreach (var mb in behaviours.Where(b => !b.started).ToList())
            {
                if (mb.onEnabled && !mb.started)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            // A behaviour enabled during this frame's updates waits for the next frame.
            var running = behaviours.Where(b => b.onEnabled && b.started).ToList();
            // Each frame runs FixedUpdate exactly once, whereas Unity may run it zero or several
            // times in a frame depending on the fixed timestep.
            foreach (var name in new[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                foreach (var mb in running)
                {
                    if (mb.onEnabled && mb.started)
                    {
                        Call(mb, name);
                    }
                }
            }
            // Coroutines resume here, after LateUpdate, while Unity resumes yield null and
            // WaitForSeconds coroutines after Update and before LateUpdate.
            RunCoroutines(false);
            OnUpdate?.Invoke();
            DG.Tweening.DOTween.Update(Time.deltaTime);
            RunCoroutines(true);
            while (pendingDestroy.Count > 0)
            {
                var obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            foreach (var op in loads.ToList())
            {
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.framesLeft-- <= 0)
                {
                    loads.Remove(op);
                    LoadScene(op.sceneName);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        /// <summary>Steps until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            double end = Time.exactTime + seconds - 1e-6;
            while (Time.exactTime < end)
            {
                Step();
            }
        }

        public static void Pause(bool paused)
        {
            foreach (var mb in Behaviours().Where(b => b.onEnabled).ToList())
            {
                Call(mb, "OnApplicationPause", paused);
            }
        }

        /// <summary>OnApplicationQuit to every active script; preferences are saved as Unity does on quit.</summary>
        public static void Quit()
        {
            foreach (var mb in Behaviours().Where(b => b.onEnabled).ToList())
            {
                Call(mb, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        /// <summary>A trigger (either side has an enabled trigger collider) or a collision, told to both objects.</summary>
        public static void Collide(GameObject a, GameObject b)
        {
            var ca = Collider(a);
            var cb = Collider(b);
            // No Rigidbody2D is needed here, and a missing collider still gives a message with a
            // null collider, whereas Unity reports contacts only between colliders where at least
            // one of the objects has a Rigidbody2D.
            if ((ca != null && ca.isTrigger) || (cb != null && cb.isTrigger))
            {
                Send(a, "OnTriggerEnter2D", cb, true, false);
                Send(b, "OnTriggerEnter2D", ca, true, false);
            }
            else
            {
                Send(a, "OnCollisionEnter2D", new Collision2D { gameObject = b, collider = cb }, true, false);
                Send(b, "OnCollisionEnter2D", new Collision2D { gameObject = a, collider = ca }, true, false);
            }
        }

        private static Collider2D Collider(GameObject go) => go.GetComponents<Collider2D>().FirstOrDefault(c => c.enabled);

        /// <summary>Destroys everything silently and clears scenes, prefabs, time, input, hooks and cached state.</summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects.Concat(prefabs.Values).ToList())
            {
                foreach (var g in Tree(go))
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                }
            }
            sceneObjects.Clear();
            prefabs.Clear();
            scenes.Clear();
            pendingDestroy.Clear();
            loads.Clear();
            coroutines.Clear();
            OnUpdate = null;
            building = false;
            QuitRequested = false;
            Time.frameCount = 0;
            Input.Clear();
            PlayerPrefs.Forget();
            DG.Tweening.DOTween.Clear();
            resetHooks?.Invoke();
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var go in sceneObjects.ToList())
            {
                foreach (var c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        yield return mb;
                    }
                }
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (building || suspended > 0 || go.isPrefab)
            {
                return;
            }
            foreach (var g in Tree(go).ToList())
            {
                foreach (var c in g.components.ToList())
                {
                    UpdateState(c);
                }
            }
        }

        /// <summary>Brings one component's Awake/OnEnable/OnDisable and visibility in line with its object's activity.</summary>
        internal static void UpdateState(Component c)
        {
            var go = c.gameObject;
            if (building || suspended > 0 || go.isPrefab)
            {
                return;
            }
            bool live = !c.destroyed && go.activeInHierarchy;
            if (c is MonoBehaviour mb)
            {
                if (live && !mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                    live = !c.destroyed && go.activeInHierarchy;
                }
                bool on = live && mb.enabledField;
                if (on && !mb.onEnabled)
                {
                    mb.onEnabled = true;
                    Call(mb, "OnEnable");
                }
                else if (!on && mb.onEnabled)
                {
                    mb.onEnabled = false;
                    Call(mb, "OnDisable");
                }
                if (!go.activeInHierarchy || c.destroyed)
                {
                    mb.StopAllCoroutines();
                }
            }
            else if (c is Renderer r)
            {
                // Visibility here follows only activity and the enabled flag, while Unity's
                // OnBecameVisible and OnBecameInvisible follow whether any camera renders the
                // object.
                bool visible = live && r.enabled;
                if (visible != r.visible)
                {
                    r.visible = visible;
                    Send(go, visible ? "OnBecameVisible" : "OnBecameInvisible", null, false, false);
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        /// <summary>OnDisable then OnDestroy for the object (and its children), then it is gone.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var tree = Tree(go).ToList();
                var all = tree.SelectMany(g => g.components).ToList();
                foreach (var mb in all.OfType<MonoBehaviour>().Where(m => m.onEnabled))
                {
                    mb.onEnabled = false;
                    Call(mb, "OnDisable");
                }
                foreach (var mb in all.OfType<MonoBehaviour>().Where(m => m.awoken))
                {
                    Call(mb, "OnDestroy");
                }
                foreach (var c in all)
                {
                    c.destroyed = true;
                }
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    sceneObjects.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
                coroutines.RemoveAll(co => co.owner.destroyed);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Call(mb, "OnDestroy");
                    }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(co => co.owner == c);
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }

        /// <summary>A method by name up the class hierarchy: with one parameter taking arg when hasArg, else with none.</summary>
        private static MethodInfo FindMethod(Type type, string name, bool hasArg, Type argType)
        {
            var key = (type, name, hasArg ? argType ?? typeof(object) : typeof(void));
            if (!methods.TryGetValue(key, out var found))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    var candidates = t.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
                    found = candidates.FirstOrDefault(m => hasArg && m.GetParameters().Length == 1 && (argType == null
                                ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsAssignableFrom(argType)))
                        ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                }
                methods[key] = found;
            }
            return found;
        }

        private static object Invoke(Component target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        private static object Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name, arg != null, arg?.GetType());
            return m == null ? null : Invoke(mb, m, arg);
        }

        /// <summary>Calls the named method on each component of the object that has one.</summary>
        internal static void Send(GameObject go, string name, object arg, bool hasArg, bool requireReceiver, Component only = null)
        {
            bool received = false;
            foreach (var c in go.components.ToList())
            {
                if (c.destroyed || (only != null && c != only))
                {
                    continue;
                }
                var m = FindMethod(c.GetType(), name, hasArg, arg?.GetType());
                if (m != null)
                {
                    received = true;
                    Invoke(c, m, arg);
                }
            }
            if (!received && requireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        internal static void Advance(Coroutine co)
        {
            if (co.done)
            {
                return;
            }
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (co.done)
            {
                return;
            }
            if (!more)
            {
                StopCoroutine(co);
                foreach (var waiter in coroutines.Where(w => w.waitFor == co).ToList())
                {
                    waiter.waitFor = null;
                    Advance(waiter);
                }
                return;
            }
            var current = co.routine.Current;
            co.readyFrame = Time.frameCount + 1;
            co.resumeTime = 0;
            co.endOfFrame = current is WaitForEndOfFrame;
            co.waitFor = null;
            co.waitOp = current as AsyncOperation;
            if (current is WaitForSeconds w)
            {
                co.resumeTime = Time.exactTime + w.seconds - 1e-6;
            }
            else if (current is IEnumerator nested)
            {
                co.waitFor = co.owner.StartCoroutine(nested);
            }
            else if (current is Coroutine other && !other.done)
            {
                co.waitFor = other;
            }
            if (co.endOfFrame)
            {
                co.readyFrame = Time.frameCount;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.endOfFrame != endOfFrame || (co.waitFor != null && !co.waitFor.done)
                    || (co.waitOp != null && !co.waitOp.isDone) || Time.frameCount < co.readyFrame || Time.exactTime < co.resumeTime)
                {
                    continue;
                }
                Advance(co);
            }
        }
    }
}
