// The stand-in engine's loop, for the host that plays the Unity player's part: the objects alive, the lifecycle
// messages called by name, frames of game time, coroutines and invokes, destruction at the end of a frame, scenes
// built by the host's builders, and serialized fields filled before Awake (what a scene would have held).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace StandIn
{
    public static class Engine
    {
        internal sealed class Invocation
        {
            public readonly string method;
            public float due;
            public readonly float rate;

            public Invocation(string method, float due, float rate)
            {
                this.method = method;
                this.due = due;
                this.rate = rate;
            }
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<string, (Action build, string name)> builders = new Dictionary<string, (Action, string)>();
        private static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<Component> deferred;
        private static bool building;
        private static readonly List<Type> filling = new List<Type>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static int sceneIds = 1;

        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        internal static Scene activeScene = new Scene("", 0);

        /// <summary>Where the game's files and PlayerPrefs are kept (Application.persistentDataPath).</summary>
        public static string DataPath = Path.GetFullPath("save");

        /// <summary>Where Resources.Load reads the data files (the build output's Resources folder).</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The host's log: what the outside services were asked to do, and the game's errors.</summary>
        public static TextWriter Log = TextWriter.Null;

        /// <summary>Debug.Log and Debug.LogWarning go to the log too when this is set.</summary>
        public static bool Verbose;

        /// <summary>The errors and exceptions the game logged, as Unity's console would show them.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>What the outside services (analytics, notifications, URLs, mail, store) were asked to do.</summary>
        public static readonly List<string> Records = new List<string>();

        public static float FrameTime = 0.05f;

        public static void Record(string what)
        {
            Records.Add(what);
            Log.WriteLine(what);
        }

        internal static void Error(string message)
        {
            Errors.Add(message);
            Log.WriteLine("error: " + message);
        }

        /// <summary>
        /// Forgets every object, scene and setting: a new start of the player, as a new process would be. The static
        /// state of the stand-ins and of the given assemblies (the game's) goes back to its first values.
        /// </summary>
        public static void Reset(params Assembly[] game)
        {
            foreach (GameObject go in objects.ToList())
                go.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            operations.Clear();
            deferred = null;
            activeScene = new Scene("", 0);
            Errors.Clear();
            Records.Clear();
            foreach (Assembly a in game.Prepend(typeof(Engine).Assembly))
                foreach (Type t in a.GetTypes())
                    if (t != typeof(Engine) && !t.IsGenericTypeDefinition && !t.ContainsGenericParameters)
                        ResetStatics(t);
        }

        private static readonly Dictionary<FieldInfo, (object value, bool empty)> firstValues = new Dictionary<FieldInfo, (object, bool)>();
        private static readonly Dictionary<FieldInfo, FieldInfo[]> firstEmptyInside = new Dictionary<FieldInfo, FieldInfo[]>();

        // The first call notes each static field's first value; later calls put it back (an empty collection anew; a
        // readonly object, such as an event hub, has the lists it held empty at first emptied again).
        private static void ResetStatics(Type t)
        {
            FieldInfo[] fields = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (fields.All(f => f.IsLiteral))
                return;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (FieldInfo f in fields)
            {
                if (f.IsLiteral)
                    continue;
                if (!firstValues.TryGetValue(f, out var noted))
                {
                    object value = f.GetValue(null);
                    firstValues[f] = (value, value is ICollection c && c.Count == 0 && value.GetType().GetConstructor(Type.EmptyTypes) != null);
                    if (f.IsInitOnly && value != null && !(value is ICollection) && !value.GetType().IsValueType)
                        firstEmptyInside[f] = value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .Where(i => i.GetValue(value) is ICollection ic && ic.Count == 0).ToArray();
                    continue;
                }
                object first = noted.value;
                bool emptyCollection = noted.empty;
                if (f.IsInitOnly)
                {
                    if (emptyCollection && f.GetValue(null) is IList list)
                        list.Clear();
                    else if (emptyCollection && f.GetValue(null) is IDictionary dict)
                        dict.Clear();
                    else if (firstEmptyInside.TryGetValue(f, out FieldInfo[] inside))
                        foreach (FieldInfo i in inside)
                            if (i.GetValue(first) is IList l)
                                l.Clear();
                            else if (i.GetValue(first) is IDictionary d)
                                d.Clear();
                }
                else
                {
                    f.SetValue(null, emptyCollection ? Activator.CreateInstance(first.GetType()) : first);
                }
            }
        }

        /// <summary>The host's builder of a scene, by the name or path the game loads it with.</summary>
        public static void RegisterScene(string name, Action builder, string sceneName = null)
        {
            builders[name] = (builder, sceneName ?? Path.GetFileName(name));
        }

        /// <summary>
        /// The host's builder of a prefab the code instantiates and never looks into (what the prefab file would have
        /// held): it fills the blank asset when Resources first loads it.
        /// </summary>
        public static void RegisterPrefab(string path, Action<GameObject> builder)
        {
            prefabs[path] = builder;
        }

        internal static void BuildPrefab(string path, GameObject asset)
        {
            if (prefabs.TryGetValue(path, out Action<GameObject> builder))
                builder(asset);
        }

        public static IEnumerable<GameObject> Roots
        {
            get { return objects.Where(o => !o.destroyed && !o.isAsset && o.transform.parent == null).ToList(); }
        }


        // ---- objects ----

        internal static void Register(GameObject go)
        {
            go.scene = activeScene;
            go.hostMade = building;
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
                yield break;
            yield return go;
            foreach (Transform c in go.transform.children.ToList())
                foreach (GameObject d in Walk(c.gameObject, includeInactive))
                    yield return d;
        }

        internal static IEnumerable<Component> FindComponents(Type type)
        {
            return objects.Where(o => !o.isAsset && o.activeInHierarchy).SelectMany(o => o.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).ToList();
        }

        internal static GameObject FindActive(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in objects.ToList())
            {
                if (go.isAsset || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!path.StartsWith("/") || t.parent == null))
                    return go;
            }
            return null;
        }

        private static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            { typeof(Renderer), typeof(SpriteRenderer) },
            { typeof(UnityEngine.UI.Graphic), typeof(UnityEngine.UI.Image) },
            { typeof(UnityEngine.UI.Selectable), typeof(UnityEngine.UI.Button) },
            { typeof(Collider2D), typeof(BoxCollider2D) },
        };

        internal static Type Concrete(Type type)
        {
            return concrete.TryGetValue(type, out Type t) ? t : type;
        }

        internal static bool CanCreate(Type type)
        {
            type = Concrete(type);
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type.GetConstructor(Type.EmptyTypes) != null;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset)
                return;
            if (deferred != null)
            {
                deferred.Add(c);
                return;
            }
            FillFields(c);
            Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c is Behaviour b)
            {
                if (!behaviours.Contains(b))
                    behaviours.Add(b);
                Refresh(b);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.isAsset || deferred != null)
                return;
            foreach (GameObject d in Walk(go, true).ToList())
                foreach (Component c in d.components.ToList())
                    if (c is Behaviour b && behaviours.Contains(b))
                        Refresh(b);
        }

        internal static void Refresh(Behaviour b)
        {
            if (b.gameObject.isAsset || !behaviours.Contains(b))
                return;
            bool live = !b.destroyed && b.gameObject.activeInHierarchy;
            if (live && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                live = !b.destroyed && b.gameObject.activeInHierarchy;
            }
            bool on = live && b.enabled;
            if (on && !b.isOn)
            {
                b.isOn = true;
                Send(b, "OnEnable");
            }
            else if (!on && b.isOn)
            {
                b.isOn = false;
                Send(b, "OnDisable");
            }
            if (!b.gameObject.activeInHierarchy && b is MonoBehaviour m)
                foreach (Coroutine co in m.coroutines.ToList())
                    co.Stop();
        }

        private static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            MethodInfo mi = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethod);
            methods[(type, name)] = mi;
            return mi;
        }


        /// <summary>Calls a message on a component by name, as Unity does; an exception is logged, not thrown.</summary>
        public static object Send(Component c, string message, params object[] args)
        {
            MethodInfo mi = Method(c.GetType(), message);
            if (mi == null)
                return null;
            try
            {
                object[] a = mi.GetParameters().Length == 0 ? null : args;
                object result = mi.Invoke(c, a);
                if (result is IEnumerator routine && c is MonoBehaviour m)
                    m.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Exception(e.InnerException);
                return null;
            }
        }

        internal static object Call(MonoBehaviour m, string name)
        {
            MethodInfo mi = Method(m.GetType(), name);
            if (mi == null)
            {
                Error("Trying to Invoke method: " + m.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            try
            {
                return mi.Invoke(m, null);
            }
            catch (TargetInvocationException e)
            {
                Exception(e.InnerException);
                return null;
            }
        }

        internal static void Exception(Exception e)
        {
            Error(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Sends a message to every live behaviour (OnApplicationPause, OnApplicationFocus, ...).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToList())
                if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy)
                    Send(b, message, args);
        }

        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            Broadcast("OnApplicationFocus", !paused);
        }

        public static void ApplicationQuit()
        {
            Broadcast("OnApplicationQuit");
        }

        // ---- serialized fields ----

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        yield return f;
        }

        internal static void FillFields(Component c)
        {
            if (!(c is MonoBehaviour) || c.GetType().Assembly == typeof(Engine).Assembly || filling.Count > 6)
                return;
            filling.Add(c.GetType());
            try
            {
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    // Unity's serializer never leaves a serialized field of a serializable class, array or list null.
                    if (!typeof(Object).IsAssignableFrom(ft) && Serializable(ft))
                    {
                        if (f.GetValue(c) == null)
                            f.SetValue(c, Blank(ft, 0));
                        continue;
                    }
                    bool isComponent = typeof(Component).IsAssignableFrom(ft) || ft.IsInterface;
                    if (!isComponent && ft != typeof(GameObject))
                        continue;
                    object current = f.GetValue(c);
                    if (current is Object o ? o != null : current != null)
                        continue;
                    // Unity never fills a reference field by itself: the field holds what the
                    // scene saved, or null. Here a null component, interface or GameObject field
                    // takes the first host-made scene object of its type (for the game's types or
                    // Camera), else, while a component of that type is being filled, one found on
                    // a parent, else the child that transform.Find gives for the field's name.
                    object value = null;
                    if (ft != typeof(GameObject) && ft != typeof(Transform) && ft != typeof(RectTransform))
                        value = SceneObject(ft) ?? Ancestor(c, ft);
                    if (value == null && !ft.IsInterface)
                    {
                        Transform child = c.transform.Find(f.Name);
                        if (ft == typeof(GameObject))
                            value = child.gameObject;
                        else if (typeof(Transform).IsAssignableFrom(ft))
                            value = child;
                        else if (CanCreate(ft) && !filling.Contains(ft))
                            value = child.gameObject.GetOrAdd(ft);
                    }
                    if (value != null)
                        f.SetValue(c, value);
                }
            }
            finally
            {
                filling.RemoveAt(filling.Count - 1);
            }
        }

        // A field of one of the game's own types (or a camera) takes the scene's object of that type; a field of an
        // engine type such as Button or Text belongs to its own object and gets a child of its own.
        // Wakes what a scene or a clone brought, in the order it was made; the components that filling a field made
        // wake just after the one whose field they fill, as parts of it.
        private static void WakeAll(List<Component> made)
        {
            var order = new List<Component>();
            deferred = new List<Component>();
            try
            {
                Settle(made, order);
            }
            finally
            {
                deferred = null;
            }
            foreach (Component c in order)
                Wake(c);
        }

        private static void Settle(List<Component> components, List<Component> order)
        {
            foreach (Component c in components)
            {
                List<Component> saved = deferred;
                deferred = new List<Component>();
                FillFields(c);
                List<Component> parts = deferred;
                deferred = saved;
                order.Add(c);
                filling.Add(c.GetType());
                try
                {
                    Settle(parts, order);
                }
                finally
                {
                    filling.RemoveAt(filling.Count - 1);
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return SerializableElement(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool SerializableElement(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Namespace == "UnityEngine" && t.IsValueType || (t.IsValueType || t.IsClass) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        // The blank value Unity's serializer gives a serialized field: an empty array or list, or an instance whose
        // own serialized fields are blank in turn (to Unity's depth of seven).
        private static object Blank(Type t, int depth)
        {
            if (t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType)
                return Activator.CreateInstance(t);
            object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            if (depth < 7)
            {
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                {
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)))
                            continue;
                        if (f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType) && Serializable(f.FieldType))
                            f.SetValue(o, Blank(f.FieldType, depth + 1));
                    }
                }
            }
            return o;
        }

        private static Component SceneObject(Type type)
        {
            if (type.Assembly == typeof(Engine).Assembly && type != typeof(Camera))
                return null;
            foreach (GameObject go in objects)
                if (go.hostMade && !go.destroyed && !go.isAsset)
                    foreach (Component c in go.components)
                        if (!c.destroyed && type.IsInstanceOfType(c) && !(c is Transform))
                            return c;
            return null;
        }

        private static Component Ancestor(Component c, Type type)
        {
            if (!filling.Any(type.IsAssignableFrom))
                return null;
            for (Transform t = c.transform.parent; t != null; t = t.parent)
            {
                Component found = t.gameObject.Existing(type);
                if (found != null)
                    return found;
            }
            return null;
        }

        // ---- frames ----

        /// <summary>Runs one frame of game time: Start, Update, coroutines, invokes, LateUpdate, OnGUI, destruction.</summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            RunStarts();
            // FixedUpdate runs exactly once per frame here, just before Update, whereas Unity runs
            // it on its fixed timestep, so zero, one or several times in a frame.
            foreach (Behaviour b in Live())
                Send(b, "FixedUpdate");
            foreach (Behaviour b in Live())
                Send(b, "Update");
            Input.FrameDone();
            foreach (Behaviour b in behaviours.ToList())
            {
                if (b is MonoBehaviour m && !m.destroyed && m.awoken && m.gameObject.activeInHierarchy)
                {
                    foreach (Coroutine co in m.coroutines.ToList())
                        co.Tick();
                    RunInvokes(m);
                }
            }
            foreach (Behaviour b in Live())
                Send(b, "LateUpdate");
            GUI.lastLabel = null;
            // OnGUI is sent once per frame here, whereas Unity calls it once per GUI event,
            // usually several times a frame.
            foreach (Behaviour b in Live())
                Send(b, "OnGUI");
            // Every pending operation completes at the end of the frame it was queued in, all at
            // once, whereas Unity's asynchronous operations may take several frames.
            foreach (AsyncOperation op in operations.ToList())
            {
                operations.Remove(op);
                op.Complete();
            }
            FlushDestroyed();
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < n; i++)
                Frame(FrameTime);
        }

        private static List<Behaviour> Live()
        {
            return behaviours.Where(b => b.isOn && !b.destroyed && b.started).ToList();
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<Behaviour> pending = behaviours.Where(b => b.isOn && !b.started && !b.destroyed).ToList();
                if (pending.Count == 0)
                    return;
                foreach (Behaviour b in pending)
                {
                    if (b.started || !b.isOn)
                        continue;
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        private static void RunInvokes(MonoBehaviour m)
        {
            foreach (Invocation inv in m.invocations.ToList())
            {
                if (inv.due > Time.time + 1e-4f || !m.invocations.Contains(inv))
                    continue;
                if (inv.rate > 0)
                    inv.due += Math.Max(inv.rate, 0.0001f);
                else
                    m.invocations.Remove(inv);
                Call(m, inv.method);
                if (m.destroyed)
                    return;
            }
        }

        internal static void Pending(AsyncOperation op)
        {
            operations.Add(op);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
                destroyQueue.Add((obj, Time.time + t));
        }

        /// <summary>Destroys what was queued and is due (the end of a frame).</summary>
        public static void FlushDestroyed()
        {
            foreach (var item in destroyQueue.ToList())
            {
                if (item.due > Time.time + 1e-4f)
                    continue;
                destroyQueue.Remove(item);
                DestroyNow(item.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform c in go.transform.children.ToList())
                    DestroyNow(c.gameObject);
                foreach (Component c in go.components.ToList())
                    if (!(c is Transform))
                        DestroyComponent(c);
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.isOn)
                {
                    b.isOn = false;
                    Send(b, "OnDisable");
                }
                if (b.awoken)
                    Send(b, "OnDestroy");
                if (b is MonoBehaviour m)
                {
                    foreach (Coroutine co in m.coroutines.ToList())
                        co.Stop();
                    m.invocations.Clear();
                }
                behaviours.Remove(b);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Any other Object, a ScriptableObject for one, comes back as the same instance with
            // nothing copied, whereas Unity's Instantiate returns a new copy of it.
            if (source == null)
                return original;
            var map = new Dictionary<Object, Object>();
            bool outer = deferred == null;
            deferred = deferred ?? new List<Component>();
            GameObject copy = CopyTree(source, map);
            if (parent != null)
                copy.transform.SetParent(parent, false);
            else
            {
                copy.scene = activeScene;
                copy.isAsset = false;
            }
            if (position.HasValue)
                copy.transform.position = position.Value;
            // The rotation is set as the local rotation here, whereas Unity's Instantiate takes it
            // in world space, so the two differ under a rotated parent.
            if (rotation.HasValue)
                copy.transform.localRotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            foreach (GameObject go in Walk(copy, true))
            {
                go.isAsset = parent != null && parent.gameObject.isAsset;
                go.scene = copy.scene;
                go.hostMade = source.hostMade && !outer;
            }
            if (outer)
            {
                List<Component> made = deferred;
                deferred = null;
                if (!copy.isAsset)
                    WakeAll(made);
            }
            if (original is GameObject)
                return copy;
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name.EndsWith("(Clone)") || source.transform.parent != null ? source.name : source.name + "(Clone)");
            go.tag = source.tag;
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localRotation = source.transform.localRotation;
            if (source.transform is RectTransform sr && go.transform is RectTransform dr)
            {
                dr.anchoredPosition = sr.anchoredPosition;
                dr.sizeDelta = sr.sizeDelta;
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.Attach(go);
                go.components.Add(n);
                map[c] = n;
                deferred.Add(n);
            }
            foreach (Transform child in source.transform.children.ToList())
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
                return mapped;
            return value;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb && to is Behaviour tb)
                tb.enabled = fb.enabled;
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || t.Assembly == typeof(Engine).Assembly && t.Namespace == "UnityEngine")
                        continue;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        continue;
                    object v = f.GetValue(from);
                    if (v is Array a)
                    {
                        Array c = (Array)a.Clone();
                        for (int i = 0; i < c.Length; i++)
                            c.SetValue(Remap(c.GetValue(i), map), i);
                        v = c;
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        IList c = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object item in list)
                            c.Add(Remap(item, map));
                        v = c;
                    }
                    f.SetValue(to, Remap(v, map));
                }
            }
            CopyUnityState(from, to);
        }

        private static void CopyUnityState(Component from, Component to)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.Assembly != typeof(Engine).Assembly || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                    continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly)
                        f.SetValue(to, f.GetValue(from));
            }
        }

        // ---- scenes ----

        internal static Scene Load(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out var builder) && !builders.TryGetValue(Path.GetFileName(name), out builder))
            {
                Error("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return default(Scene);
            }
            Scene scene = new Scene(builder.name, sceneIds++);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in Roots)
                    if (root.scene.handle != DontDestroyScene.handle)
                        DestroyNow(root);
            }
            Scene previous = activeScene;
            activeScene = scene;
            // The scene is built, its objects are woken and the loaded notice is raised before
            // this returns, whereas Unity's SceneManager.LoadScene only finishes the load on the
            // next frame.
            deferred = new List<Component>();
            building = true;
            try
            {
                builder.build();
            }
            finally
            {
                building = false;
                List<Component> made = deferred;
                deferred = null;
                WakeAll(made);
            }
            if (mode == LoadSceneMode.Additive)
                activeScene = previous;
            SceneManager.RaiseLoaded(scene, mode);
            return scene;
        }

        internal static void Unload(string name)
        {
            string n = Path.GetFileName(name);
            foreach (GameObject root in Roots)
                if (root.scene.name == n)
                    DestroyNow(root);
        }
    }
}
