// Stand-in for the Unity engine (not the engine itself): plain physics on axis-aligned boxes, with
// triggers, sphere queries and a character controller that slides against solid boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Builds plain physics over Engine's active objects: colliders give axis-aligned bounds,
    /// CharacterController.Move shifts one axis at a time out of solid boxes, and
    /// SendTriggerMessages compares overlapping pairs with the last call's set.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>
        /// The Rigidbody on this object or the nearest parent that has one.
        /// </summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// The size is never rotated, so the box stays axis-aligned, while Unity's bounds enclose
        /// the rotated box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + transform.rotation * center, size);
    }

    public class Rigidbody : Component
    {
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        public override Bounds bounds => new Bounds(
            transform.position + center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f));

        /// <summary>
        /// Moves along Y, then X, then Z, stopping at each solid box met on the way.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            CollisionFlags flags = Slide(1, motion.y) | Slide(0, motion.x) | Slide(2, motion.z);
            isGrounded = (flags & CollisionFlags.Below) != 0;
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }

        private CollisionFlags Slide(int axis, float delta)
        {
            if (delta == 0f)
            {
                return CollisionFlags.None;
            }
            CollisionFlags flags = CollisionFlags.None;
            Vector3 position = transform.position;
            position[axis] += delta;
            transform.position = position;
            foreach (Collider solid in Physics.Colliders().Where(c => !c.isTrigger && c != this))
            {
                Bounds own = bounds;
                Bounds other = solid.bounds;
                if (!Physics.Overlap(own, other))
                {
                    continue;
                }
                position = transform.position;
                position[axis] += delta > 0f ? other.min[axis] - own.max[axis] : other.max[axis] - own.min[axis];
                transform.position = position;
                flags |= axis != 1 ? CollisionFlags.Sides : delta < 0f ? CollisionFlags.Below : CollisionFlags.Above;
            }
            return flags;
        }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();
        }

        /// <summary>
        /// Boxes that only touch do not overlap.
        /// </summary>
        internal static bool Overlap(Bounds a, Bounds b)
        {
            const float skin = 1e-4f;
            for (int axis = 0; axis < 3; axis++)
            {
                if (a.min[axis] >= b.max[axis] - skin || b.min[axis] >= a.max[axis] - skin)
                {
                    return false;
                }
            }
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Colliders().Where(c =>
                (layerMask & (1 << c.gameObject.layer)) != 0 &&
                !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) &&
                DistanceToBox(position, c.bounds) <= radius).ToArray();
        }

        private static float DistanceToBox(Vector3 point, Bounds box)
        {
            Vector3 nearest = new Vector3(
                Mathf.Clamp(point.x, box.min.x, box.max.x),
                Mathf.Clamp(point.y, box.min.y, box.max.y),
                Mathf.Clamp(point.z, box.min.z, box.max.z));
            return (point - nearest).magnitude;
        }

        /// <summary>
        /// OnTriggerEnter once when a trigger starts to overlap another collider, OnTriggerExit when
        /// they part; both go to the trigger's behaviours, disabled ones too, as in Unity. A collider
        /// that is destroyed or deactivated sends no exit.
        /// </summary>
        internal static void SendTriggerMessages()
        {
            List<Collider> colliders = Colliders();
            // Pairs need no Rigidbody here, while Unity sends trigger messages only when one of
            // the two has a Rigidbody or CharacterController.
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(
                from trigger in colliders
                where trigger.isTrigger
                from other in colliders
                where other.gameObject != trigger.gameObject && Overlap(trigger.bounds, other.bounds)
                select (trigger, other));
            foreach ((Collider trigger, Collider other) in now.Where(pair => !touching.Contains(pair)))
            {
                Notify(trigger, "OnTriggerEnter", other);
            }
            foreach ((Collider trigger, Collider other) in touching.Where(pair => !now.Contains(pair)))
            {
                if (colliders.Contains(trigger) && colliders.Contains(other))
                {
                    Notify(trigger, "OnTriggerExit", other);
                }
            }
            touching = now;
        }

        private static void Notify(Collider trigger, string message, Collider other)
        {
            // Only the trigger's scripts are told; Unity also sends the message to the other
            // collider's scripts.
            foreach (MonoBehaviour behaviour in trigger.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.awoken)
                {
                    behaviour.Send(message, other);
                }
            }
        }
    }
}
