// Stand-in for the Unity player loop: the host drives it frame by frame. It keeps the scene's
// objects, calls the message methods, runs coroutines, moves rigidbodies, destroys objects at the
// end of the frame and loads scenes through the builders that the host registers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Builds the named scene's objects in code; the host registers one per scene.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        /// <summary>Set by Application.Quit; the host ends when it sees it.</summary>
        public static bool QuitRequested;

        public static string CurrentScene { get; private set; } = "";

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static bool loading;

        /// <summary>The live objects of the scene (prefab assets left out).</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => o); } }

        /// <summary>Takes a prefab out of the scene: it gets no messages and is only cloned.</summary>
        public static GameObject MakeAsset(GameObject prefab)
        {
            foreach (var t in prefab.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isAsset = true;
                objects.Remove(t.gameObject);
            }
            return prefab;
        }

        /// <summary>Destroys the current scene and builds the named one at once.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in objects.ToArray())
                if (go && go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            pendingScene = null;
            CurrentScene = name;
            Time.levelLoadTime = Time.time;
            loading = true;
            try
            {
                if (!SceneBuilders.TryGetValue(name, out var builder))
                    throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder.");
                builder();
            }
            finally
            {
                loading = false;
            }
            foreach (var go in objects.ToArray())
                if (go && go.transform.parent == null) ActivateTree(go);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Runs an action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action) { mainThreadQueue.Enqueue(action); }

        /// <summary>One frame: Start, Update, coroutines, rigidbodies, OnGUI, destroys, scene change.</summary>
        public static void Step()
        {
            Time.Advance();
            while (mainThreadQueue.TryDequeue(out var action)) Guard(action);

            var behaviours = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb) behaviours.Add(mb);

            foreach (var mb in behaviours)
                if (mb && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (var mb in behaviours)
                if (mb && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");

            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.lastFrame != Time.frameCount && Time.time >= c.resumeAt) c.Step();
            }
            coroutines.RemoveAll(c => c.done);

            // Unlike Unity's physics, a body only moves by velocity times deltaTime, once per
            // frame. There is no gravity, drag, collision or fixed time step, and velocity is
            // never changed here.
            foreach (var go in objects.ToArray())
                if (go && go.activeInHierarchy)
                {
                    var body = go.GetComponent<Rigidbody>();
                    if (body != null) go.transform.position += body.velocity * Time.deltaTime;
                }

            GUI.BeginPass();
            foreach (var mb in behaviours)
                if (mb && mb.started && mb.isActiveAndEnabled) Send(mb, "OnGUI");
            GUI.EndPass();
            Input.EndFrame();

            foreach (var pending in pendingDestroys.ToArray())
                if (pending.Value <= Time.time)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.Key);
                }

            if (pendingScene != null) LoadScene(pendingScene);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void ScheduleDestroy(Object obj, float seconds)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + seconds));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                var parent = go.transform.parentRef;
                if (parent != null) parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.isDestroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                c.isDestroyed = true;
            }
            go.isDestroyed = true;
            objects.Remove(go);
            foreach (var child in go.transform.children)
                DestroyTree(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || go.activeInHierarchy == wasActive) return;
            if (wasActive) DeactivateTree(go);
            else ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (!go.activeSelf || go.isAsset) return;
            foreach (var c in go.components.ToArray()) Activate(c);
            foreach (var child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go, bool root = true)
        {
            if (!root && !go.activeSelf) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.enabled && mb.awoken)
                {
                    Send(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            foreach (var child in go.transform.children.ToArray()) DeactivateTree(child.gameObject, false);
        }

        internal static void Activate(Component c)
        {
            if (loading || !(c is MonoBehaviour mb) || mb.isDestroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        /// <summary>Calls a message method found by name on the class or its bases, private ones too.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            var type = mb.GetType();
            MethodInfo m;
            lock (methods)
            {
                if (!methods.TryGetValue((type, message), out m))
                {
                    for (var t = type; t != null && m == null; t = t.BaseType)
                        m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    methods[(type, message)] = m;
                }
            }
            if (m == null) return;
            Guard(() =>
            {
                if (m.Invoke(mb, null) is IEnumerator routine) mb.StartCoroutine(routine);
            });
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
            }
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CopyTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            clone.name = source.name + "(Clone)";
            var t = clone.transform;
            if (parent != null)
            {
                t.parentRef = parent;
                parent.children.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            if (clone.activeInHierarchy && !loading) ActivateTree(clone);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, t) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) go.SetActive(false);
            Register(go);
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map).transform;
                childCopy.parentRef = t;
                t.children.Add(childCopy);
            }
            return go;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        /// <summary>Copies what Unity serializes: every field of the engine's own types, and the
        /// public or [SerializeField] fields of the scripts; references into the cloned hierarchy
        /// are pointed at the clone.</summary>
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool serialized = type.Assembly == engineAssembly || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (serialized) f.SetValue(target, MapValue(f.GetValue(source), map));
                }
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(MapValue(item, map));
                    return listCopy;
                // Unity does not serialize delegate fields, so in Unity a clone keeps the field's
                // initial value. This stub copies the delegate and points any part aimed at a
                // cloned object to the clone.
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(part =>
                        part.Target is Object target && map.TryGetValue(target, out var newTarget)
                            ? Delegate.CreateDelegate(part.GetType(), newTarget, part.Method)
                            : part).ToArray());
                // Class instances from other assemblies are returned as the same reference, so the
                // original and the clone share them. Unity gives the clone its own copy of a
                // [Serializable] class and leaves types it cannot serialize, such as dictionaries,
                // at their initial values.
                default:
                    var type = value.GetType();
                    if (type.IsClass && type.Assembly == engineAssembly)
                    {
                        var instance = RuntimeHelpers.GetUninitializedObject(type);
                        CopyFields(value, instance, map);
                        return instance;
                    }
                    return value;
            }
        }
    }
}
