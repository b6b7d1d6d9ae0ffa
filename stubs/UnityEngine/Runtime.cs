// Stand-in for the Unity engine's player loop: the lifecycle of behaviours (Awake, OnEnable, Start,
// Update, OnDisable, OnDestroy), coroutines, deferred destruction, Instantiate's cloning, and the
// Host calls with which a start program runs frames and sends application events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host program (the start, the tests) drives; the game's scripts don't call it.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// One frame: Start for new behaviours, Update, coroutines, end of frame, pending destroys.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Runtime.frame++;
            Runtime.RunStarts();
            // Only Update is called each frame. Unity also calls FixedUpdate and LateUpdate, which
            // this loop never calls.
            foreach (MonoBehaviour b in Runtime.behaviours.ToArray())
            {
                if (b.started && b.updateCall != null && b.isActiveAndEnabled)
                {
                    Runtime.Guard(b.updateCall);
                }
            }
            Runtime.RunCoroutines(false);
            Runtime.RunCoroutines(true);
            Runtime.RunDestroys();
        }

        public static void SendPause(bool paused)
        {
            Runtime.Broadcast("OnApplicationPause", paused);
        }

        public static void SendQuit()
        {
            Runtime.Broadcast("OnApplicationQuit", null);
        }

        public static void SetKeys(params KeyCode[] keys)
        {
            Input.keys = new HashSet<KeyCode>(keys);
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.touches = touches;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine: a stack of iterators, the innermost on top.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool done;
        private object _waiting;
        private float _resumeTime;
        private int _lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame => _waiting is WaitForEndOfFrame;

        internal bool Ready
        {
            get
            {
                if (_waiting is WaitForEndOfFrame)
                {
                    return true;
                }
                if (_lastFrame == Runtime.frame)
                {
                    return false;
                }
                switch (_waiting)
                {
                    case WaitForSeconds _:
                        return Time.time >= _resumeTime;
                    case WWW www:
                        return www.isDone;
                    // Any other yielded value, including a Coroutine, resumes on the next frame.
                    // Unity waits for a yielded Coroutine to finish before resuming.
                    default:
                        return true;
                }
            }
        }

        internal void Step()
        {
            _lastFrame = Runtime.frame;
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    done = _stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    _stack.Push(inner);
                    continue;
                }
                _waiting = top.Current;
                if (_waiting is WaitForSeconds wait)
                {
                    _resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }
    }

    internal static class Runtime
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int suppress;
        internal static int frame;

        internal static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static MethodInfo Find(Type type, string name, Type[] parameters)
        {
            if (methods.TryGetValue((type, name, parameters.Length), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, parameters, null);
            }
            methods[(type, name, parameters.Length)] = found;
            return found;
        }

        private static void Call(MonoBehaviour b, string name)
        {
            MethodInfo method = Find(b.GetType(), name, Type.EmptyTypes);
            if (method != null)
            {
                Invoke(b, method, null);
            }
        }

        private static void Invoke(MonoBehaviour b, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void Broadcast(string name, object arg)
        {
            Type[] parameters = arg == null ? Type.EmptyTypes : new[] { arg.GetType() };
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                MethodInfo method = Find(b.GetType(), name, parameters);
                if (method != null && b.isActiveAndEnabled)
                {
                    Invoke(b, method, arg == null ? null : new[] { arg });
                }
            }
        }

        /// <summary>
        /// Brings every behaviour under go in line with its object's state: Awake and OnEnable when
        /// it first becomes active, OnEnable/OnDisable as it is switched on and off.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (suppress > 0 || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    Sync(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        private static void Sync(MonoBehaviour b)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                Disable(b);
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                MethodInfo update = Find(b.GetType(), "Update", Type.EmptyTypes);
                if (update != null)
                {
                    b.updateCall = (Action)Delegate.CreateDelegate(typeof(Action), b, update);
                }
                Call(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (b.enabled && !b.enableCalled)
            {
                b.enableCalled = true;
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
                Call(b, "OnEnable");
            }
            else if (!b.enabled && b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            b.StopAllCoroutines();
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour b = startQueue[0];
                startQueue.RemoveAt(0);
                b.startQueued = false;
                if (b.destroyed || b.started || !b.isActiveAndEnabled)
                {
                    continue;
                }
                b.started = true;
                Call(b, "Start");
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                // A coroutine whose behaviour has only been disabled pauses here until the
                // behaviour is enabled again. In Unity such coroutines keep running, and only
                // deactivating the object stops them.
                if (!c.done && c.WaitsForEndOfFrame == endOfFrame && c.Ready && c.owner.isActiveAndEnabled)
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void RunDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj)
                {
                    DestroyNow(obj);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>
        /// The scripts destroy GameObjects only: OnDisable through the subtree, then OnDestroy, and
        /// the object leaves its parent.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            // The cast throws if a component is passed in. Unity's Destroy also removes a single
            // component.
            GameObject go = (GameObject)obj;
            DisableTree(go);
            DestroyTree(go);
            go.transform.SetParentWithoutNotify(null);
        }

        private static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DisableTree(child.gameObject);
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                {
                    Call(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
        }
    }

    /// <summary>
    /// Instantiate's copy of a GameObject and its subtree.
    /// </summary>
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject;
            // Only GameObjects are accepted here. Unity's Instantiate also takes a component and
            // returns the matching component on the cloned object.
            if (source == null)
            {
                throw new ArgumentException("Instantiate takes a GameObject: " + original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone;
            Runtime.suppress++;
            try
            {
                clone = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component)
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                clone.name = source.name + "(Clone)";
                clone.transform.SetParentWithoutNotify(parent);
            }
            finally
            {
                Runtime.suppress--;
            }
            Runtime.Refresh(clone);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.SetActiveWithoutNotify(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParentWithoutNotify(clone.transform);
            }
            return clone;
        }

        /// <summary>
        /// Public and [SerializeField] fields are copied, references into the subtree mapped to their
        /// copies; other fields keep their initialisers.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    field.SetValue(target, Map(field.GetValue(source), map));
                }
            }
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Map(array.GetValue(i), map), i);
                }
                return result;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    result.Add(Map(item, map));
                }
                return result;
            }
            // Other values are shared by reference, including instances of serializable classes.
            // When Unity clones, it copies such serialized fields by value.
            return value;
        }
    }
}
