// Stand-in-only API of the Unity engine stand-in: the player loop the host drives. It keeps every live GameObject,
// calls the MonoBehaviour messages by reflection like Unity, runs coroutines, Invoke timers, deferred Destroy and
// scene loads, and lets the host register what a scene holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
        }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static string s_PendingScene;
        static bool s_PendingAdditive;
        static bool s_EndOfFrame;

        public static bool QuitRequested { get; internal set; }

        // Per-frame work of other stand-ins (asset loads, tweens): runs right after every MonoBehaviour's Update.
        internal static event Action Updated;

        // What a scene holds: the host registers a builder that creates its objects when the scene loads.
        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        public static void SetDataPath(string path)
        {
            Application.dataPath = path;
        }

        public static void SetPersistentDataPath(string path)
        {
            Application.persistentDataPath = path;
        }

        // An Addressables asset that Unity's editor would build (such as the config tables): built on each load of key.
        public static void RegisterAsset(string key, Func<Object> build)
        {
            AssetFiles.s_Built[key] = build;
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            return s_Objects.ToArray();
        }

        // Runs one frame of deltaTime seconds (unscaled).
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            if (s_PendingScene != null)
                DoLoadScene();
            // No FixedUpdate is ever sent and no physics step runs, unlike Unity's player loop,
            // which calls FixedUpdate zero or more times per frame before Update.
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.m_Started && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                    Send(mb, "Update");
            }
            Updated?.Invoke();
            RunInvokes();
            RunCoroutines(false);
            Animator.UpdateAll(Time.deltaTime);
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                    Send(mb, "LateUpdate");
            }
            // OnGUI is sent once per frame here, whereas Unity calls it several times per frame,
            // once for each GUI event such as layout and repaint.
            GUI.BeginPass();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_Started && mb.isActiveAndEnabled)
                    Send(mb, "OnGUI");
            }
            GUI.EndPass();
            RunCoroutines(true);
            RunDestroys();
        }

        // Sends a message (OnApplicationPause, OnApplicationQuit ...) to every active MonoBehaviour.
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.isActiveAndEnabled)
                    Send(mb, message, args);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                        list.Add(mb);
                }
            }
            return list;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            if (c.m_Destroyed)
                return;
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m == null)
                return;
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            string key = type.FullName + ":" + name + ":" + argc;
            if (s_Methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        // A loaded prefab is an asset, not part of the scene: it leaves the loop and is never activated.
        internal static void MakeAsset(GameObject go)
        {
            go.m_Asset = true;
            s_Objects.Remove(go);
        }

        // Brings the Awake/OnEnable/OnDisable state of go and its children in line with their active and enabled flags.
        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || go.m_Asset)
                return;
            bool active = go.activeInHierarchy;
            go.m_ActiveNow = active;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour mb))
                    continue;
                if (active && go.activeInHierarchy)
                {
                    if (!mb.m_Awoken)
                    {
                        mb.m_Awoken = true;
                        Send(mb, "Awake");
                    }
                    if (mb.m_Enabled && !mb.m_OnEnabled && go.activeInHierarchy)
                    {
                        mb.m_OnEnabled = true;
                        Send(mb, "OnEnable");
                    }
                    else if (!mb.m_Enabled && mb.m_OnEnabled)
                    {
                        mb.m_OnEnabled = false;
                        Send(mb, "OnDisable");
                    }
                }
                else if (mb.m_OnEnabled)
                {
                    mb.m_OnEnabled = false;
                    Send(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                Activate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var pair in s_Destroys.ToArray())
            {
                if (pair.Value > Time.time)
                    continue;
                s_Destroys.Remove(pair);
                if (pair.Key)
                    DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying a Transform does nothing at all here, while Unity refuses it and logs an
            // error asking to destroy the GameObject instead.
            if (obj is GameObject go)
            {
                Transform parent = go.transform.parent;
                DestroyTree(go);
                if (parent != null)
                    parent.m_Children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else if (!(obj is Transform))
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                DestroyComponent(c);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
                DestroyTree(child.gameObject);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
                return;
            if (c.m_OnEnabled)
            {
                c.m_OnEnabled = false;
                Send(c, "OnDisable");
            }
            if (c.m_Awoken)
                Send(c, "OnDestroy");
            c.m_Destroyed = true;
        }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            Debug.Log("[SceneManager] LoadScene \"" + name + "\" (" + mode + ")");
            s_PendingScene = name;
            s_PendingAdditive = mode == LoadSceneMode.Additive;
        }

        static void DoLoadScene()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            if (!s_PendingAdditive)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (go.transform.parent == null && !go.m_DontDestroy && !go.m_Destroyed)
                        DestroyNow(go);
                }
            }
            // The loaded scene becomes the active one even for an additive load, while Unity
            // leaves the previously active scene active after an additive load.
            SceneManager.s_ActiveScene = name;
            // A name with no registered builder still loads, as an empty scene, after a single
            // load has destroyed the current objects; Unity instead refuses to load a scene that
            // is not in the build settings and logs an error.
            if (s_Scenes.TryGetValue(name, out Action build))
            {
                build();
                Debug.Log("[SceneManager] scene \"" + name + "\" loaded");
            }
            else
            {
                Debug.Log("[SceneManager] scene \"" + name + "\" loaded empty (the host registered nothing for it)");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == (object)owner)
                    co.m_Stopped = true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            s_EndOfFrame = endOfFrame;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Done && Ready(co))
                    Advance(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
            s_EndOfFrame = false;
        }

        static bool Ready(Coroutine co)
        {
            object wait = co.m_Wait;
            if (wait is WaitForEndOfFrame)
                return s_EndOfFrame;
            if (s_EndOfFrame)
                return false;
            if (wait is WaitForSeconds)
                return Time.time >= co.m_WaitUntil;
            if (wait is Coroutine child)
                return child.m_Done;
            return Time.frameCount >= co.m_WaitUntil;
        }

        static void Advance(Coroutine co)
        {
            if (co.m_Stopped || co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
            {
                co.m_Done = true;
                return;
            }
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.m_Done = true;
                return;
            }
            object wait = co.m_Routine.Current;
            co.m_Wait = wait;
            if (wait is WaitForSeconds ws)
                co.m_WaitUntil = Time.time + ws.m_Seconds;
            else if (wait is IEnumerator nested)
                co.m_Wait = StartCoroutine(co.m_Owner, nested);
            else
                co.m_WaitUntil = Time.frameCount + 1;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(i => i.owner == (object)owner && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.at > Time.time || !s_Invokes.Contains(inv))
                    continue;
                if (inv.repeat > 0f)
                    inv.at += inv.repeat;
                else
                    s_Invokes.Remove(inv);
                if (inv.owner.m_Destroyed)
                {
                    s_Invokes.Remove(inv);
                    continue;
                }
                Send(inv.owner, inv.method);
            }
        }
    }
}
