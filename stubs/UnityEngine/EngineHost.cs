// The engine stand-in: EngineHost, what the engine's player does (stand-in only, not engine API):
// the registries of live objects, scene loading with its waiting Awakes, prefabs, the frame loop
// (Start, Update, the engine's own parts, Invoke calls, coroutines, 2D triggers, end of frame,
// pending Destroys), input presses, application pause, and the message calls by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal const float DeltaTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.Ordinal);
        internal static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        internal static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        internal static bool sceneLoading;
        internal static bool stepping;
        internal static bool inEndOfFrame;
        internal static int frameCount;
        internal static double time;
        internal static bool mouseDown;
        internal static Vector3 mousePosition;

        static long lastSerial;
        static bool pressQueued;
        static Vector3 pressPosition;
        static List<Action> later = new List<Action>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> destroys = new List<Object>();
        static HashSet<(long, long)> contacts = new HashSet<(long, long)>();
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
        }

        // PlayerPrefs are read from this file now (created if missing) and written by Save and Quit.
        public static void SetPrefsFile(string path)
        {
            PlayerPrefs.UseFile(path);
        }

        public static void SetPlatform(RuntimePlatform value)
        {
            platform = value;
        }

        public static void SetInternet(NetworkReachability value)
        {
            reachability = value;
        }

        // Invokes every static method (any access) of the assembly marked
        // [RuntimeInitializeOnLoadMethod(when)].
        public static void RunInitializers(Assembly assembly, RuntimeInitializeLoadType when)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    var mark = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (mark != null && mark.loadType == when)
                    {
                        Messages.Invoke(null, method, null);
                    }
                }
            }
        }

        // From now on AddComponent and activation do not run Awake.
        public static void BeginSceneLoad()
        {
            sceneLoading = true;
        }

        // Runs the waiting Awakes of components on objects active in the hierarchy, lowest
        // [DefaultExecutionOrder] first, then in creation order.
        public static void EndSceneLoad()
        {
            sceneLoading = false;
            foreach (Component c in Ordered().Where(c => !c.awoken))
            {
                Awaken(c);
            }
        }

        // The prefab becomes an asset: no Awake, Start or Update, not found by Find,
        // FindObjectsOfType or AllGameObjects; Resources.Load(name) returns it. Build it while a
        // scene is loading, so that its Awake has not run.
        public static void RegisterPrefab(string name, GameObject prefab)
        {
            prefab.isAsset = true;
            prefabs[name] = prefab;
        }

        // The next Step: button 0 goes down at this screen position.
        public static void Press(Vector3 screenPosition)
        {
            pressQueued = true;
            pressPosition = screenPosition;
        }

        // OnApplicationPause(bool) (or a parameterless one) to every awake component of every live
        // scene object, whatever its access.
        public static void SendApplicationPause(bool paused)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.awoken && c.IsAlive && !c.owner.IsAsset)
                {
                    MethodInfo method = Messages.Find(c.GetType(), "OnApplicationPause", true, paused);
                    if (method != null)
                    {
                        Messages.Invoke(c, method, paused);
                    }
                }
            }
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
        }

        // Live scene objects (not destroyed, not prefabs) in creation order.
        public static IEnumerable<GameObject> AllGameObjects()
        {
            return objects.Where(go => go.IsAlive && !go.IsAsset).ToList();
        }

        // Runs at the start of the next Step, as a call from another thread reaches the engine.
        internal static void RunLater(Action action)
        {
            later.Add(action);
        }

        // One frame of 1/60 s.
        public static void Step()
        {
            stepping = true;
            try
            {
                frameCount++;
                // Time is always frameCount divided by 60, so frame 3 falls at 0.05 s however long
                // the frame really took, while Unity's Time.time follows real elapsed time.
                time = frameCount / 60.0;
                UpdateInput();
                List<Action> actions = later;
                later = new List<Action>();
                foreach (Action action in actions)
                {
                    Messages.Guard(action);
                }
                foreach (Component c in Ordered())
                {
                    if (c.awoken && !c.started && Running(c))
                    {
                        c.started = true;
                        // A Start declared as IEnumerator is called, but the iterator it returns
                        // is thrown away, so its body never runs here; Unity runs such a Start as
                        // a coroutine.
                        Messages.Call(c, "Start");
                    }
                }
                // This loop calls only Start and Update and has no FixedUpdate or LateUpdate pass,
                // while Unity calls FixedUpdate on its fixed steps and LateUpdate after every
                // Update.
                foreach (Component c in Ordered())
                {
                    if (c.started && Running(c))
                    {
                        Messages.Call(c, "Update");
                    }
                }
                foreach (Component c in components.Where(c => c is Animator || c is ParticleSystem || c is AudioSource).ToArray())
                {
                    if (c.awoken && Running(c))
                    {
                        Messages.Guard(() => c.Tick(DeltaTime));
                    }
                }
                RunDueInvokes();
                Coroutines.Resume(false);
                CheckTriggers();
                inEndOfFrame = true;
                Coroutines.Resume(true);
                RunPendingDestroys();
            }
            finally
            {
                stepping = false;
                inEndOfFrame = false;
            }
        }

        static void UpdateInput()
        {
            mouseDown = pressQueued;
            if (pressQueued)
            {
                pressQueued = false;
                mousePosition = pressPosition;
            }
        }

        static bool Running(Component c)
        {
            return c.IsAlive && (!(c is Behaviour b) || b.enabled) && c.owner.activeInHierarchy && !c.owner.IsAsset;
        }

        // Components other than transforms, lowest execution order first, then creation order.
        static Component[] Ordered()
        {
            return components.Where(c => !(c is Transform)).OrderBy(c => OrderOf(c.GetType())).ThenBy(c => c.serial).ToArray();
        }

        static int OrderOf(Type type)
        {
            if (!orders.TryGetValue(type, out int order))
            {
                order = type.GetCustomAttribute<DefaultExecutionOrderAttribute>(true)?.order ?? 0;
                orders[type] = order;
            }
            return order;
        }

        internal static long NextSerial()
        {
            return ++lastSerial;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            c.serial = NextSerial();
            go.components.Add(c);
            components.Add(c);
        }

        // Awake, once, when no scene is loading and the object is a live scene object active in
        // the hierarchy.
        internal static void Awaken(Component c)
        {
            if (sceneLoading || c.awoken || !c.IsAlive || c.owner.destroying || !c.owner.activeInHierarchy || c.owner.IsAsset)
            {
                return;
            }
            c.awoken = true;
            Messages.Call(c, "Awake");
        }

        // The waiting Awakes at and below the object, parents first.
        internal static void Wake(GameObject go)
        {
            if (sceneLoading || !go.IsAlive || !go.activeInHierarchy || go.IsAsset)
            {
                return;
            }
            var waiting = new List<Component>();
            Gather(go.transformValue, t => t.owner.activeSelfValue, t => waiting.AddRange(t.owner.components.Where(c => !c.awoken)));
            foreach (Component c in waiting)
            {
                Awaken(c);
            }
        }

        static void Gather(Transform t, Func<Transform, bool> enter, Action<Transform> visit)
        {
            visit(t);
            foreach (Transform child in t.children.ToArray())
            {
                if (enter(child))
                {
                    Gather(child, enter, visit);
                }
            }
        }

        // After SetActive or SetParent: activation runs waiting Awakes, deactivation stops the
        // coroutines.
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (wasActive && !isActive)
            {
                Coroutines.StopUnder(go);
            }
            else if (!wasActive && isActive)
            {
                Wake(go);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            destroys.Add(obj);
        }

        // Destroys that OnDestroy asks for run in the same frame.
        static void RunPendingDestroys()
        {
            while (destroys.Count > 0)
            {
                Object obj = destroys[0];
                destroys.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        // OnDestroy (any access) on each component whose Awake ran, then the object is gone.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed || obj.destroying)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    break;
                case Component c:
                    c.destroying = true;
                    if (c is MonoBehaviour)
                    {
                        Coroutines.StopOwnedBy(c);
                        invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
                    }
                    if (c.awoken)
                    {
                        // Only OnDestroy is sent here; Unity calls OnDisable on an enabled
                        // behaviour before its OnDestroy, and this code calls no OnDisable.
                        Messages.Call(c, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.owner.components.Remove(c);
                    components.Remove(c);
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            var tree = new List<GameObject>();
            Gather(go.transformValue, t => true, t => tree.Add(t.owner));
            foreach (GameObject o in tree)
            {
                o.destroying = true;
            }
            Coroutines.StopUnder(go);
            invokes.RemoveAll(i => i.owner.owner.destroying);
            foreach (GameObject o in tree)
            {
                foreach (Component c in o.components.ToArray())
                {
                    if (c.awoken && !c.destroyed)
                    {
                        c.destroying = true;
                        Messages.Call(c, "OnDestroy");
                    }
                }
            }
            foreach (GameObject o in tree)
            {
                foreach (Component c in o.components)
                {
                    c.destroyed = true;
                    components.Remove(c);
                }
                o.destroyed = true;
                objects.Remove(o);
            }
            Transform parent = go.transformValue.parentValue;
            if (parent != null)
            {
                parent.children.Remove(go.transformValue);
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && i.method == method);
        }

        static void RunDueInvokes()
        {
            foreach (Invocation i in invokes.Where(i => i.at <= time + 1e-9).OrderBy(i => i.at).ToList())
            {
                // Skipped when an earlier call cancelled it.
                if (invokes.Remove(i))
                {
                    Messages.Invoke(i.owner, Messages.Find(i.owner.GetType(), i.method, false, null), null);
                }
            }
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                // A component of an inactive object still gets the message here once its Awake has
                // run, while Unity sends no messages to inactive objects.
                if (!c.IsAlive || !c.awoken)
                {
                    continue;
                }
                MethodInfo method = Messages.Find(c.GetType(), name, true, value);
                if (method != null)
                {
                    received = true;
                    Messages.Invoke(c, method, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        // Boxes of enabled colliders on active objects that overlap now and did not last frame
        // send OnTriggerEnter2D(other) to both objects.
        static void CheckTriggers()
        {
            // Only BoxCollider2D boxes take part, with no isTrigger or Rigidbody2D check, and only
            // the enter message is sent; in Unity a trigger message needs a trigger collider and a
            // Rigidbody2D on one side, and OnTriggerStay2D and OnTriggerExit2D also follow.
            var boxes = components.OfType<BoxCollider2D>().Where(b => Running(b)).Select(b => (box: b, corners: b.WorldCorners())).ToList();
            var now = new HashSet<(long, long)>();
            var entered = new List<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i].box;
                    BoxCollider2D b = boxes[j].box;
                    if (!Overlap(boxes[i].corners, boxes[j].corners))
                    {
                        continue;
                    }
                    var key = (Math.Min(a.serial, b.serial), Math.Max(a.serial, b.serial));
                    now.Add(key);
                    if (!contacts.Contains(key))
                    {
                        entered.Add((a, b));
                    }
                }
            }
            contacts = now;
            foreach ((BoxCollider2D a, BoxCollider2D b) in entered)
            {
                if (a.IsAlive && b.IsAlive)
                {
                    SendMessage(a.owner, "OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
                    SendMessage(b.owner, "OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // Separating axes of two convex quads (corners in order).
        static bool Overlap(Vector2[] a, Vector2[] b)
        {
            foreach (Vector2[] quad in new[] { a, b })
            {
                for (int k = 0; k < 2; k++)
                {
                    Vector2 edge = quad[k + 1] - quad[k];
                    var axis = new Vector2(-edge.y, edge.x);
                    if (axis.sqrMagnitude < 1e-12f)
                    {
                        return false;
                    }
                    Project(a, axis, out float aMin, out float aMax);
                    Project(b, axis, out float bMin, out float bMax);
                    if (aMax <= bMin || bMax <= aMin)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        static void Project(Vector2[] quad, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 p in quad)
            {
                float d = p.x * axis.x + p.y * axis.y;
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }
    }

    // Finds and calls methods by name whatever their access, as the engine's messages do.
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

        // At the most derived class declaring a fitting method of that name: one whose single
        // parameter takes the value, else one without parameters.
        internal static MethodInfo Find(Type type, string name, bool hasValue, object value)
        {
            Type valueType = hasValue ? value.GetType() : null;
            if (cache.TryGetValue((type, name, valueType), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                MethodInfo none = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = m.GetParameters();
                    if (parameters.Length == 0)
                    {
                        none = m;
                    }
                    else if (parameters.Length == 1 && hasValue && parameters[0].ParameterType.IsInstanceOfType(value))
                    {
                        found = m;
                    }
                }
                found = found ?? none;
            }
            cache[(type, name, valueType)] = found;
            return found;
        }

        internal static void Call(Component target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, false, null);
            if (method != null)
            {
                Invoke(target, method, null);
            }
        }

        // An exception in a script is logged and play goes on, as in the engine.
        internal static void Invoke(object target, MethodInfo method, object value)
        {
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
