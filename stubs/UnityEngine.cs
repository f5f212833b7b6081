// Stand-in for the Unity engine, which is not here and is not rebuilt: only the members the plug-in
// calls, with real vector math and collider overlap, plus MonoBehaviour.RunFrame for the host to run
// one frame. Written from the plug-in's calls, not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = string.Empty;

        /// <summary>
        /// The live components of type T on active game objects.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Component =>
            GameObject.All.Where(x => x.activeInHierarchy).SelectMany(x => x.Components.OfType<T>()).ToArray();

        /// <summary>
        /// Destroys a component, or a game object with its children and components, calling
        /// OnDestroy on each behaviour.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target is GameObject gameObject)
            {
                foreach (var child in GameObject.All.Where(x => x.transform.parent == gameObject.transform).ToList()) Destroy(child);
                foreach (var component in gameObject.Components.ToList()) Destroy(component);
                GameObject.All.Remove(gameObject);
            }
            else if (target is Component component)
            {
                (component as MonoBehaviour)?.Send("OnDestroy");
                component.gameObject.Components.Remove(component);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new();
        internal readonly List<Component> Components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            All.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// The engine calls a behaviour's Awake as soon as it is added.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        public T? GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; } = null!;
        public Transform transform => gameObject.transform;
        public T? GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Position and rotation are kept in world space.
    /// </summary>
    public sealed class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 lossyScale { get; set; } = new(1f, 1f, 1f);
        public Transform? parent { get; set; }

        public bool IsChildOf(Transform parent)
        {
            for (var current = this; current is not null; current = current.parent)
                if (current == parent) return true;
            return false;
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs one frame: advances Time one fixed step, then calls Update on every behaviour of an
        /// active game object.
        /// </summary>
        public static void RunFrame()
        {
            Time.Advance();
            foreach (var behaviour in FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None)) behaviour.Send("Update");
        }

        /// <summary>
        /// Calls the message method declared nearest to the behaviour's own type, if any.
        /// </summary>
        internal void Send(string message)
        {
            for (var type = GetType(); type is not null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method is null) continue;
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }

    public static class Time
    {
        private const float FrameSeconds = 0.02f;
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance() => unscaledTime = ++frameCount * FrameSeconds;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 right => new(1f, 0f, 0f);
        public static Vector3 up => new(0f, 1f, 0f);
        public static Vector3 forward => new(0f, 0f, 1f);
        public float sqrMagnitude => Dot(this, this);

        public void Normalize()
        {
            var length = MathF.Sqrt(sqrMagnitude);
            this = length > 1e-5f ? this * (1f / length) : default;
        }

        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a - b).sqrMagnitude);
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new(0f, 0f, 0f, 1f);

        /// <summary>
        /// Rotates the vector: v + 2w(u × v) + u × 2(u × v), with u the vector part.
        /// </summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var axis = new Vector3(rotation.x, rotation.y, rotation.z);
            var twice = Vector3.Cross(axis, point) * 2f;
            return point + twice * rotation.w + Vector3.Cross(axis, twice);
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Physics
    {
        /// <summary>
        /// The active colliders whose shape meets the capsule; the stand-in has no layers, so the
        /// mask is not read.
        /// </summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Object.FindObjectsByType<Collider>(FindObjectsSortMode.None)
                .Where(x => !(x.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) && x.Overlaps(point0, point1, radius))
                .ToArray();
    }

    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }
        internal abstract bool Overlaps(Vector3 point0, Vector3 point1, float radius);
    }

    /// <summary>
    /// An upright capsule standing on its transform's position, scaled like the transform.
    /// </summary>
    public sealed class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override bool Overlaps(Vector3 point0, Vector3 point1, float otherRadius)
        {
            var scale = transform.lossyScale;
            var ownRadius = radius * Math.Max(scale.x, scale.z);
            var ownHeight = Math.Max(ownRadius * 2f, height * scale.y);
            var bottom = transform.position + Vector3.up * ownRadius;
            var top = transform.position + Vector3.up * (ownHeight - ownRadius);
            return SegmentDistance(bottom, top, point0, point1) <= ownRadius + otherRadius;
        }

        /// <summary>
        /// The shortest distance between the segments p1-q1 and p2-q2.
        /// </summary>
        private static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            const float epsilon = 1e-6f;
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s = 0f, t = 0f;
            if (a <= epsilon && e <= epsilon) return Vector3.Distance(p1, p2);
            if (a <= epsilon) t = Math.Clamp(f / e, 0f, 1f);
            else
            {
                var c = Vector3.Dot(d1, r);
                if (e <= epsilon) s = Math.Clamp(-c / a, 0f, 1f);
                else
                {
                    var b = Vector3.Dot(d1, d2);
                    var denominator = a * e - b * b;
                    s = denominator > epsilon ? Math.Clamp((b * f - c * e) / denominator, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                    else if (t > 1f) { t = 1f; s = Math.Clamp((b - c) / a, 0f, 1f); }
                }
            }
            return Vector3.Distance(p1 + d1 * s, p2 + d2 * t);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Null when the process was started with -nographics, as a dedicated server is; a host may
        /// set it.
        /// </summary>
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get; set; } =
            Environment.GetCommandLineArgs().Contains("-nographics") ? Rendering.GraphicsDeviceType.Null : Rendering.GraphicsDeviceType.Vulkan;
    }

    public enum KeyCode { Return, Tab, LeftShift, RightShift }
    public enum FindObjectsSortMode { None }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null, Vulkan }
}
