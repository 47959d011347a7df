// Stand-in for the game engine (Unity): the frame loop the engine runs and the calls a host (the
// example, a test) uses in place of the editor: build scenes and prefabs, run N frames, reset.
// Time is simulated: every frame lasts FrameTime seconds, whatever the wall clock says.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time per frame.</summary>
        public static float FrameTime = 0.02f;
        /// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as it does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Script execution order, as in the project's settings: lower runs first; scripts
        /// not named here run at 0, in the order they were created.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        internal static bool BuildingAsset;
        static int loading;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> comps = new List<Component>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static float fixedClock;
        internal static string activeScene = string.Empty;

        class Invocation { public MonoBehaviour target; public string method; public float time; public float rate; }

        // ---- host calls ----

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Replaces the open scene at once (SceneManager.LoadScene does it at the end of a frame).</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            activeScene = name;
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            Build(build);
            SceneManager.sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        }

        /// <summary>Creates objects as a scene holds them: fields set in build are in place before Awake.</summary>
        public static void Build(Action build)
        {
            loading++;
            try { build(); }
            finally { loading--; }
            if (loading == 0) ActivatePending();
        }

        /// <summary>Builds a prefab: an asset that takes no part in the scene until instantiated.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            bool was = BuildingAsset;
            BuildingAsset = true;
            try { return build(); }
            finally { BuildingAsset = was; }
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>Destroys every object, the kept ones too, and restarts the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); comps.Clear(); pending.Clear(); destroys.Clear(); invokes.Clear(); coroutines.Clear();
            pendingScene = null; activeScene = string.Empty; fixedClock = 0;
            Time.Restart(); Input.Restart(); GUILayout.Restart(); Errors.Clear();
            PlayerPrefs.Save();
        }

        // ---- the frame ----

        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            RunStarts();
            fixedClock += FrameTime;
            while (fixedClock >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedClock -= Time.fixedDeltaTime;
                foreach (Component c in Live()) Call(c, "FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            RunStarts();
            foreach (Component c in Live()) if (c.started) Call(c, "Update");
            // After Update come invokes, coroutines and OnGUI. This frame never sends LateUpdate,
            // whereas Unity calls it after Update and the coroutines.
            RunInvokes();
            RunCoroutines();
            GUILayout.BeginPass();
            foreach (Component c in Live()) if (c.started) Call(c, "OnGUI");
            GUILayout.EndPass();
            RunDestroys();
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
            PlayerPrefs.Flush();
        }

        static IEnumerable<Component> Live() => comps.Where(c => c.live && !c.destroyed && (c is MonoBehaviour || c is Animator))
            .OrderBy(c => ExecutionOrder.TryGetValue(c.GetType(), out int order) ? order : 0).ToArray();

        /// <summary>A script whose object was destroyed before its first frame never starts.</summary>
        static void RunStarts()
        {
            foreach (Component c in Live())
                if (!c.started && c.live && !c.destroyed && !Doomed(c)) { c.started = true; Call(c, "Start"); }
        }

        // ---- lifecycle ----

        internal static void Created(GameObject go)
        {
            if (go.isAsset) return;
            objects.Add(go);
            if (loading > 0) pending.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (!go.isAsset) comps.Add(c);
        }

        static void ActivatePending()
        {
            GameObject[] list = pending.ToArray();
            pending.Clear();
            foreach (GameObject go in list) if (!go.destroyed) foreach (Component c in go.components.ToArray()) Refresh(c);
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object.</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.owner.isAsset || loading > 0) return;
            bool active = c.owner.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
                if (c.destroyed) return;
            }
            active = c.owner.activeInHierarchy;
            bool want = active && (!(c is Behaviour b) || b.enabled);
            if (want && !c.live) { c.live = true; Call(c, "OnEnable"); }
            else if (!want && c.live) { c.live = false; Call(c, "OnDisable"); }
            if (!active) coroutines.RemoveAll(co => co.owner == c);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marking the root keeps the whole hierarchy of any child passed in. Unity's
            // DontDestroyOnLoad works only on root objects and logs a warning for a child.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroys.Add((obj, Time.time + t));
        }

        static bool Doomed(Component c) =>
            destroys.Any(d => d.time <= Time.time + 1e-6f && (d.obj == c || d.obj == c.gameObject));

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
                if (d.time <= Time.time + 1e-6f) { destroys.Remove(d); if (d.obj != null) DestroyNow(d.obj); }
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole object. Unity refuses to destroy
                // a Transform component and logs an error instead.
                if (c is Transform) DestroyNow(c.gameObject);
                else { DestroyComponent(c); c.owner.components.Remove(c); }
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.live) { c.live = false; Call(c, "OnDisable"); }
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            comps.Remove(c);
            coroutines.RemoveAll(co => co.owner == c);
            invokes.RemoveAll(i => i.target == c);
        }

        // ---- messages ----

        /// <summary>Calls a script method by name, private ones of base classes too; false when the
        /// script has none. An exception is logged and the frame goes on.</summary>
        internal static bool Call(Component c, string name, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            invokes.Add(new Invocation { target = mb, method = method, time = Time.time + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method = null) { invokes.RemoveAll(i => i.target == mb && (method == null || i.method == method)); }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.target == null) { invokes.Remove(i); continue; }
                if (i.time > Time.time + 1e-6f) continue;
                if (i.rate < 0) invokes.Remove(i); else i.time += Math.Max(i.rate, Time.deltaTime);
                Call(i.target, i.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb) { coroutines.RemoveAll(co => co.owner == mb); }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == null || co.done) { coroutines.Remove(co); continue; }
                if (co.frame == Time.frameCount || co.wakeTime > Time.time + 1e-6f) continue;
                if (co.waitCustom != null && co.waitCustom.keepWaiting) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                Advance(co);
                if (co.done) coroutines.Remove(co);
            }
        }

        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            co.waitCustom = null; co.waitFor = null; co.wakeTime = 0;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds w) { co.wakeTime = Time.time + w.seconds; return; }
                if (y is CustomYieldInstruction ci) { co.waitCustom = ci; return; }
                if (y is Coroutine other) { co.waitFor = other; return; }
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Any other yielded value, null included, resumes on the next frame. Unity gives
                // WaitForEndOfFrame and WaitForFixedUpdate their own timing, and this branch does
                // not follow it.
                return;
            }
            co.done = true;
        }

        // ---- instantiate ----

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("The object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            loading++;
            GameObject copy;
            try
            {
                bool was = BuildingAsset;
                BuildingAsset = false;
                copy = CloneTree(src, map);
                BuildingAsset = was;
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform)) Serializer.CopyFields(from, pair.Value, map);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { loading--; }
            if (loading == 0) ActivatePending();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag; go.layer = src.layer;
            go.SetActive(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                Attach(go, n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static IEnumerable<T> All<T>() where T : Component => comps.OfType<T>().Where(c => !c.destroyed && c.owner.activeInHierarchy);

        internal static void RequestScene(string name) { pendingScene = name; }
    }
}
