// Stand-in for the Unity engine (UnityEngine, version 4 API), which runs only inside Unity's own player:
// the members that the game's scripts in src/ call, and beside them only what the start in host/ needs
// to drive a scene (the live scene, the input and screen of the current frame, pending destroys and
// level loads). It is not the engine; the host does the player's part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public bool destroyed;
        // Destroy takes effect at the end of the frame; the host empties this list then.
        public static readonly List<Object> pendingDestroy = new List<Object>();

        public static implicit operator bool(Object o) { return o != null && o.Exists(); }

        protected virtual bool Exists() { return !destroyed; }

        /// <summary>
        /// Unity clones any Object together with its child objects. This stub takes only a
        /// GameObject, copies just its own components field by field with MemberwiseClone, leaves
        /// children out, and prints the clone's name.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = (GameObject)original;
            var copy = new GameObject(source.name + "(Clone)") { tag = source.tag, layer = source.layer };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in source.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.name = copy.name;
                copy.components.Add(clone);
            }
            Console.WriteLine("instantiated " + copy.name);
            return copy;
        }

        /// <summary>
        /// Unity's Destroy of a game object also destroys its children. Here the host marks only
        /// the object itself, and its children stay in the scene.
        /// </summary>
        public static void Destroy(Object obj) { pendingDestroy.Add(obj); }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        // The live scene: a new game object joins it, as in Unity.
        public static readonly List<GameObject> scene = new List<GameObject>();
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        public readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this, name = name };
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// The Transform is not in components, so asking for it gives null here, while Unity
        /// returns the transform.
        /// </summary>
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        /// <summary>
        /// A tag that is not defined gives null here, and an empty array below, where Unity throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag) { return scene.Where(g => g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        protected override bool Exists() { return base.Exists() && gameObject; }
    }

    // Unity finds Start, Update, FixedUpdate, OnGUI and the collision and trigger messages by name.
    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // World position leaves out scale, which Unity's includes.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
    }

    public enum Space { World, Self }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }

        /// <summary>
        /// Two decimals, where Unity 4 prints one.
        /// </summary>
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360, length = Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            float s = (float)(Math.Sin(half) / length);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        // Unity's order: about Z, then X, then Y.
        public static Quaternion Euler(Vector3 euler)
        {
            return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        // Each angle is read back between 0 and 360.
        public Vector3 eulerAngles
        {
            get
            {
                double m02 = 2.0 * (x * z + w * y), m12 = 2.0 * (y * z - w * x), m22 = 1 - 2.0 * (x * x + y * y);
                double m10 = 2.0 * (x * y + w * z), m11 = 1 - 2.0 * (x * x + z * z);
                double pitch = Math.Asin(Math.Clamp(-m12, -1, 1));
                // Looking straight up or down, the turn about Z is folded into the one about Y.
                if (Math.Abs(m12) > 0.9999)
                    return new Vector3(Degrees(pitch), Degrees(Math.Atan2(-2.0 * (x * z - w * y), 1 - 2.0 * (y * y + z * z))), 0);
                return new Vector3(Degrees(pitch), Degrees(Math.Atan2(m02, m22)), Degrees(Math.Atan2(m10, m11)));
            }
            set { this = Euler(value); }
        }

        static float Degrees(double radians)
        {
            float degrees = (float)(radians * 180 / Math.PI);
            return degrees < 0 ? degrees + 360 : degrees;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var t = new Vector3(2 * (q.y * v.z - q.z * v.y), 2 * (q.z * v.x - q.x * v.z), 2 * (q.x * v.y - q.y * v.x));
            return v + q.w * t + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
        }
    }

    public struct Matrix4x4
    {
        public Vector3 translation, scale;
        public Quaternion rotation;

        /// <summary>
        /// TRS keeps its three arguments instead of building Unity's sixteen matrix entries.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4 { translation = pos, rotation = q, scale = s }; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        // Halves go to the even number, as in Unity.
        public static float Round(float f) { return (float)Math.Round(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        /// <summary>
        /// Math.Clamp throws when min exceeds max; Unity's Mathf.Clamp does not.
        /// </summary>
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 centerOfMass;
        public bool useGravity = true;
        public bool freezeRotation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Velocity changes at once, while Unity applies an added force at its next physics
            // step.
            if (mode == ForceMode.Force) force = force * (Time.fixedDeltaTime / mass);
            else if (mode == ForceMode.Impulse) force = force * (1 / mass);
            velocity = velocity + force;
        }
    }

    public enum ForceMode { Force, Impulse, VelocityChange }

    public class Collision
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;

        /// <summary>
        /// Prints the clip's name instead of playing sound.
        /// </summary>
        public void Play() { Console.WriteLine(gameObject.name + " plays " + clip); }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        private float startTime;

        // Called by the frame loop, like a script's Start.
        void Start() { startTime = Time.time; }

        /// <summary>
        /// Alive for duration seconds of Time.time after Start, whether or not particles remain,
        /// unlike Unity, which counts emission and live particles.
        /// </summary>
        public bool IsAlive() { return Time.time - startTime < duration; }
    }

    public class Mesh : Object { }

    public class Texture2D : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class CapsuleCollider : Component { }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored: AddComponent here adds no required component, while Unity's does.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    public class GUIContent
    {
        public string text, tooltip;

        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
    }

    public class GUIStyle { }

    // The renderer: each call is kept in shown as what the screen shows in this frame. The host puts
    // the pointer over the control that shows its text, clicks it, or drags a slider.
    public static class GUI
    {
        public static Matrix4x4 matrix;
        public static string tooltip = "";
        public static readonly List<string> shown = new List<string>();
        public static string pointer;
        public static bool click;
        public static int sliderToDrag;
        public static float dragTo;

        public static void Box(Rect position, Texture2D image, GUIStyle style) { shown.Add("box " + image); }

        public static void Label(Rect position, string text, GUIStyle style = null) { shown.Add("label " + text); }

        public static bool Button(Rect position, string text, GUIStyle style = null) { return Button(position, new GUIContent(text, "")); }

        public static bool Button(Rect position, GUIContent content)
        {
            shown.Add("button " + content.text);
            return Clicked(content);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            value = Clicked(new GUIContent(text, "")) != value;
            shown.Add("toggle " + text + ": " + value);
            return value;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            int number = shown.Count(s => s.StartsWith("slider")) + 1;
            if (number == sliderToDrag) value = Mathf.Clamp(dragTo, leftValue, rightValue);
            shown.Add("slider " + number + ": " + value.ToString(CultureInfo.InvariantCulture));
            return value;
        }

        static bool Clicked(GUIContent content)
        {
            if (content.text != pointer) return false;
            tooltip = content.tooltip;
            bool clicked = click;
            click = false;
            return clicked;
        }
    }

    // The state of the current frame, set by the host; Down and Up hold only in the frame of the change.
    public static class Input
    {
        public static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// An axis never set reads 0 here, where Unity throws for an axis it does not define. No
        /// smoothing is applied, so GetAxisRaw gives the same value.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var value) ? value : 0; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
        public static bool GetKeyDown(string name) { return down.Contains(name); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values here; Unity reports the real screen.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static bool lockCursor, showCursor = true;
    }

    public static class Time
    {
        // The host runs 50 frames a second, each with one fixed step.
        public const float fixedDeltaTime = 0.02f;
        public static float timeScale = 1, time;

        public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
    }

    public static class Application
    {
        public static int loadedLevel, levelToLoad = -1;
        public static bool quitting;

        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        // The scene is replaced at the end of the frame.
        public static void LoadLevel(int index) { levelToLoad = index; }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            quitting = true;
        }
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignored.Add(Pair(layer1, layer2)); else ignored.Remove(Pair(layer1, layer2));
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignored.Contains(Pair(layer1, layer2)); }

        static (int, int) Pair(int a, int b) { return (Math.Min(a, b), Math.Max(a, b)); }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Paw", "PhysObj" };

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(layers, layerName); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    // Kept in PlayerPrefs.txt in the working directory, one key=value a line, so that they last to the
    // next launch.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get { return prefs ??= File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>(); }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out var text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out var text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            // Each Set rewrites the whole file at once, where Unity writes on Save or on quit.
            File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
        }
    }
}
