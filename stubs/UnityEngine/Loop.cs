// Stand-in for Unity's player loop: frames of simulated time, message methods, coroutines, Destroy, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The stand-in's own frame driver.
    public static class PlayerLoop
    {
        private static readonly List<Action> _updates = new List<Action>();
        internal static bool InFrame;

        // Stand-in's own: every live GameObject in the scene, in creation order.
        public static GameObject[] SceneObjects => World.Objects.FindAll(o => !o._destroyed).ToArray();

        public static void AddUpdate(Action a)
        {
            _updates.Add(a);
        }

        public static void RemoveUpdate(Action a)
        {
            _updates.Remove(a);
        }

        public static void Frame()
        {
            if (InFrame)
            {
                return;
            }
            InFrame = true;
            try
            {
                Time.Advance();
                World.RunStarts();
                World.RunMessage(m => m.FixedUpdate);
                Physics.Step();
                World.RunStarts();
                World.RunMessage(m => m.Update);
                World.RunCoroutines();
                foreach (Action a in _updates.ToArray())
                {
                    if (_updates.Contains(a))
                    {
                        World.Guard(a);
                    }
                }
                World.ProcessDestroys();
            }
            finally
            {
                InFrame = false;
            }
            SceneManagement.SceneManager.LoadPending();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }
    }

    public static class Time
    {
        private static double _time;

        public static float time => (float)_time;
        /// <summary>
        /// This is fixed here, so every frame lasts exactly one fixed step; in Unity, deltaTime
        /// follows the real frame time, and a frame may run zero or several FixedUpdates.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
        internal static int frameCount { get; private set; }

        internal static void Advance()
        {
            _time += fixedDeltaTime;
            frameCount++;
        }
    }

    // Message methods a MonoBehaviour type declares (most derived declaration of each name).
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> _cache = new Dictionary<Type, Messages>();
        /// <summary>
        /// Only these seven messages are ever called; Unity also sends others, such as LateUpdate,
        /// OnEnable and OnDisable.
        /// </summary>
        public MethodInfo Awake, Start, Update, FixedUpdate, OnDestroy, OnTriggerEnter, OnTriggerExit;

        public static Messages Of(Type type)
        {
            if (!_cache.TryGetValue(type, out Messages m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake", 0),
                    Start = Find(type, "Start", 0),
                    Update = Find(type, "Update", 0),
                    FixedUpdate = Find(type, "FixedUpdate", 0),
                    OnDestroy = Find(type, "OnDestroy", 0),
                    OnTriggerEnter = Find(type, "OnTriggerEnter", 1),
                    OnTriggerExit = Find(type, "OnTriggerExit", 1),
                };
                _cache[type] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type type, string name, int args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(flags))
                {
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.ContainsGenericParameters)
                    {
                        return mi;
                    }
                }
            }
            return null;
        }
    }

    // Scene bookkeeping: objects in the scene, their behaviours and colliders, Destroy queue, coroutines.
    internal static class World
    {
        private static int _templateDepth;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        private static readonly List<(Object obj, double at)> _destroyQueue = new List<(Object, double)>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();

        // Game objects made inside (prefabs read, copies being built) stay out of the scene.
        internal static GameObject Unlisted(Func<GameObject> make)
        {
            _templateDepth++;
            try
            {
                return make();
            }
            finally
            {
                _templateDepth--;
            }
        }

        internal static void Register(GameObject go)
        {
            if (go._inScene || _templateDepth > 0)
            {
                return;
            }
            go._inScene = true;
            Objects.Add(go);
            foreach (Component c in go._components)
            {
                List(c);
            }
        }

        internal static void RegisterTree(GameObject root)
        {
            RegisterAll(root);
            Awaken(root);
        }

        private static void RegisterAll(GameObject go)
        {
            Register(go);
            foreach (Transform child in go.transform._children)
            {
                RegisterAll(child.gameObject);
            }
        }

        private static void List(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb._msgs = Messages.Of(mb.GetType());
                Behaviours.Add(mb);
            }
            else if (c is Collider col)
            {
                Colliders.Add(col);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            List(c);
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                CallAwake(mb);
            }
        }

        // Awake for every not yet awoken behaviour in the active part of this subtree.
        internal static void Awaken(GameObject go)
        {
            if (go._destroyed || !go._inScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._awoken && !mb._destroyed)
                {
                    CallAwake(mb);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        private static void CallAwake(MonoBehaviour mb)
        {
            mb._awoken = true;
            Call(mb, mb._msgs?.Awake);
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(mb, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb._started && mb._awoken && !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb._started = true;
                    // A Start declared as IEnumerator only creates its iterator here, so its body
                    // never runs, whereas Unity runs such a Start as a coroutine.
                    Call(mb, mb._msgs.Start);
                }
            }
        }

        internal static void RunMessage(Func<Messages, MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                MethodInfo m = pick(mb._msgs);
                if (m != null && mb._started && !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, m);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null || owner._gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object is inactive.");
                return null;
            }
            Coroutine co = new Coroutine { _owner = owner, _routine = routine };
            Step(co);
            if (!co._done)
            {
                _coroutines.Add(co);
            }
            return co;
        }

        // Runs the coroutine up to its next yield. The game yields only WaitForSeconds.
        private static void Step(Coroutine co)
        {
            try
            {
                co._done = !co._routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co._done = true;
            }
            if (!co._done)
            {
                // Any other yielded value, including null or a nested coroutine, resumes on the
                // next frame, whereas Unity waits for a yielded coroutine to finish.
                co._resumeAt = (double)Time.time + ((co._routine.Current as WaitForSeconds)?._seconds ?? 0f);
            }
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._done || co._owner._destroyed || !co._owner.gameObject.activeInHierarchy)
                {
                    co._done = true;
                    _coroutines.Remove(co);
                    continue;
                }
                if (Time.time < co._resumeAt - 1e-4)
                {
                    continue;
                }
                Step(co);
                if (co._done)
                {
                    _coroutines.Remove(co);
                }
            }
        }

        internal static void QueueDestroy(Object obj, double at)
        {
            _destroyQueue.Add((obj, at));
        }

        internal static void ProcessDestroys()
        {
            bool any = false;
            while (true)
            {
                List<Object> due = new List<Object>();
                for (int i = _destroyQueue.Count - 1; i >= 0; i--)
                {
                    if (_destroyQueue[i].at <= Time.time + 1e-4)
                    {
                        due.Insert(0, _destroyQueue[i].obj);
                        _destroyQueue.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    break;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
                any = true;
            }
            if (any)
            {
                Compact();
            }
        }

        internal static void Compact()
        {
            Objects.RemoveAll(o => o._destroyed);
            Behaviours.RemoveAll(b => b._destroyed);
            Colliders.RemoveAll(c => c._destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o._destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed)
                        {
                            Call(mb, mb._msgs?.OnDestroy);
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components)
                    {
                        c._destroyed = true;
                    }
                    g._destroyed = true;
                }
                go.transform._parent?._children.Remove(go.transform);
                go.transform._parent = null;
            }
            else if (o is Component comp)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component.");
                    return;
                }
                if (comp is MonoBehaviour mb && mb._awoken)
                {
                    Call(mb, mb._msgs?.OnDestroy);
                }
                comp._destroyed = true;
                comp.gameObject?._components.Remove(comp);
            }
            else
            {
                o._destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform._children)
            {
                Collect(child.gameObject, all);
            }
        }

        // Scene change: every root object not kept by DontDestroyOnLoad goes at once.
        internal static void UnloadScene()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go._destroyed && go.transform._parent is null && !go._keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Compact();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static string _pending;

        // Stand-in's own: the host registers how to build each scene.
        public static void RegisterScene(string name, Action build)
        {
            _builders[name] = build;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            _pending = sceneName;
            // Outside a frame, the scene is swapped before this method returns, whereas Unity's
            // LoadSceneAsync never completes within the call.
            if (!PlayerLoop.InFrame)
            {
                LoadPending();
            }
            // The returned operation has no isDone, progress or completion event, unlike Unity's
            // AsyncOperation.
            return new AsyncOperation();
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        internal static void LoadPending()
        {
            if (_pending == null)
            {
                return;
            }
            string name = _pending;
            _pending = null;
            if (!_builders.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return;
            }
            World.UnloadScene();
            build();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
    }
}
