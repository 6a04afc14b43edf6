// Stand-in for the Unity engine (UnityEngine): the headless player loop. This class is the stand-in's own API, not
// Unity's: the host and the tests reset the world, register scenes and Resources assets, set the screen, input and
// paths, and step frames. It runs the scripts' messages by name the way Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a headless world in which objects, Resources assets and scene builders live in static
    /// lists. Step drives each frame in a fixed order: Start for behaviours not yet started, then
    /// FixedUpdate and trigger checks for each elapsed fixed step, Update, tweens, Invoke timers
    /// and After actions, coroutines, LateUpdate, queued destroys and a pending scene load. Time
    /// advances exactly 1/60 s a frame, unlike Unity's measured frame time. Components made inside
    /// BuildAssets or a scene builder wait in a pending list and wake together afterwards.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        class Timer { public MonoBehaviour owner; public string method; public double due; public float rate; }
        class Routine { public MonoBehaviour owner; public IEnumerator body; public double wake; public int frame; }
        class Delayed { public double due; public Action action; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Delayed> delayed = new List<Delayed>();
        static Dictionary<(int, int), (Collider, Collider)> contacts = new Dictionary<(int, int), (Collider, Collider)>();
        static List<Component> pending;
        static bool makingAsset;
        static string sceneToLoad;
        static double time, fixedTime;

        /// <summary>Lines written by Debug and by the SDK stand-in, also printed on standard output.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions thrown by scripts; like Unity, the frame goes on after logging them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static int FrameCount { get; private set; }
        public static string LoadedScene { get; private set; }
        public static bool SceneLoadPending { get { return sceneToLoad != null; } }
        public static bool Quiet;

        public static void Reset()
        {
            foreach (var g in objects) MarkDestroyed(g);
            foreach (var r in resources.Values) if (r is GameObject g) MarkDestroyed(g);
            objects.Clear(); resources.Clear(); scenes.Clear(); toDestroy.Clear(); timers.Clear(); routines.Clear();
            delayed.Clear(); contacts.Clear(); Log.Clear(); Errors.Clear();
            pending = null; sceneToLoad = null; LoadedScene = null; makingAsset = false;
            time = fixedTime = 0; FrameCount = 0;
            Time.time = 0; Time.deltaTime = FrameTime;
            Input.Clear();
            Screen.width = 1080; Screen.height = 1920;
            Handheld.VibrateCount = 0;
            DG.Tweening.DOTween.KillAll();
            Sdk.Reset();
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        public static void SetPaths(string persistentDataPath, string streamingAssetsPath)
        {
            Application.persistentDataPath = persistentDataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
        }

        /// <summary>The finger (mouse button 0) at screen pixel x, y, held or not, for the next frame.</summary>
        public static void SetMouse(float x, float y, bool held) { Input.Set(new Vector3(x, y, 0), held); }

        /// <summary>The key is let go in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) { Input.keysUp.Add(key); }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Builds prefabs and other assets: nothing built inside wakes until AddResource takes it.</summary>
        public static void BuildAssets(Action build)
        {
            pending = new List<Component>();
            try { build(); }
            finally { FlushPending(); }
        }

        public static void AddResource(string path, Object asset)
        {
            if (asset is GameObject g) MarkAsset(g);
            resources[path] = asset;
        }

        internal static Object LoadResource(string path)
        {
            Object found;
            return resources.TryGetValue(path, out found) ? found : null;
        }

        internal static Object FindResourceNamed(string name)
        {
            return LoadResource(name) ?? resources.Values.FirstOrDefault(r => r.name == name);
        }

        static void MarkAsset(GameObject g)
        {
            g.isAsset = true;
            objects.Remove(g);
            if (pending != null) pending.RemoveAll(c => c.owner == g);
            foreach (var child in g.transform.children) MarkAsset(child.gameObject);
        }

        internal static void Created(GameObject g)
        {
            if (makingAsset) g.isAsset = true;
            else objects.Add(g);
        }

        internal static void Added(Component c)
        {
            if (c.owner.isAsset) return;
            if (pending != null) pending.Add(c);
            else if (c.owner.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            c.awoken = true;
            if (!(c is MonoBehaviour)) return;
            Send(c, "Awake");
            if (((Behaviour)c).enabled && c.owner.activeInHierarchy && !c.destroyed) Send(c, "OnEnable");
        }

        static void FlushPending()
        {
            var list = pending;
            pending = null;
            foreach (var c in list)
                if (!c.awoken && !c.destroyed && !c.owner.isAsset && c.owner.activeInHierarchy) Wake(c);
        }

        static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var child in g.transform.children.ToArray())
                foreach (var d in Subtree(child.gameObject)) yield return d;
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.activeFlag == value) return;
            var nodes = Subtree(g).Select(o => (o, o.activeInHierarchy)).ToList();
            g.activeFlag = value;
            if (g.isAsset) return;
            foreach (var (o, was) in nodes)
            {
                bool now = o.activeInHierarchy;
                if (was == now) continue;
                foreach (var c in o.components.ToArray())
                {
                    if (c.destroyed || !(c is MonoBehaviour b)) continue;
                    if (now)
                    {
                        if (!c.awoken) { if (pending == null) Wake(c); else if (!pending.Contains(c)) pending.Add(c); }
                        else if (b.enabled) Send(c, "OnEnable");
                    }
                    else if (c.awoken)
                    {
                        if (b.enabled) Send(c, "OnDisable");
                        StopCoroutines(b);
                    }
                }
            }
        }

        public static GameObject Find(string name, bool activeOnly)
        {
            string[] parts = name.Split('/');
            foreach (var g in objects)
            {
                if (g.destroyed || g.name != parts[0] || (activeOnly && !g.activeInHierarchy)) continue;
                Transform t = g.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.children.Find(c => !c.owner.destroyed && c.owner.name == parts[i] && (!activeOnly || c.owner.activeInHierarchy));
                if (t != null) return t.gameObject;
            }
            return null;
        }

        internal static T[] FindObjectsOfType<T>() where T : Object
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>())
                .Where(c => !c.destroyed).ToArray();
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, bool asAsset)
        {
            if (original is Component comp)
            {
                var copy = (GameObject)Instantiate(comp.gameObject, position, rotation, asAsset);
                return copy.components[comp.gameObject.components.IndexOf(comp)];
            }
            if (!(original is GameObject source))
            {
                var clone = original.CloneObject();
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<Component>();
            makingAsset = asAsset;
            GameObject root;
            try { root = Copy(source, null, map, made); }
            finally { makingAsset = false; }
            root.name = source.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (!asAsset) foreach (var c in made) Added(c);
            return root;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> made)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeFlag = source.activeFlag };
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(d);
                map[c] = d;
                made.Add(d);
            }
            foreach (var child in source.transform.children) Copy(child.gameObject, copy.transform, map, made);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Assembly stubs = typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != stubs && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o && map.TryGetValue(o, out mapped)) return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    if (copy.GetValue(i) is Object item && map.TryGetValue(item, out mapped)) copy.SetValue(mapped, i);
                return copy;
            }
            // Any other value comes back unchanged, so a List field or a nested serializable
            // object is shared between the original and the clone, and no references inside it are
            // remapped. Unity's Instantiate gives the clone its own copies, with references
            // pointing at the clone's objects.
            return value;
        }

        internal static Object CloneAsset(Object asset) { return Instantiate(asset, null, null, true); }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                foreach (var o in Subtree(g).ToList())
                {
                    foreach (var c in o.components.ToArray()) EndComponent(c);
                    o.destroyed = true;
                    objects.Remove(o);
                }
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                EndComponent(c);
                c.owner.components.Remove(c);
            }
            obj.destroyed = true;
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken && c is MonoBehaviour b)
            {
                if (b.enabled && c.owner.activeInHierarchy) Send(c, "OnDisable");
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            foreach (var o in Subtree(g).ToList())
            {
                foreach (var c in o.components) c.destroyed = true;
                o.destroyed = true;
            }
        }

        internal static void KeepOnLoad(Object obj)
        {
            var g = obj is Component c ? c.gameObject : obj as GameObject;
            if (g != null) g.transform.root.gameObject.keepOnLoad = true;
        }

        internal static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            sceneToLoad = name;
        }

        static void FinishSceneLoad()
        {
            string name = sceneToLoad;
            foreach (var g in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(g);
            pending = new List<Component>();
            try { scenes[name](); }
            finally { FlushPending(); }
            LoadedScene = name;
            sceneToLoad = null;
        }

        static MethodInfo FindMethod(Type type, string name, int arguments)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name, arguments), out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments);
            return methods[(type, name, arguments)] = found;
        }

        /// <summary>Calls a message on one behaviour by name, private ones too; an exception is logged, as Unity does.</summary>
        public static void Send(Component c, string message, params object[] arguments)
        {
            var m = FindMethod(c.GetType(), message, arguments.Length);
            if (m == null) return;
            try { m.Invoke(c, arguments); }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Write("Exception: " + e.InnerException);
            }
        }

        /// <summary>Sends a message to every awake behaviour of the active objects, as Unity does for OnApplicationPause.</summary>
        public static void Broadcast(string message, params object[] arguments)
        {
            foreach (var b in Behaviours(false)) Send(b, message, arguments);
        }

        static List<MonoBehaviour> Behaviours(bool startedOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components)
                    if (c is MonoBehaviour b && b.awoken && !b.destroyed && b.enabled && (b.started || !startedOnly)) list.Add(b);
            }
            return list;
        }

        static void Call(string message)
        {
            foreach (var b in Behaviours(true))
                if (!b.destroyed && b.enabled && b.owner.activeInHierarchy) Send(b, message);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            FrameCount++;
            time += FrameTime;
            Time.time = (float)time;
            foreach (var b in Behaviours(false))
            {
                if (b.started || b.destroyed || !b.enabled || !b.owner.activeInHierarchy) continue;
                b.started = true;
                Send(b, "Start");
            }
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-9)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics();
            }
            Time.deltaTime = FrameTime;
            Call("Update");
            DG.Tweening.DOTween.Update(FrameTime);
            RunTimers();
            RunRoutines();
            Call("LateUpdate");
            foreach (var obj in toDestroy.ToArray()) DestroyNow(obj);
            toDestroy.Clear();
            if (sceneToLoad != null) FinishSceneLoad();
            Input.EndFrame();
        }

        internal static void After(float seconds, Action action) { delayed.Add(new Delayed { due = time + seconds, action = action }); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            timers.Add(new Timer { owner = owner, method = method, due = time + delay, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            timers.RemoveAll(t => t.owner == owner && t.method == method);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return timers.Any(t => t.owner == owner && t.method == method);
        }

        static void RunTimers()
        {
            timers.RemoveAll(t => t.owner.destroyed);
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || t.owner.destroyed || t.due > time + 1e-6) continue;
                if (t.rate > 0) t.due += t.rate;
                else timers.Remove(t);
                Send(t.owner, t.method);
            }
            foreach (var d in delayed.ToArray())
            {
                if (d.due > time + 1e-6) continue;
                delayed.Remove(d);
                d.action();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner) { routines.RemoveAll(r => r.owner == owner); }

        static void Advance(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Errors.Add(e); Write("Exception: " + e); more = false; }
            if (!more) { routines.Remove(r); return; }
            r.frame = FrameCount;
            // Any yielded value other than WaitForSeconds, including a nested coroutine or
            // WaitForEndOfFrame, is a one-frame wait here and resumes after Update on the next
            // frame. Unity waits for a nested coroutine to finish and resumes WaitForEndOfFrame at
            // the end of the same frame.
            r.wake = r.body.Current is WaitForSeconds w ? time + w.seconds : 0;
        }

        static void RunRoutines()
        {
            foreach (var r in routines.ToArray())
            {
                if (!routines.Contains(r)) continue;
                if (r.owner.destroyed || !r.owner.owner.activeInHierarchy) { routines.Remove(r); continue; }
                if (r.frame < FrameCount && r.wake <= time + 1e-6) Advance(r);
            }
        }

        /// <summary>
        /// Boxes here are axis-aligned, so rotation is ignored, unlike Unity's oriented box
        /// colliders. There is no center offset either, so each shape sits at its transform's
        /// position.
        /// </summary>
        static bool Overlap(Collider a, Collider b)
        {
            if (a is BoxCollider && b is BoxCollider)
            {
                Vector3 ha = ((BoxCollider)a).HalfSize(), hb = ((BoxCollider)b).HalfSize();
                Vector3 d = a.transform.position - b.transform.position;
                return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y && Math.Abs(d.z) < ha.z + hb.z;
            }
            if (a is BoxCollider) { var t = a; a = b; b = t; }
            var sphere = (SphereCollider)a;
            float r = sphere.WorldRadius();
            Vector3 c = a.transform.position;
            if (b is SphereCollider other)
            {
                float sum = r + other.WorldRadius();
                Vector3 d = c - b.transform.position;
                return d.x * d.x + d.y * d.y + d.z * d.z < sum * sum;
            }
            Vector3 h = ((BoxCollider)b).HalfSize(), p = b.transform.position;
            float dx = c.x - Math.Max(p.x - h.x, Math.Min(c.x, p.x + h.x));
            float dy = c.y - Math.Max(p.y - h.y, Math.Min(c.y, p.y + h.y));
            float dz = c.z - Math.Max(p.z - h.z, Math.Min(c.z, p.z + h.z));
            return dx * dx + dy * dy + dz * dz < r * r;
        }

        static bool Live(Collider c) { return !c.destroyed && c.enabled && c.owner.activeInHierarchy; }

        /// <summary>
        /// Only trigger messages are sent, for every overlapping pair of live sphere or box
        /// colliders, and never between colliders under one root. Unity sends OnTrigger messages
        /// only when one collider is a trigger and a Rigidbody is involved, and sends OnCollision
        /// messages otherwise.
        /// </summary>
        static void Physics()
        {
            var colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(Live).ToList();
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.transform.root != b.transform.root && Overlap(a, b)) now[(a.id, b.id)] = (a, b);
                }
            var previous = contacts;
            contacts = now;
            foreach (var pair in now)
                Trigger(pair.Value.Item1, pair.Value.Item2, previous.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in previous)
                if (!now.ContainsKey(pair.Key) && Live(pair.Value.Item1) && Live(pair.Value.Item2))
                    Trigger(pair.Value.Item1, pair.Value.Item2, "OnTriggerExit");
        }

        static void Trigger(Collider a, Collider b, string message)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
                foreach (var c in self.owner.components.ToArray())
                    if (c is MonoBehaviour && c.awoken && !c.destroyed && !self.destroyed) Send(c, message, other);
        }

        internal static void Write(string line)
        {
            Log.Add(line);
            if (!Quiet) Console.WriteLine(line);
        }
    }
}
