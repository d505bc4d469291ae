// Stand-in for the Unity engine: the built-in components, physics raycasts, PlayerPrefs, Debug and
// the other engine services that the scripts call. Nothing is rendered or played: these keep the
// state that the scripts set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns any Camera in the scene and ignores tags, unlike Unity, which returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class Canvas : Behaviour
    {
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int playCount;

        /// <summary>
        /// Nothing plays in this stub: Play only counts calls in playCount, a member Unity's
        /// AudioSource lacks.
        /// </summary>
        public void Play() => playCount++;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    /// <summary>
    /// Keeps the last value of each parameter and how many times each trigger was set.
    /// </summary>
    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<string, int> triggers = new Dictionary<string, int>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>
        /// Each trigger is counted and never consumed, unlike Unity, where a trigger stays set
        /// until a transition uses it or ResetTrigger clears it.
        /// </summary>
        public void SetTrigger(string name) => triggers[name] = TriggerCount(name) + 1;

        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0f;
        public int TriggerCount(string name) => triggers.TryGetValue(name, out int n) ? n : 0;

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Animator)base.CloneFor(owner);
            copy.parameters = new Dictionary<string, object>(parameters);
            copy.triggers = new Dictionary<string, int>(triggers);
            return copy;
        }
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// The nearest SphereCollider that the ray enters within maxDistance on a layer of layerMask.
        /// As in Unity, a collider that holds the origin is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            // Only SphereColliders are tested here, unlike Unity, whose raycasts hit every
            // collider type.
            foreach (SphereCollider sphere in EngineHost.ActiveObjects().SelectMany(go => go.components).OfType<SphereCollider>())
            {
                if ((layerMask & (1 << sphere.gameObject.layer)) == 0) continue;
                Vector3 toCentre = sphere.transform.position - origin;
                float along = Vector3.Dot(toCentre, dir);
                float squared = sphere.radius * sphere.radius - (Vector3.Dot(toCentre, toCentre) - along * along);
                if (squared < 0) continue;
                float distance = along - (float)Math.Sqrt(squared);
                if (distance < 0 || distance > maxDistance || (hitInfo.collider != null && distance >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, collider = sphere };
            }
            return hitInfo.collider != null;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// An empty body: Unity draws the sphere in the editor's Scene view, and this stub draws
        /// nothing.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>
    /// Integer preferences kept in a plain key=value file, read at the first use and written by
    /// Save. The file is PLAYERPREFS_FILE, or PlayerPrefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                        foreach (string[] pair in File.ReadAllLines(FilePath).Select(l => l.Split('=')).Where(p => p.Length == 2))
                            values[pair[0]] = int.Parse(pair[1]);
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }
}
