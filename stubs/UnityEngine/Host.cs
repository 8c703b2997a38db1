// Stand-in for the Unity player and editor loop: the scene's objects, the lifecycle messages sent by
// reflection, frames, coroutines, deferred destroy, Instantiate's copy, edit and play mode, the
// gizmo pass. Tests and the example drive the components through this host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: InternalsVisibleTo("UnityEditor")]   // as Unity's engine opens its internals to the editor (tag list)

namespace UnityStandIn
{
    public static partial class Host
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly string[] s_BuiltinTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
        internal static readonly HashSet<string> tags = new HashSet<string>(s_BuiltinTags);

        /// <summary>Everything logged through Debug, in order.</summary>
        public static readonly List<(LogType type, string message)> Logs = new List<(LogType, string)>();
        /// <summary>Scenes in the build settings, by name; SceneManager.LoadScene accepts only these.</summary>
        public static readonly List<string> BuildScenes = new List<string>();
        /// <summary>Scenes that SceneManager.LoadScene was asked to load, in order.</summary>
        public static readonly List<string> LoadedScenes = new List<string>();
        /// <summary>Set once Application.Quit is called.</summary>
        public static bool QuitRequested { get; internal set; }

        static partial void InputReset();
        static partial void InputBeginFrame();
        static partial void InputEndFrame();
        static partial void PhysicsReset();
        static partial void PhysicsStep();
        static partial void RenderReset();
        static partial void RenderFrame();
        static partial void AudioReset();
        static partial void AudioStep();
        static partial void UIReset();

