// Stand-in for the Unity engine: the player loop that the host drives one frame at a time,
// object lifetimes, messages, coroutines, prefabs and instantiation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs an imitation of Unity's player loop that the host drives through Build, Frame and
    /// Reset. Frame advances Time and starts newly awoken behaviours. It then runs the fixed steps,
    /// Update, Invoke timers, coroutines, animation, LateUpdate, end-of-frame coroutines, scene
    /// progress and pending destroys, in that order. Behaviours created during Build wait in
    /// pendingAwake until the outermost build returns, so their Awake runs after the whole scene
    /// exists. Messages are found by reflection and cached per type and name, and an exception they
    /// throw is recorded in errors rather than ending the frame.
    /// </summary>
    public static class EngineLoop
    {
        internal const int DontDestroyScene = -1, PrefabScene = -2;
        internal static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Component> pendingAwake = new List<Component>();
        static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static List<Coroutine> routines = new List<Coroutine>();
        static int buildDepth;
        static float fixedAccumulator;
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static int activeScene;
        internal static int? buildingScene;
        internal static List<int> loadedScenes = new List<int>();
        internal static Dictionary<int, KeyValuePair<string, Action>> sceneBuilders = new Dictionary<int, KeyValuePair<string, Action>>();
        internal static List<AsyncOperation> sceneOps = new List<AsyncOperation>();

        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool quitRequested;
        /// <summary>Exceptions thrown by scripts' messages, logged and passed over as Unity does.</summary>
        public static List<Exception> errors = new List<Exception>();

        internal static int SceneForNewObjects { get { return buildingScene ?? activeScene; } }
        internal static IEnumerable<GameObject> Live { get { return objects.Where(g => !g.destroyed).ToList(); } }

        /// <summary>The host registers the builder of each scene by build index.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            sceneBuilders[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        /// <summary>Runs a build as a scene load does: Awake and OnEnable come after all of it.</summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try { build(); }
            finally { buildDepth--; }
            if (buildDepth == 0) FlushAwake();
        }

        /// <summary>Marks a built hierarchy as a prefab asset: it is never awoken nor found, only instantiated.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isPrefab = true;
                t.gameObject.sceneIndex = PrefabScene;
                objects.Remove(t.gameObject);
                foreach (Component c in t.gameObject.components)
                {
                    pendingAwake.Remove(c);
                    if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
                }
            }
            return go;
        }

        /// <summary>Forgets every object, scene and timer: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Live) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); pendingAwake.Clear(); pendingDestroy.Clear(); routines.Clear();
            sceneOps.Clear(); loadedScenes.Clear(); errors.Clear();
            activeScene = 0; buildingScene = null; quitRequested = false; fixedAccumulator = 0;
            SceneManager.ClearHandlers();
            Time.Reset();
            Input.Reset();
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour) { behaviours.Add((MonoBehaviour)c); InitSerialized(c); }
            if (c.go.isPrefab) return;
            if (buildDepth > 0) pendingAwake.Add(c);
            else Awaken(c);
        }

        // Unity's serializer gives a script's serialized fields empty values rather than null:
        // strings, arrays, lists and serializable classes such as UnityEvent.
        static void InitSerialized(object o)
        {
            for (Type t = o.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(o) != null || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(o, Activator.CreateInstance(ft));
                }
            }
        }

        static void FlushAwake()
        {
            List<Component> list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (Component c in list) Awaken(c);
        }

        static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && mb.go.activeInHierarchy && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.go.activeInHierarchy != nowActive) continue;
                if (nowActive)
                {
                    if (!mb.awoken)
                    {
                        if (buildDepth > 0) { if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb); }
                        else Awaken(mb);
                    }
                    else if (mb.enabled) Call(mb, "OnEnable");
                }
                else
                {
                    foreach (Coroutine c in mb.coroutines) c.done = true;
                    if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { if (mb.enabled) Awaken(mb); return; }
            Call(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a message by name on one behaviour; an exception is logged and passed over.</summary>
        internal static object Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator && name == "Start") mb.StartCoroutine((IEnumerator)r);
                return r;
            }
            catch (TargetInvocationException e)
            {
                errors.Add(e.InnerException);
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled) Call(mb, name);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        /// <summary>Plays one frame of dt seconds.</summary>
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            for (int steps = 0; fixedAccumulator >= Time.fixedDeltaTime - 1e-5f && steps < 20; steps++)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixed();
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                StepRoutines(typeof(WaitForFixedUpdate));
                Time.EndFixed();
                RunStarts();
            }
            Broadcast("Update");
            RunInvokes();
            StepRoutines(null);
            Animator.UpdateAll(Time.deltaTime);
            Broadcast("LateUpdate");
            StepRoutines(typeof(WaitForEndOfFrame));
            SceneManager.Progress();
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>The host's window gains or loses focus: OnApplicationFocus on every active behaviour.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.isActiveAndEnabled) Call(mb, "OnApplicationFocus", focus);
            }
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.invokes.Count == 0) continue;
                foreach (KeyValuePair<string, float> inv in mb.invokes.Where(i => i.Value <= Time.time).ToList())
                {
                    mb.invokes.Remove(inv);
                    if (!mb.destroyed) Call(mb, inv.Key);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void StepRoutines(Type phase)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || c.owner.destroyed) { c.done = true; routines.Remove(c); c.owner.coroutines.Remove(c); continue; }
                object w = c.waitingFor;
                if (phase == null)
                {
                    if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) continue;
                    if (w is float && Time.time < (float)w) continue;
                    if (w is AsyncOperation && !((AsyncOperation)w).isDone) continue;
                    if (w is Coroutine && !((Coroutine)w).done) continue;
                }
                else if (w == null || w.GetType() != phase) continue;
                Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { errors.Add(e); Debug.LogError(e); c.done = true; break; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.waitingFor = y is WaitForSeconds ? (object)(Time.time + ((WaitForSeconds)y).seconds) : y;
                return;
            }
            c.done = true;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in pendingDestroy.Where(p => p.Value <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = obj as Component;
                if (c == null) { obj.destroyed = true; return; }
                Finish(c);
                c.go.components.Remove(c);
                return;
            }
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToList()) Finish(c);
            go.destroyed = true;
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            objects.Remove(go);
        }

        static void Finish(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.awoken && mb.enabled && mb.go.activeInHierarchy) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                foreach (Coroutine co in mb.coroutines) co.done = true;
            }
            pendingAwake.Remove(c);
            c.destroyed = true;
        }

        // Unity's Instantiate: copies a whole hierarchy with its components and their field values,
        // pointing references inside the copy at the copy.
        internal static Object Clone(Object original, Transform parent, bool place = false, Vector3 pos = default(Vector3), Quaternion rot = default(Quaternion))
        {
            // An original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, fails this cast and throws, while Unity's Instantiate copies it.
            GameObject srcGo = original as GameObject ?? ((Component)original).go;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copyGo = CopyTree(srcGo, map);
            foreach (object copy in map.Values.ToList()) Remap(copy, map);
            copyGo.name = srcGo.name + "(Clone)";
            copyGo.transform.parentTransform = null;
            if (place) { copyGo.transform.localPosition = pos; copyGo.transform.localRotation = rot; }
            if (parent != null) copyGo.transform.SetParent(parent, false);
            foreach (Transform t in copyGo.GetComponentsInChildren<Transform>(true))
            {
                t.go.sceneIndex = activeScene;
                objects.Add(t.go);
                foreach (Component c in t.go.components)
                {
                    if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
                    pendingAwake.Add(c);
                }
            }
            if (buildDepth == 0) FlushAwake();
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = (GameObject)src.CloneShallow();
            go.destroyed = false;
            go.isPrefab = false;
            go.components = new List<Component>();
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component cc = (Component)c.CloneShallow();
                cc.go = go;
                MonoBehaviour mb = cc as MonoBehaviour;
                if (mb != null)
                {
                    mb.awoken = mb.started = false;
                    mb.coroutines = new List<Coroutine>();
                    mb.invokes = new List<KeyValuePair<string, float>>();
                }
                go.components.Add(cc);
                map[c] = cc;
            }
            go.transform = (Transform)map[src.transform];
            go.transform.children = new List<Transform>();
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CopyTree(child.go, map);
                cg.transform.parentTransform = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static void Remap(object copy, Dictionary<object, object> map)
        {
            Func<object, object> remap = v => v != null && map.ContainsKey(v) ? map[v] : v;
            // CloneShallow has already copied every field, private and unserialized ones included,
            // and a field holding a plain serializable class instance is left pointing at the
            // original's instance. Unity's Instantiate copies only serialized fields and gives the
            // copy its own instances of such classes.
            for (Type t = copy.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(GameObject); t = t.BaseType)
            {
                if (t == typeof(Transform) || t == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy);
                    if (v is Object) f.SetValue(copy, remap(v));
                    else if (v is Array)
                    {
                        Array a = (Array)((Array)v).Clone();
                        for (int i = 0; i < a.Length; i++) a.SetValue(remap(a.GetValue(i)), i);
                        f.SetValue(copy, a);
                    }
                    else if (v is IList && v.GetType().IsGenericType)
                    {
                        IList l = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in (IList)v) l.Add(remap(e));
                        f.SetValue(copy, l);
                    }
                }
            }
            if (copy is Object) ((Object)copy).OnCloned(remap);
        }
    }
}
