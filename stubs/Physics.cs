// Stand-in for the game engine's physics, which is not on these machines: every collider is an
// axis-aligned box of a given size round its object's position; rigidbodies move by their velocity,
// with no gravity and no contacts between bodies. Not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;
        public bool enabled = true;

        public Rigidbody attachedRigidbody => gameObject.GetComponent<Rigidbody>();
        internal Vector3 min => transform.position - size * 0.5f;
        internal Vector3 max => transform.position + size * 0.5f;

        internal bool overlaps(Collider other, int except_axis = -1)
        {
            for (int i = 0; i < 3; i++) {
                if (i != except_axis && !(min[i] < other.max[i] && other.min[i] < max[i])) return false;
            }
            return true;
        }

        // Distance along the ray to where it enters the box, or null when it misses.
        internal float? enter(Vector3 origin, Vector3 direction)
        {
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++) {
                if (direction[i] == 0) {
                    if (origin[i] < min[i] || origin[i] > max[i]) return null;
                    continue;
                }
                float a = (min[i] - origin[i]) / direction[i], b = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near <= far ? near : null;
        }
    }

    public class CharacterController : Collider
    {
        // Moves axis by axis; on an axis where it would enter a solid collider it stops at its
        // surface and reports each one it touches. Triggers entered are reported after the move.
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            List<Collider> triggers() => Physics.colliders().Where(c => c.isTrigger && c.overlaps(this)).ToList();
            var triggers_before = triggers();
            for (int i = 0; i < 3; i++) {
                if (motion[i] == 0) continue;
                float sign = Math.Sign(motion[i]), allowed = Math.Abs(motion[i]);
                var touched = new List<(Collider collider, float gap)>();
                foreach (var other in Physics.colliders().Where(c => c != this && !c.isTrigger && c.overlaps(this, i))) {
                    float gap = sign > 0 ? other.min[i] - max[i] : min[i] - other.max[i];
                    if (gap > -0.001f && gap < allowed) touched.Add((other, gap));
                }
                if (touched.Count > 0) allowed = Math.Max(0, touched.Min(t => t.gap));
                var position = transform.position;
                position[i] += sign * allowed;
                transform.position = position;
                foreach (var hit in touched.Where(t => t.gap <= allowed + 0.001f)) {
                    gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = hit.collider });
                }
            }
            foreach (var trigger in triggers().Except(triggers_before)) {
                gameObject.SendMessage("OnTriggerEnter", trigger);
            }
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        public int value;

        // The project's layer names, index by layer, as the host's settings give them.
        public static List<string> names = new List<string> { "Default" };

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => names.IndexOf(layerName);
    }

    public enum ForceMode { Force, Impulse }
    public enum RigidbodyConstraints { None }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public float drag, angularDrag = 0.05f, mass = 1;
        public Vector3 velocity;

        // A force acts over the next physics step, added up over the frames rendered before it.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.fixedDeltaTime);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);

        internal void move(float seconds)
        {
            velocity *= 1 / (1 + drag * seconds);
            transform.position += velocity * seconds;
        }
    }

    public static class Physics
    {
        internal static IEnumerable<Collider> colliders() =>
            Engine.live<Collider>().Where(c => c.enabled).ToList();

        // The nearest solid collider that the ray enters within maxDistance; one that the ray
        // starts inside is passed over.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var c in colliders().Where(c => !c.isTrigger)) {
                bool inside = Enumerable.Range(0, 3).All(i => c.min[i] < origin[i] && origin[i] < c.max[i]);
                float? distance = inside ? null : c.enter(origin, direction.normalized);
                if (distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance)) {
                    hitInfo = new RaycastHit { collider = c, distance = distance.Value };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            colliders().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
                (new Vector3(Math.Clamp(position.x, c.min.x, c.max.x), Math.Clamp(position.y, c.min.y, c.max.y),
                    Math.Clamp(position.z, c.min.z, c.max.z)) - position).magnitude <= radius);
    }
}
