// Stand-in for Unity's player loop (UnityEngine is a whole engine and is not rebuilt here). The host
// (example/ and the tests) registers scenes, boots one, sets input and runs frames through this class;
// none of its members is Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        internal class Pending { public MonoBehaviour owner; public string method; public float due; }
        internal class Routine
        {
            public MonoBehaviour owner; public IEnumerator body;
            public float due; public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, bool>> loads = new List<KeyValuePair<string, bool>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static List<GameObject> building;
        static string dataPath, persistentDataPath;

        static string sceneBeingBuilt;
        /// <summary>Names of the scenes that have objects standing, persistent ones left out.</summary>
        public static IList<string> Scenes
        {
            get {
                List<string> names = new List<string>();
                foreach (GameObject go in objects)
                    if (go.transform.parent == null && !go.persistent && !go.destroyed && !names.Contains(go.scene)) names.Add(go.scene);
                return names.AsReadOnly();
            }
        }
        /// <summary>Every live scene object, active or not, in creation order.</summary>
        public static IList<GameObject> Objects { get { return objects.FindAll(go => !go.destroyed).AsReadOnly(); } }

        public static string DataPath
        {
            get { return dataPath ?? (dataPath = FindSourceFolder()); }
            set { dataPath = value; }
        }
        public static string PersistentDataPath
        {
            get { return persistentDataPath ?? (persistentDataPath = Path.Combine(Path.GetTempPath(), "block-puzzle-save")); }
            set { persistentDataPath = value; PlayerPrefs.Forget(); }
        }

        static string FindSourceFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return Path.Combine(d.FullName, "src");
            return Path.Combine(Directory.GetCurrentDirectory(), "src");
        }

        public static void AddScene(string name, Action build) { sceneBuilders[name] = build; }
        public static void Boot(string scene) { Load(scene, false); }
        public static void PressKey(KeyCode key) { Input.next.keys.Add(key); }
        public static void PressMouse(Vector3 screenPosition) { Input.next.mouseDown = true; Input.next.mouse = screenPosition; }
        public static void SetTouches(params Touch[] touches) { Input.next.touches = touches; }

        /// <summary>Takes the object and its children out of the scene until Instantiate copies it in.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            RemoveTree(go);
            return go;
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += Time.unscaledDeltaTime) Frame();
        }

        /// <summary>Destroys everything, persistent objects too, and starts time and input again.</summary>
        public static void Clear()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); destroyQueue.Clear(); invokes.Clear(); routines.Clear(); loads.Clear();
            Time.Restart();
            Input.current = new Input.State(); Input.next = new Input.State();
            PlayerPrefs.Forget();
        }

        /// <summary>
        /// Only Start, Update, due Invoke calls, coroutines and LateUpdate run in this frame.
        /// Unlike Unity's player loop, there is no FixedUpdate, physics, OnGUI or rendering step.
        /// </summary>
        public static void Frame()
        {
            Input.current = Input.next;
            Input.next = new Input.State();
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy && go.Live)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && c.awoken && !c.destroyed) live.Add((MonoBehaviour)c);
            foreach (MonoBehaviour b in live)
                if (!b.started && Runs(b)) { b.started = true; Call(b, "Start", null, false); }
            foreach (MonoBehaviour b in live) if (Runs(b)) Call(b, "Update", null, false);
            foreach (Pending p in invokes.ToArray())
                if (p.due <= Time.time + 0.00001f && invokes.Remove(p) && p.owner != null) Call(p.owner, p.method, null, false);
            foreach (Routine r in routines.ToArray())
                if (routines.Contains(r) && r.frame < Time.frameCount && r.due <= Time.time + 0.00001f) Step(r);
            foreach (MonoBehaviour b in live) if (Runs(b)) Call(b, "LateUpdate", null, false);
            EndOfFrame();
            Time.Advance();
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0 || loads.Count > 0) {
                while (destroyQueue.Count > 0) {
                    Object o = destroyQueue[0];
                    destroyQueue.RemoveAt(0);
                    if (o.destroyed) continue;
                    if (o is GameObject) DestroyTree((GameObject)o, true);
                    else if (o is Component && !(o is Transform)) DestroyComponent((Component)o);
                }
                if (loads.Count > 0) {
                    KeyValuePair<string, bool> load = loads[0];
                    loads.RemoveAt(0);
                    Load(load.Key, load.Value);
                }
            }
        }

        internal static void RequestLoad(string scene, bool additive) { loads.Add(new KeyValuePair<string, bool>(scene, additive)); }

        static void Load(string scene, bool additive)
        {
            Action build;
            if (!sceneBuilders.TryGetValue(scene, out build)) {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (!additive) {
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parent == null && !go.persistent && !go.destroyed) DestroyTree(go, true);
                Application.loadedLevelName = scene;
            }
            sceneBeingBuilt = scene;
            // Scene objects get Awake only once the whole scene stands.
            List<GameObject> made = building = new List<GameObject>();
            try { build(); } finally { building = null; sceneBeingBuilt = null; }
            foreach (GameObject go in made) go.waitsForScene = false;
            foreach (GameObject go in made)
                if (go.activeInHierarchy && go.Live) foreach (Component c in go.components.ToArray()) if (!c.awoken) Wake(c);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.scene = sceneBeingBuilt ?? Application.loadedLevelName;
            if (building != null) { go.waitsForScene = true; building.Add(go); }
        }

        static void RemoveTree(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform.children) RemoveTree(child.gameObject);
        }

        static void DestroyTree(GameObject go, bool detach)
        {
            if (detach && go.activeInHierarchy && go.Live) Disable(go);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject, false);
            foreach (Component c in go.components.ToArray()) {
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy", null, false);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            Forget(go);
            if (detach && go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour && c.awoken) {
                if (((MonoBehaviour)c).enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable", null, false);
                Call(c, "OnDestroy", null, false);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            invokes.RemoveAll(p => ReferenceEquals(p.owner, c));
            routines.RemoveAll(r => ReferenceEquals(r.owner, c));
        }

        static void Forget(GameObject go)
        {
            invokes.RemoveAll(p => ReferenceEquals(p.owner.gameObject, go));
            routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, go));
        }

        /// <summary>Awake, then OnEnable when enabled: the first time a component is live and active.</summary>
        internal static void Wake(Component c)
        {
            c.awoken = true;
            if (!(c is MonoBehaviour)) { c.OnHostEnable(); return; }
            Call(c, "Awake", null, false);
            if (((MonoBehaviour)c).enabled && !c.destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable", null, false);
        }

        internal static void Enable(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) {
                if (!c.awoken) Wake(c);
                else if (!(c is MonoBehaviour)) c.OnHostEnable();
                else if (((MonoBehaviour)c).enabled) Call(c, "OnEnable", null, false);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Enable(child.gameObject);
        }

        internal static void Disable(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && c.awoken && ((MonoBehaviour)c).enabled) Call(c, "OnDisable", null, false);
            routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, go));
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Disable(child.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            // The most derived declaration wins, public or private, as Unity's messages do; a message
            // with a value also reaches a method that takes none.
            for (Type t = type; t != null && found == null; t = t.BaseType) {
                int best = 0;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    int required = Array.FindAll(ps, p => !p.IsOptional).Length, score = 0;
                    if (args == 1) score = ps.Length >= 1 && required <= 1 ? 2 : ps.Length == 0 ? 1 : 0;
                    else if (required == 0) score = ps.Length == 0 ? 2 : 1;
                    if (score > best) { best = score; found = m; }
                }
            }
            return methods[key] = found;
        }

        /// <summary>Calls a message by name; an exception in it is logged and the frame goes on.</summary>
        internal static bool Call(Component target, string name, object value, bool withValue)
        {
            MethodInfo m = FindMethod(target.GetType(), name, withValue && value != null ? 1 : 0);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) {
                if (i == 0 && withValue && value != null) args[0] = Convert(value, ps[0].ParameterType);
                else args[i] = ps[i].IsOptional ? ps[i].DefaultValue : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
            }
            try {
                object result = m.Invoke(target, args);
                // Any message whose method returns IEnumerator is started as a coroutine, Awake
                // and Update included. Unity allows this for Start but not for Awake, Update or
                // LateUpdate.
                if (result is IEnumerator && m.ReturnType == typeof(IEnumerator) && target is MonoBehaviour)
                    StartRoutine((MonoBehaviour)target, (IEnumerator)result);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + target.GetType().Name + "." + name + ")\n" + e.InnerException.StackTrace);
            }
            return true;
        }

        static object Convert(object value, Type type)
        {
            if (type.IsInstanceOfType(value)) return value;
            try { return System.Convert.ChangeType(value, type); } catch (Exception) { return value; }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + " (coroutine of " + r.owner.GetType().Name + ")\n" + e.StackTrace); more = false; }
            if (!more) { routines.Remove(r); return; }
            object y = r.body.Current;
            r.frame = Time.frameCount;
            r.due = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0;
        }

        /// <summary>Instantiate: a deep copy of the object tree; references inside it point at the copy.</summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new SameObject());
            List<GameObject> made = new List<GameObject>();
            GameObject copy = CopyTree(source, null, map, made);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map) {
                Component from = pair.Key as Component;
                if (from == null || from is Transform) continue;
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized) f.SetValue(pair.Value, Remap(f.GetValue(from), map));
                ((Component)pair.Value).OnHostCloned(from);
            }
            foreach (GameObject go in made) { go.waitsForScene = false; Register(go); }
            if (building == null)
                foreach (GameObject go in made)
                    if (go.activeInHierarchy && go.Live) foreach (Component c in go.components.ToArray()) if (!c.awoken) Wake(c);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, active = source.active, waitsForScene = true };
            made.Add(copy);
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) { copy.transform.SetParent(parent, false); }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components) {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map, made);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if ((object)o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : value; }
            if (value is Array) {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList && value.GetType().IsGenericType) {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            return value;
        }

        class SameObject : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return o.GetInstanceID(); }
        }
    }
}
