// Stand-in for the Unity engine: objects, behaviours, frames, coroutines, input, a clock and a
// sphere-trigger physics step, with only the members that src/ and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        internal Num.Vector3 numerics => new Num.Vector3(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public class ScriptableObject
    {
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        /// <summary>
        /// Children are not moved with their parent here, unlike Unity, where a parent's movement
        /// carries its children.
        /// </summary>
        public Vector3 position;
        public Transform parent;
        Num.Quaternion rotation = Num.Quaternion.Identity;

        public Vector3 forward => Turn(Num.Vector3.UnitZ);
        public Vector3 up => Turn(Num.Vector3.UnitY);

        // Degrees about the object's own axes, z then x then y, as the engine does.
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation *= Num.Quaternion.CreateFromYawPitchRoll(yAngle * MathF.PI / 180, xAngle * MathF.PI / 180, zAngle * MathF.PI / 180);
        }

        Vector3 Turn(Num.Vector3 axis)
        {
            var v = Num.Vector3.Transform(axis, rotation);
            return new Vector3(v.X, v.Y, v.Z);
        }
    }

    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only flips the flag here; Unity also sends OnEnable or OnDisable to the object's
        /// behaviours at once.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Returns nothing here, while Unity's returns a Coroutine; as in Unity, the routine runs
        /// to its first yield at once.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        internal Vector3 force;

        public void AddForce(Vector3 force) => this.force += force;
    }

    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public enum KeyCode
    {
        Space,
        Escape,
        Mouse0
    }

    public static class Input
    {
        // Held by the host: the keys down now and the value of each axis.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

        /// <summary>
        /// Gives the host's value at once, while Unity eases keyboard axes toward the pressed
        /// value.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && heldBefore.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at one step here; in Unity it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.step;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    // The host's side of the engine: scene builders, the start of a run, and its frames.
    public static class Engine
    {
        public const float step = 0.02f;
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static bool quit;
        internal static int frame;
        internal static string current, pending;
        internal static List<GameObject> objects = new List<GameObject>();
        static List<(IEnumerator routine, int frame)> waiting = new List<(IEnumerator, int)>();
        static HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

        internal static double time => frame * (double)step;

        public static void Start(string scene, string microphoneWav)
        {
            frame = 0;
            quit = false;
            Input.heldBefore.Clear();
            Microphone.Open(microphoneWav);
            Build(scene);
        }

        // Runs one frame; input stands for the UI events, handled after Start and before Update.
        public static void Frame(Action input = null)
        {
            frame++;
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "OnEnable");
                Send(behaviour, "Start");
            }
            Catch(() => { input?.Invoke(); return null; });
            foreach (var behaviour in Behaviours().Where(b => b.started))
            {
                Send(behaviour, "Update");
            }
            foreach (var (routine, _) in waiting.Where(w => w.frame <= frame).ToList())
            {
                waiting.RemoveAll(w => w.routine == routine);
                Resume(routine);
            }
            Physics();
            Input.heldBefore = new HashSet<KeyCode>(Input.held);
            if (pending != null)
            {
                Stop();
                Build(pending);
            }
        }

        public static void Stop()
        {
            foreach (var behaviour in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, "OnDisable");
            }
            objects.Clear();
            waiting.Clear();
            touching.Clear();
        }

        static void Build(string scene)
        {
            pending = null;
            current = scene;
            scenes[scene]();
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>();

        internal static void Resume(IEnumerator routine)
        {
            if (Catch(() => routine.MoveNext()) is true)
            {
                int frames = routine.Current is WaitForSeconds wait ? (int)Math.Ceiling(wait.seconds / step - 1e-4) : 1;
                waiting.Add((routine, frame + Math.Max(frames, 1)));
            }
        }

        static void Physics()
        {
            foreach (var body in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
            {
                // No gravity or drag here, unlike a Unity Rigidbody, which falls by default; force
                // times step matches Unity's default force mode at mass 1.
                body.velocity += body.force * step;
                body.force = default;
                body.transform.position += body.velocity * step;
            }
            var colliders = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider>()).Where(c => c != null).ToList();
            var now = new HashSet<(Collider, Collider)>(
                from trigger in colliders.Where(c => c.isTrigger)
                from other in colliders.Where(c => c.gameObject.GetComponent<Rigidbody>() != null && c != trigger)
                where Num.Vector3.Distance(trigger.transform.position.numerics, other.transform.position.numerics) <= trigger.radius + other.radius
                select (trigger, other));
            foreach (var pair in now.Union(touching).ToList())
            {
                string message = !touching.Contains(pair) ? "OnTriggerEnter" : now.Contains(pair) ? "OnTriggerStay" : "OnTriggerExit";
                // Only the trigger's behaviours get the message here; Unity also sends it to the
                // other collider's object.
                foreach (var behaviour in pair.Item1.gameObject.components.OfType<MonoBehaviour>())
                {
                    Send(behaviour, message, pair.Item2);
                }
            }
            touching = now;
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                Catch(() => method.Invoke(behaviour, args));
            }
        }

        // Prints an exception as the engine's console does, and goes on.
        static object Catch(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                e = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine($"{e.GetType().Name}: {e.Message}");
                return null;
            }
        }
    }
}
