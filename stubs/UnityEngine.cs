// Stand-in for the game engine (UnityEngine), which is not on these machines: objects, components,
// frames, time, input, maths and the renderer, only as far as the scripts in src/ and the host
// (example/, tests) use them. It is not the engine and does not try to be.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // An object tests false when it is null or destroyed.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Returns only the name; the engine appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>
        /// Only the root's components are copied, not its children; the copy is always active,
        /// fields are copied shallowly instead of through the engine's serialization, and Awake and
        /// OnEnable are not called on the clone.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            foreach (var component in original.components.Where(c => c is not Transform)) {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(clone);
            }
            copy.transform.SetPositionAndRotation(position, rotation);
            copy.transform.parent = parent;
            return copy;
        }

        /// <summary>
        /// Acts at once rather than at the end of the frame as in the engine, and children are not
        /// destroyed; destroying a lone component only marks it and leaves it in its object's list.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go && Engine.scene.Contains(go)) {
                if (go.activeSelf) go.SendMessage("OnDisable");
                go.SendMessage("OnDestroy");
                Engine.scene.Remove(go);
                foreach (var component in go.components) component.destroyed = true;
            }
            obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public readonly List<Component> components = new List<Component>();
        public Transform transform;

        // A new object is live in the scene; the host takes a prefab out of Engine.scene.
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        /// <summary>
        /// Only sets the flag: OnEnable and OnDisable are not sent and children are unaffected,
        /// unlike the engine.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Awake and OnEnable are not called on the new component, unlike the engine.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        // Calls the named method, private or not, on each behaviour of the object.
        public void SendMessage(string methodName, object value = null)
        {
            // A missing method is passed over silently; the engine by default logs an error when
            // no behaviour receives the message.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void call(string method, object value = null)
        {
            var info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info?.Invoke(this, info.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class Camera : Behaviour { }

    public class Transform : Component
    {
        Vector3 world_position;
        Transform parent_transform;
        readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Rotating a transform leaves its children's positions and rotations as they were; in the
        /// engine they turn with it.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        // World position; moving a transform moves its children with it.
        public Vector3 position
        {
            get => world_position;
            set {
                var delta = value - world_position;
                world_position = value;
                foreach (var child in children) child.position += delta;
            }
        }

        public Transform parent
        {
            get => parent_transform;
            set {
                parent_transform?.children.Remove(this);
                parent_transform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    /// <summary>
    /// The host's side of the engine: the live scene and the frame loop.
    /// </summary>
    public static class Engine
    {
        public static List<GameObject> scene = new List<GameObject>();
        public static float step = 0.1f;
        // Rendered frames to a physics step: more than 1 renders faster than physics steps.
        public static int frames_per_physics_step = 1;
        public static int frame_count;

        // The components of type T on the active objects of the scene.
        internal static List<T> live<T>() => scene.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList();

        static List<MonoBehaviour> behaviours() => live<MonoBehaviour>().Where(b => b.enabled).ToList();

        public static void frame()
        {
            frame_count++;
            Time.deltaTime = Time.unscaledDeltaTime = step;
            Time.unscaledTimeAsDouble = frame_count * (double)step;
            Time.time = (float)Time.unscaledTimeAsDouble;
            if (Unity.Entities.World.DefaultGameObjectInjectionWorld == null) {
                Unity.Entities.DefaultWorldInitialization.Initialize("Default World");
            }
            // Awake and OnEnable are never sent; Start comes before a behaviour's first Update, as
            // in the engine.
            foreach (var behaviour in behaviours().Where(b => !b.started)) {
                behaviour.started = true;
                behaviour.call("Start");
            }
            // An object hidden or destroyed earlier in the frame is not updated.
            foreach (var behaviour in behaviours()) {
                if (behaviour && behaviour.gameObject.activeSelf && behaviour.enabled) behaviour.call("Update");
            }
            // Physics steps here after Update, while the engine runs them before Update in a
            // frame, and no FixedUpdate or LateUpdate message is sent.
            Time.fixedDeltaTime = step * frames_per_physics_step;
            if (frame_count % frames_per_physics_step == 0) {
                foreach (var body in live<Rigidbody>()) {
                    body.move(Time.fixedDeltaTime);
                }
            }
            Unity.Entities.World.DefaultGameObjectInjectionWorld.Update();
        }

        public static void quit()
        {
            foreach (var behaviour in behaviours()) {
                behaviour.call("OnDisable");
                behaviour.call("OnDestroy");
            }
        }

        public static void reset()
        {
            scene.Clear();
            frame_count = 0;
            step = 0.1f;
            frames_per_physics_step = 1;
            // Twice, so that nothing counts as held in the frame before either.
            Input.set(new string[0], new Dictionary<string, float>());
            Input.set(new string[0], new Dictionary<string, float>());
            Unity.Entities.World.DefaultGameObjectInjectionWorld = null;
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, fixedDeltaTime;
        public static double unscaledTimeAsDouble;
    }

    public enum KeyCode { B, E, F, LeftShift }

    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        // Host: what is held in the next frame (key names, Mouse0, Mouse1, Jump) and the axes.
        public static void set(IEnumerable<string> names, Dictionary<string, float> axis_values)
        {
            before = held;
            held = new HashSet<string>(names);
            axes = axis_values;
        }

        static bool down(string name) => held.Contains(name) && !before.Contains(name);
        public static bool GetKeyDown(KeyCode key) => down(key.ToString());
        public static bool GetMouseButton(int button) => held.Contains("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => down("Mouse" + button);
        public static bool GetButtonDown(string buttonName) => down(buttonName);
        /// <summary>
        /// An axis that was not set reads as 0 here, while the engine throws for an axis missing
        /// from its input settings; values are raw, with no smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);

        public float this[int i]
        {
            get => i == 0 ? x : i == 1 ? y : z;
            set {
                if (i == 0) x = value;
                else if (i == 1) y = value;
                else z = value;
            }
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public void Normalize() => this = normalized;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }

        static Quaternion about(float ax, float ay, float az, float degrees)
        {
            float half = degrees * MathF.PI / 360, s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }

        // Degrees, turned about z first, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => about(0, 1, 0, y) * about(1, 0, 0, x) * about(0, 0, 1, z);

        public Vector3 eulerAngles => new Vector3(
            degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            degrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
            degrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

        static float degrees(float radians) => (radians * 180 / MathF.PI + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color blue => new Color(0, 0, 1);
        public static Color red => new Color(1, 0, 0);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Round(float f) => MathF.Round(f); // halves to even
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();
        public static float value => (float)source.NextDouble();
        /// <summary>
        /// NextDouble stays below 1, so maxInclusive is never returned, though the engine's float
        /// Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        // A writable folder; the host may point it elsewhere.
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game_save")).FullName;
    }

    public class SerializeField : Attribute { }
    public class DisallowMultipleComponent : Attribute { }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class ScriptableObject : Object { }
    public class Texture2D : Object { }

    public class RenderTexture : Object
    {
        public int width, height, depth;
        public bool enableRandomWrite;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public bool Create() => true;
        public void Release() => Debug.Log($"RenderTexture.Release {width}x{height}");
    }

    // There is no GPU here: the shader logs what it is given.
    public class ComputeShader : Object
    {
        public void SetTexture(int kernelIndex, string name, RenderTexture texture) =>
            Debug.Log($"ComputeShader.SetTexture kernel {kernelIndex} \"{name}\" {texture.width}x{texture.height} random write {texture.enableRandomWrite}");

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) =>
            Debug.Log($"ComputeShader.Dispatch kernel {kernelIndex} {threadGroupsX}x{threadGroupsY}x{threadGroupsZ} thread groups");
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}
