// Stand-in for the Unity engine: plain physics. Colliders are axis-aligned boxes, rigidbodies move by
// their velocity without gravity or push-back, and touching pairs get trigger and collision messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Every shape becomes an axis-aligned box built from this half size, and Bounds ignores
        /// the transform's rotation, unlike Unity, whose colliders turn with their object.
        /// </summary>
        internal virtual Vector3 HalfSize => Vector3.zero;

        internal (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                var s = transform.lossyScale;
                var middle = transform.position + Vector3.Scale(center, s);
                var half = HalfSize;
                half = new Vector3(Math.Abs(half.x * s.x), Math.Abs(half.y * s.y), Math.Abs(half.z * s.z));
                return (middle - half, middle + half);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfSize => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// A sphere here is the box that encloses it, so that box's corners count as hits and
        /// overlaps, unlike Unity, which tests the true sphere.
        /// </summary>
        internal override Vector3 HalfSize => Vector3.one * radius;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    public enum ForceMode
    {
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public RigidbodyConstraints constraints;
        private Vector3? _movePosition;
        private Quaternion? _moveRotation;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>Takes effect at the next physics step, in place of this step's velocity.</summary>
        public void MovePosition(Vector3 target) => _movePosition = target;

        public void MoveRotation(Quaternion target) => _moveRotation = target;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.Impulse ? force / mass : force;

        /// <summary>
        /// Physics.gravity is never applied here, so a body keeps its velocity until something
        /// changes it, unlike Unity, which adds gravity to bodies that use it.
        /// </summary>
        internal void Step(float dt)
        {
            position = _movePosition ?? position + velocity * dt;
            if (_moveRotation.HasValue)
                rotation = _moveRotation.Value;
            _movePosition = null;
            _moveRotation = null;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;

        /// <summary>The other body's object, or the collider's own when it has no body.</summary>
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> Contacts = new HashSet<(Collider, Collider)>();

        private static List<Collider> Colliders(int layerMask = ~0) => Object.FindObjectsOfType<Collider>()
            .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();

        private static bool Overlap(Collider a, Collider b)
        {
            var (aMin, aMax) = a.Bounds;
            var (bMin, bMax) = b.Bounds;
            return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>The nearest hit; a collider that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            var best = float.MaxValue;
            foreach (var collider in Colliders(layerMask))
            {
                var (min, max) = collider.Bounds;
                float near = 0f, far = maxDistance;
                for (var axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(dir, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi)
                            far = -1f;
                        continue;
                    }

                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }

                var inside = origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y && origin.z > min.z && origin.z < max.z;
                if (near <= far && !inside && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit {collider = collider, distance = near};
                }
            }

            return hitInfo.collider;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Colliders().Where(c =>
        {
            var (min, max) = c.Bounds;
            var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
            return Vector3.Distance(closest, position) <= radius;
        }).ToArray();

        /// <summary>Moves the bodies, then sends the messages of the pairs that started or stopped touching.</summary>
        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                body.Step(dt);
            var colliders = Colliders();
            var touching = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Count; i++)
            for (var j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                if ((bodyA || bodyB) && bodyA != bodyB && Overlap(a, b))
                    touching.Add((a, b));
            }

            // Only enter messages, and trigger exits, are sent here. Unlike Unity, there is no
            // OnTriggerStay, OnCollisionStay or OnCollisionExit, and a Collision carries no
            // contact points or relative velocity.
            foreach (var (a, b) in touching.Where(p => !Contacts.Contains(p)))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Tell(a, b, "OnTriggerEnter", b);
                    Tell(b, a, "OnTriggerEnter", a);
                }
                else
                {
                    Tell(a, b, "OnCollisionEnter", new Collision {collider = b, rigidbody = b.attachedRigidbody});
                    Tell(b, a, "OnCollisionEnter", new Collision {collider = a, rigidbody = a.attachedRigidbody});
                }
            }

            foreach (var (a, b) in Contacts.Where(p => !touching.Contains(p) && p.Item1 && p.Item2 && (p.Item1.isTrigger || p.Item2.isTrigger)).ToList())
            {
                Tell(a, b, "OnTriggerExit", b);
                Tell(b, a, "OnTriggerExit", a);
            }

            Contacts.Clear();
            Contacts.UnionWith(touching);
        }

        /// <summary>
        /// Collisions go to the body's object; triggers to the collider's object and to its body's object.
        /// </summary>
        private static void Tell(Collider self, Collider other, string message, object argument)
        {
            var body = self.attachedRigidbody;
            var targets = message == "OnCollisionEnter"
                ? new[] {body ? body.gameObject : self.gameObject}
                : new[] {self.gameObject, body ? body.gameObject : self.gameObject}.Distinct();
            foreach (var target in targets.ToList())
                if (target.Live && other)
                    foreach (var component in target.Components.OfType<MonoBehaviour>().ToList())
                        Engine.Send(component, message, argument);
        }
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask {value = intVal};

        private static string[] _layers;

        /// <summary>Reads the layer names from the project's ProjectSettings/TagManager.asset; -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            // The names are read once from a file next to the program, and a missing file throws
            // here, which Unity never does for NameToLayer.
            _layers ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
                .SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.TrimStart().StartsWith("-"))
                .Select(l => l.Trim().TrimStart('-').Trim()).ToArray();
            return Array.IndexOf(_layers, layerName);
        }

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }
}