        /// <summary>A new, empty scene in edit mode: objects, time, input, settings and logs cleared.</summary>
        public static void NewScene()
        {
            s_Objects.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); Logs.Clear();
            BuildScenes.Clear(); LoadedScenes.Clear(); QuitRequested = false;
            tags.Clear(); tags.UnionWith(s_BuiltinTags);
            Application.isPlaying = false;
            Time.ResetClock();
            InputReset(); PhysicsReset(); RenderReset(); AudioReset(); UIReset();
        }

        public static void AddTag(string tag) => tags.Add(tag);

        /// <summary>The project's folder (the one holding the solution), where its shipped assets lie; null when not found.</summary>
        internal static System.IO.DirectoryInfo ProjectFolder()
        {
            var dir = new System.IO.DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !System.IO.File.Exists(System.IO.Path.Combine(dir.FullName, "LanroBex.sln"))) dir = dir.Parent;
            return dir;
        }

        /// <summary>Enters play mode: every component wakes anew (Awake, OnEnable; Start before its first Update).</summary>
        public static void EnterPlayMode()
        {
            foreach (var c in AllComponents())
            {
                if (c.m_EnableCalled) Send(c, "OnDisable");
                c.m_Awoken = c.m_EnableCalled = c.m_Started = c.m_StartPending = false;
                if (c is MonoBehaviour && !IsEngine(c.GetType())) ReloadState(c);
            }
            s_Coroutines.Clear();
            Application.isPlaying = true;
            Time.ResetClock();
            foreach (var go in Roots()) RefreshTree(go);
        }

        /// <summary>As the scene reload on entering play mode: what is not serialized starts from its defaults.</summary>
        static void ReloadState(Component c)
        {
            var fresh = Activator.CreateInstance(c.GetType(), true);
            for (var t = c.GetType(); !IsEngine(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(NonSerializedAttribute)))
                        f.SetValue(c, f.GetValue(fresh));
        }

        /// <summary>Plays one frame of the given length (seconds, unscaled).</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            InputBeginFrame();
            foreach (var c in Ordered())
                if (c.m_StartPending && c.m_EnableCalled)
                {
                    c.m_StartPending = false; c.m_Started = true;
                    if (Send(c, "Start") is IEnumerator routine) Host.StartCoroutine((MonoBehaviour)c, routine);
                }
            // No FixedUpdate is sent, and the trigger pass runs once per frame, whereas Unity runs
            // physics and FixedUpdate on its fixed timestep, which can be zero or several times in
            // one frame.
            PhysicsStep();
            foreach (var c in Ordered()) if (c.m_Started && c.m_EnableCalled) Send(c, "Update");
            StepCoroutines();
            // Unity would also send OnGUI to scripts during the frame, which this loop never
            // calls.
            foreach (var c in Ordered()) if (c.m_Started && c.m_EnableCalled) Send(c, "LateUpdate");
            AudioStep();
            RenderFrame();
            // Objects queued by Destroy are removed here, after RenderFrame, so camera callbacks
            // still see them; Unity destroys them after the Update loop but before rendering.
            foreach (var d in s_DestroyQueue.ToArray()) d.DestroyNow();
            s_DestroyQueue.Clear();
            InputEndFrame();
        }
        public static void Frames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) Frame(deltaTime); }
        /// <summary>Plays frames of deltaTime until the given number of seconds has passed.</summary>
        public static void PlayFor(float seconds, float deltaTime = 1f / 60f) => Frames(Mathf.CeilToInt(seconds / deltaTime - 1e-4f), deltaTime);

        /// <summary>The editor's notice that a value changed in the inspector.</summary>
        public static void Validate(Object target) => Send(target, "OnValidate");

        /// <summary>Picks an item of the component's context menu (the methods marked [ContextMenu]).</summary>
        public static void ContextMenu(Object target, string item)
            => Send(target, target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.GetCustomAttribute<UnityEngine.ContextMenu>()?.menuItem == item).Name);

        /// <summary>The scene view's gizmo pass, disabled scripts included: OnDrawGizmos for all, OnDrawGizmosSelected under the selection.</summary>
        public static void DrawGizmos(GameObject selected = null)
        {
            Gizmos.Clear();
            foreach (var c in Ordered().Where(c => c is MonoBehaviour && c.gameObject.activeInHierarchy))
            {
                Gizmos.matrix = Matrix4x4.identity; Gizmos.color = Color.white;
                Send(c, "OnDrawGizmos");
                if (selected != null && c.transform.IsChildOf(selected.transform))
                {
                    Gizmos.matrix = Matrix4x4.identity; Gizmos.color = Color.white;
                    Send(c, "OnDrawGizmosSelected");
                }
            }
        }

        // ---- Scene ------------------------------------------------------------------------------
        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static void Unregister(GameObject go) => s_Objects.Remove(go);
        internal static IEnumerable<GameObject> AllGameObjects() => s_Objects.ToArray();
        static IEnumerable<GameObject> Roots() => s_Objects.Where(g => g.transform.parent == null).ToArray();
        static IEnumerable<Component> AllComponents() => s_Objects.SelectMany(g => g.m_Components).ToArray();
        static int Order(Type t) => t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
        /// <summary>
        /// Scripts with equal execution order run by instance ID here, whereas Unity does not
        /// specify an order among them.
        /// </summary>
        static IEnumerable<Component> Ordered() => AllComponents().OrderBy(c => Order(c.GetType())).ThenBy(c => c.m_InstanceID).ToArray();

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
            => s_Objects.Where(g => includeInactive || g.activeInHierarchy)
                        .SelectMany(g => g.m_Components.Where(type.IsInstanceOfType))
                        .ToArray();

        static bool Runs(Component c) => c is MonoBehaviour && (Application.isPlaying
            || c.GetType().IsDefined(typeof(ExecuteAlways), true) || c.GetType().IsDefined(typeof(ExecuteInEditMode), true));

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.transform)) return go.transform;
                var old = go.transform;
                var t = (Transform)Activator.CreateInstance(type, true);
                t.m_GameObject = go;
                t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
                var p = old.parent;
                old.SetParentInternal(null, false);
                t.SetParentInternal(p, false);
                foreach (var child in old.m_Children.ToArray()) { child.SetParentInternal(t, false); }
                go.m_Components[0] = t;
                old.m_Destroyed = true;
                return t;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError($"Can't add component '{type.Name}' to {go.name} because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            var c = (Component)Activator.CreateInstance(type, true);
            InitSerialized(c, 0);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!Application.isPlaying) Send(c, "Reset");
            Refresh(c);
            return c;
        }

        /// <summary>As Unity's serializer leaves a new object: no null string, array, list or serializable class in its serialized fields.</summary>
        internal static void InitSerialized(object o, int depth)
        {
            if (depth > 7) return;
            for (var t = o.GetType(); t != null && !IsEngine(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(o);
                    if (v == null)
                    {
                        if (ft == typeof(string)) v = "";
                        else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                        else if (!ft.IsAbstract && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null) v = Activator.CreateInstance(ft, true);
                        else continue;
                        f.SetValue(o, v);
                    }
                    if (!ft.IsValueType && ft.IsDefined(typeof(SerializableAttribute), false) && v is not Object) InitSerialized(v, depth + 1);
                }
        }

        // ---- Lifecycle --------------------------------------------------------------------------
        internal static void Refresh(Component c)
        {
            if (c.m_Destroyed || !Runs(c)) return;
            bool active = c.gameObject.activeInHierarchy;
            if (active && !c.m_Awoken) { c.m_Awoken = true; Send(c, "Awake"); }
            if (c.m_Destroyed) return;
            active = c.gameObject.activeInHierarchy;
            bool enable = active && (c is not Behaviour b || b.enabled);
            if (enable && !c.m_EnableCalled)
            {
                c.m_EnableCalled = true;
                if (!c.m_Started) c.m_StartPending = true;
                Send(c, "OnEnable");
            }
            else if (!enable && c.m_EnableCalled) { c.m_EnableCalled = false; Send(c, "OnDisable"); }
            if (!active) StopCoroutines(c as MonoBehaviour, _ => true);
        }
        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) Refresh(c);
            foreach (var child in go.transform.m_Children.ToArray()) RefreshTree(child.gameObject);
        }
        internal static void TearDown(Component c)
        {
            if (c.m_EnableCalled) { c.m_EnableCalled = false; Send(c, "OnDisable"); }
            if (c.m_Awoken) { c.m_Awoken = false; Send(c, "OnDestroy"); }
            c.m_StartPending = false;
            StopCoroutines(c as MonoBehaviour, _ => true);
        }
        internal static void TearDownTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) TearDown(c);
            foreach (var child in go.transform.m_Children.ToArray()) TearDownTree(child.gameObject);
        }
        internal static void SendTree(GameObject go, string message)
        {
            foreach (var c in go.m_Components.ToArray()) if (c.m_Awoken) Send(c, message);
            foreach (var child in go.transform.m_Children.ToArray()) SendTree(child.gameObject, message);
        }
        internal static void QueueDestroy(Object obj) => s_DestroyQueue.Add(obj);

        /// <summary>Calls a message method by name on the target, whatever its access, as Unity does.</summary>
        internal static object Send(Object target, string message, params object[] args)
        {
            var type = target.GetType();
            if (!s_Methods.TryGetValue((type, message, args.Length), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                s_Methods[(type, message, args.Length)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); return null; }
        }

        // ---- Coroutines -------------------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_SteppedFrame = Time.frameCount;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, c.m_Owner); more = false; }
            if (c.m_Done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            // Only WaitForSeconds, a nested IEnumerator and a Coroutine are waited on; any other
            // yielded value resumes after the next Update like yield null, whereas in Unity
            // WaitForEndOfFrame resumes at the end of the current frame and WaitForFixedUpdate
            // after the next fixed step.
            if (y is WaitForSeconds w) { float at = Time.time + w.m_Seconds; c.m_Wait = (Func<bool>)(() => Time.time >= at); }
            else c.m_Wait = y is IEnumerator nested ? StartCoroutine(c.m_Owner, nested) : y as Coroutine;
            if (c.m_Wait is Coroutine child && child.m_Done) c.m_Wait = null;
        }
        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            foreach (var waiting in s_Coroutines.Where(x => x.m_Wait == c).ToArray()) Step(waiting);
        }
        // After Update: each coroutine not yet run this frame resumes once what it waits on is over.
        static void StepCoroutines()
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && c.m_SteppedFrame != Time.frameCount && (c.m_Wait == null || c.m_Wait is Func<bool> ready && ready())) Step(c);
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            if (owner is null) return;
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == (object)owner && which(c)).ToArray()) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        // ---- Instantiate ------------------------------------------------------------------------
        internal static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToArray()) CopyFields(pair.Key, pair.Value, map);
            root.transform.SetParentInternal(parent, false);
            root.SetActive(source.activeSelf);
            return map[original];
        }
        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer };
            go.SetActive(false);
            go.tag = source.tag;
            map[source] = go;
            if (source.transform.GetType() != typeof(Transform))
            {
                var t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
                t.m_GameObject = go;
                go.m_Components[0] = t;
            }
            map[source.transform] = go.transform;
            foreach (var c in source.m_Components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.m_Children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentInternal(go.transform, false);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return go;
        }
        // The engine's own types (this stand-in, the editor's and the pipelines') keep all their state.
        static bool IsEngine(Type t) => t.Assembly.GetName().Name.StartsWith("Unity");
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!IsEngine(t) && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = v.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return v;
            var clone = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, clone, map);
            return clone;
        }
    }
}
