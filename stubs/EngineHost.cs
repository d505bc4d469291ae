// Stand-in for the Unity engine: the player loop, scene loading and the calls the host program makes
// in Unity's place (scene builders, frames, input).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<(GameObject target, float time)> destroys = new List<(GameObject, float)>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static int frameCount;
        internal static string activeScene = "";
        internal static string pendingScene;
        static GameObject hovered;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static event Action<string> SceneLoaded;

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>
        /// Takes a GameObject out of the scene: a prefab is never started, updated or found.
        /// </summary>
        public static void MakePrefab(GameObject prefab) => roots.Remove(prefab);

        /// <summary>
        /// Performs every enabled InputAction bound to the control path, e.g. "&lt;Keyboard&gt;/r".
        /// </summary>
        public static void Press(string binding) => InputAction.Perform(binding);

        /// <summary>
        /// The mouse delta that Mouse.current reports during the next frame.
        /// </summary>
        public static void Look(Vector2 delta) => Mouse.current.delta.value = delta;

        public static void Wait(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime) && !QuitRequested; i++)
                Frame();
        }

        /// <summary>
        /// Clears the scene, the time, the input and the loaded PlayerPrefs, for a fresh start.
        /// </summary>
        public static void Reset()
        {
            roots.Clear();
            destroys.Clear();
            InputAction.all.Clear();
            pendingScene = null;
            hovered = null;
            QuitRequested = false;
            Time.time = 0f;
            Time.timeScale = 1f;
            PlayerPrefs.values = null;
        }

        public static void Frame()
        {
            frameCount++;
            // Every frame advances exactly 1/60 s of scaled time. In Unity, deltaTime follows the
            // real frame time instead. With timeScale 0, time stands still here.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> behaviours = ActiveObjects().SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && Runs(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            SendMouseEvents();
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour.started && Runs(behaviour)) Send(behaviour, "Update");
            foreach (NavMeshAgent agent in ActiveObjects().SelectMany(go => go.components).OfType<NavMeshAgent>().ToList())
                if (agent.enabled) agent.Move();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                foreach (Coroutine coroutine in behaviour.routines.ToList())
                    if (coroutine.Ready && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy) coroutine.Step();
                behaviour.routines.RemoveAll(c => c.done);
            }
            foreach (var due in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(due);
                DestroyNow(due.target);
            }
            Mouse.current.delta.value = Vector2.zero;
            if (pendingScene != null) LoadScene();
        }

        static bool Runs(MonoBehaviour behaviour) => behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!go.activeSelf) continue;
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                method = null;
                for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// OnMouseEnter and OnMouseExit for the collider under the screen's centre, where the locked
        /// cursor of a first-person view stays.
        /// </summary>
        static void SendMouseEvents()
        {
            Camera camera = Camera.main;
            GameObject over = null;
            if (camera != null && Physics.Raycast(camera.transform.position, camera.transform.forward, out RaycastHit hit, float.PositiveInfinity))
                over = hit.collider.gameObject;
            if (over == hovered) return;
            if (hovered != null) SendTo(hovered, "OnMouseExit");
            hovered = over;
            if (over != null) SendTo(over, "OnMouseEnter");
        }

        static void SendTo(GameObject target, string message)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
                if (Runs(behaviour)) Send(behaviour, message);
        }

        static void DestroyNow(GameObject target)
        {
            if (target.destroyed) return;
            foreach (MonoBehaviour behaviour in target.GetComponentsInTree<MonoBehaviour>().ToList())
                Send(behaviour, "OnDestroy");
            foreach (Component component in target.GetComponentsInTree<Component>())
                component.destroyed = component.gameObject.destroyed = true;
            if (target.transform.parent != null) target.transform.parent.children.Remove(target.transform);
            roots.Remove(target);
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject root in roots.ToList()) DestroyNow(root);
            destroys.Clear();
            hovered = null;
            activeScene = name;
            build();
            SceneLoaded?.Invoke(name);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        /// <summary>
        /// Unity's Application.Quit ends the player. This one only sets a flag, which Wait and the
        /// host's read loop stop on.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => EngineHost.activeScene;
        public GameObject[] GetRootGameObjects() => EngineHost.roots.ToArray();
    }

    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene();
    }
}
