// The host side of the engine stand-in (not Unity API): levels, prefabs, the frame loop, lifecycle messages, coroutines, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Runs a scripted imitation of Unity's player loop. Levels and prefabs are registered as
    /// builder delegates. Frame advances one fixed step, calling lifecycle messages by reflection.
    /// Coroutines, delayed destruction and Instantiate run on static lists, which Reset clears.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator it;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal int frame;
        internal float until;
        internal Coroutine waiter;
        internal bool late;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Engine
    {
        static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<List<GameObject>> builds = new List<List<GameObject>>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static List<Action> later = new List<Action>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static bool eofPhase;
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static int frameCount;
        internal static float time;

        public static string DataPath { get; set; } = ".";
        public static bool QuitRequested { get; set; }

        public static void RegisterLevel(int index, Action build) => levels[index] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabBuilders[path] = build;
        public static IEnumerable<GameObject> Roots => Live().Where(g => g.transform.parent == null).ToArray();
        internal static IEnumerable<GameObject> Live() => all.Where(g => !g.destroyed).ToArray();

        public static void LoadLevel(int index)
        {
            foreach (GameObject g in Roots) if (!g.keep) DestroyNow(g);
            if (!levels.TryGetValue(index, out Action build)) { Debug.LogError("LoadLevel: no level " + index); return; }
            Release(RunBuild(build));
        }

        /// <summary>
        /// Unlike Unity, FixedUpdate and OnGUI run exactly once per frame here. Coroutines waiting
        /// on null or WaitForSeconds also resume before Update, whereas Unity resumes them after
        /// Update and before LateUpdate.
        /// </summary>
        public static void Frame()
        {
            Input.Edge();
            var now = later; later = new List<Action>();
            foreach (Action a in now)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            foreach (AsyncOperation op in loads.ToArray()) op.Step();
            loads.RemoveAll(op => op.isDone);
            Each("FixedUpdate");
            coroutines.RemoveAll(c => c.done);
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && frameCount > c.frame && Ready(c)) Step(c);
            Each("Update");
            Each("LateUpdate");
            Each("OnGUI");
            eofPhase = true;
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.wait is WaitForEndOfFrame && !(c.late && c.frame == frameCount)) Step(c);
            eofPhase = false;
            // Queued destruction happens only here, after the end-of-frame coroutines have run.
            // Unity destroys objects after the current Update loop and before rendering, so in
            // Unity those coroutines would already find them gone.
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(mb => mb.destroyed);
            frameCount++;
            // Time advances by exactly 1/30 second per frame whatever the wall-clock time, unlike
            // Unity's measured time; after 45 frames, for example, time is 1.5.
            time = (float)(frameCount / 30.0);
        }

        public static void RunFor(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 30 - 1e-3);
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        public static void PressKey(KeyCode key) => Input.pending.Add(key);

        public static void Reset()
        {
            foreach (GameObject g in Roots) DestroyNow(g);
            all.Clear(); behaviours.Clear(); builds.Clear(); coroutines.Clear(); destroyQueue.Clear(); later.Clear(); loads.Clear();
            levels.Clear(); prefabBuilders.Clear(); assets.Clear();
            PlayerPrefs.prefs = null;
            Resources.told.Clear();
            Input.Clear();
            frameCount = 0; time = 0;
            // Unity seeds Random from an unpredictable value at startup; here every Reset restores
            // the same fixed seed, so runs repeat exactly.
            Random.rng = new System.Random(1234);
            QuitRequested = false;
        }

        internal static void Later(Action a) => later.Add(a);

        // ---- building: objects made while a builder runs wake up only when it returns
        internal static void Register(GameObject g)
        {
            all.Add(g);
            if (builds.Count > 0) { g.pending = true; builds[builds.Count - 1].Add(g); }
        }

        static List<GameObject> RunBuild(Action build)
        {
            var list = new List<GameObject>();
            builds.Add(list);
            try { build(); }
            finally { builds.RemoveAt(builds.Count - 1); }
            return list;
        }

        static void Release(List<GameObject> list)
        {
            if (builds.Count > 0) { builds[builds.Count - 1].AddRange(list); return; }
            foreach (GameObject g in list) g.pending = false;
            foreach (GameObject g in list)
                if (g.activeInHierarchy)
                    foreach (var mb in g.comps.OfType<MonoBehaviour>().ToArray()) Wake(mb);
        }

        internal static GameObject Template(Func<GameObject> build)
        {
            GameObject root = null;
            List<GameObject> made = RunBuild(() => root = build());
            if (root != null)
                foreach (var t in root.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.template = true;
                    t.gameObject.pending = false;
                    made.Remove(t.gameObject);
                    all.Remove(t.gameObject);
                }
            Release(made);
            return root;
        }

        internal static GameObject Prefab(string path)
        {
            if (!prefabBuilders.TryGetValue(path, out var build)) return null;
            if (!assets.TryGetValue("prefab:" + path, out Object o)) assets["prefab:" + path] = o = Template(build);
            return o as GameObject;
        }

        // ---- lifecycle
        static bool Live(GameObject g) => !g.pending && !g.template && !g.destroyed;

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                InitSerialized(mb, 0);
                if (Live(c.gameObject) && c.gameObject.activeInHierarchy) Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.live = true; Call(mb, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool before)
        {
            if (!Live(g) || before == g.activeInHierarchy) return;
            if (before) Deactivate(g); else Activate(g);
        }

        static void Activate(GameObject g)
        {
            foreach (var mb in g.comps.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && g.activeInHierarchy) Wake(mb);
            foreach (Transform c in g.transform) if (c.gameObject.active) Activate(c.gameObject);
        }

        static void Deactivate(GameObject g)
        {
            foreach (var mb in g.comps.OfType<MonoBehaviour>().ToArray()) { StopCoroutines(mb); Sleep(mb); }
            foreach (Transform c in g.transform) if (c.gameObject.active) Deactivate(c.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!Live(mb.gameObject) || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb); else Sleep(mb);
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                GameObject g = mb.gameObject;
                if (mb.destroyed || !mb.enabled || !mb.live || !g.activeInHierarchy) continue;
                if (!mb.started) { mb.started = true; Call(mb, "Start"); if (mb.destroyed || !mb.enabled || !g.activeInHierarchy) continue; }
                Call(mb, message);
            }
        }

        // ---- messages by name (private methods too), looked up once per type
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out MethodInfo m)) return m;
            var found = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition));
            m = found.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? found.FirstOrDefault();
            return methods[(type, name, withArg)] = m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy || owner.gameObject.pending)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { it = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        static bool Ready(Coroutine c) => c.wait switch
        {
            WaitForSeconds _ => time >= c.until - 1e-4f,
            WaitForEndOfFrame _ => false,
            Coroutine _ => false,
            WWW w => w.isDone,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.it.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                c.done = true;
                if (c.waiter != null) Step(c.waiter);
                return;
            }
            c.wait = c.it.Current;
            c.frame = frameCount;
            c.late = eofPhase;
            if (c.wait is WaitForSeconds ws) c.until = time + ws.seconds;
            if (c.wait is IEnumerator inner) c.wait = StartCoroutine(c.owner, inner);
            if (c.wait is Coroutine child) { if (child.done) c.wait = null; else child.waiter = c; }
        }

        // ---- destroy
        internal static void Destroy(Object o)
        {
            if (o is GameObject || o is Component) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
            else if ((object)o != null) o.destroyed = true;
        }

        static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (Live(g) && g.activeInHierarchy) Deactivate(g);
                Kill(g);
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of " + o.name);
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb) Gone(mb);
                c.destroyed = true;
                c.gameObject.comps.Remove(c);
            }
        }

        static void Kill(GameObject g)
        {
            foreach (Transform t in g.transform) Kill(t.gameObject);
            foreach (Component c in g.comps.ToArray()) { if (c is MonoBehaviour mb) Gone(mb); c.destroyed = true; }
            g.destroyed = true;
            all.Remove(g);
        }

        static void Gone(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            Sleep(mb);
            if (mb.awoken) Call(mb, "OnDestroy");
        }

        // ---- Instantiate: copy the object tree; references inside it point to the copies
        internal static Object Instantiate(Object original)
        {
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                List<GameObject> made = RunBuild(() =>
                {
                    Transform root = CopyTree(src.transform, null, map);
                    root.name = src.name + "(Clone)";
                    foreach (var pair in map.ToArray())
                        if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                });
                Release(made);
                return map[original];
            }
            if (original is Material mat) return new Material(mat) { name = mat.name + "(Clone)" };
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static Transform CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject s = src.gameObject, g = new GameObject(s.name) { tag = s.tag, active = s.active };
            Transform t = g.transform;
            map[s] = g; map[src] = t;
            t.SetParent(parent, false);
            t.localPosition = src.localPosition; t.localRotation = src.localRotation; t.localScale = src.localScale;
            foreach (Component c in s.comps)
                if (!(c is Transform) && !c.destroyed)
                {
                    var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    g.Attach(nc);
                    map[c] = nc;
                }
            foreach (Transform child in src) CopyTree(child, t, map);
            return t;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Fields copied by Instantiate: what Unity serializes, plus the engine stand-in's own private data.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && !typeof(IDictionary).IsAssignableFrom(f.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            // Past nesting depth 7 values are shared rather than copied, a lower cutoff than
            // Unity's serialization depth limit of 10.
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 7) return v;
            if (v is Array a)
            {
                Array b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return b;
            }
            if (v is IList && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(CopyValue(e, map, depth + 1));
                return l;
            }
            if (t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly)
            {
                object c = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, c, map, depth + 1);
                return c;
            }
            return v;
        }

        // Unity never leaves serialized fields null: strings "", arrays and lists empty, serializable classes made.
        static void InitSerialized(object o, int depth)
        {
            if (o.GetType().Assembly == typeof(Engine).Assembly || depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                Type t = f.FieldType;
                object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                    : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t)
                    : t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                        && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
                if (v == null) continue;
                if (!(v is string) && !(v is IEnumerable)) InitSerialized(v, depth + 1);
                f.SetValue(o, v);
            }
        }

        // ---- AddComponent(string): a type by name in the loaded assemblies
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                t = ts.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            return types[name] = t;
        }
    }
}
