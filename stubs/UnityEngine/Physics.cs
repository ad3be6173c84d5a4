// Stand-in for UnityEngine (Unity's engine API): plain physics (Rigidbody, axis-aligned box colliders, collision and trigger messages). Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only the three position flags exist; Unity's enum also has None, the rotation freezes and
    /// combined values such as FreezeAll.
    /// </summary>
    [Flags] public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Simulate never reads angularVelocity, so bodies never turn; Unity integrates it.
        /// </summary>
        public Vector3 angularVelocity;
        public float drag;
        /// <summary>
        /// Mass is never read here, and each solid pair is resolved once, so only one body of a
        /// pair is pushed out; Unity shares the response between bodies by mass.
        /// </summary>
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;
        public RigidbodyConstraints constraints;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        /// <summary>
        /// The size comes from lossyScale alone and ignores rotation; Unity's bounds is the
        /// world-aligned box enclosing the rotated collider.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(LocalCenter), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    /// <summary>
    /// Only collider and relativeVelocity are filled in; Unity's Collision also carries contacts,
    /// gameObject, rigidbody and impulse.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    // 2D physics types (the scripts only forward their messages; nothing simulates 2D here)
    public class Collider2D : Component { }
    public class Collision2D { }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float ContactEpsilon = 0.001f;
        const float SeamHeight = 0.02f;
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static Dictionary<(Collider, Collider), Vector3> contacts = new Dictionary<(Collider, Collider), Vector3>();
        static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

        static (Collider, Collider) Pair(Collider a, Collider b) { return a.id < b.id ? (a, b) : (b, a); }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (a == null || b == null) return;
            if (ignore) ignored.Add(Pair(a, b)); else ignored.Remove(Pair(a, b));
        }
        public static bool GetIgnoreCollision(Collider a, Collider b) { return ignored.Contains(Pair(a, b)); }

        internal static void ResetState()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            ignored.Clear(); contacts.Clear(); triggers.Clear();
        }
        static Vector3 Velocity(Rigidbody rb) { return rb != null ? rb.velocity : Vector3.zero; }

        internal static void Simulate(float dt)
        {
            var bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                Vector3 v = rb.velocity;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                rb.transform.position += v * dt;
            }

            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var newContacts = new Dictionary<(Collider, Collider), Vector3>();
            var newTriggers = new HashSet<(Collider, Collider)>();

            // solid contacts: push dynamic bodies out of other solids on the axis of least penetration
            foreach (Collider a in colliders)
            {
                Rigidbody ra = bodyOf[a];
                if (a.isTrigger || ra == null || ra.isKinematic || !ra.detectCollisions) continue;
                foreach (Collider b in colliders)
                {
                    Rigidbody rb = bodyOf[b];
                    if (b == a || b.isTrigger || rb == ra || ignored.Contains(Pair(a, b)) || (rb != null && !rb.detectCollisions)) continue;
                    var key = Pair(a, b);
                    if (newContacts.ContainsKey(key)) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    Vector3 overlap = Vector3.Min(ba.max, bb.max) - Vector3.Max(ba.min, bb.min);
                    if (overlap.x < -ContactEpsilon || overlap.y < -ContactEpsilon || overlap.z < -ContactEpsilon) continue;
                    Vector3 relative = Velocity(ra) - Velocity(rb);
                    int axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
                    // seams: a body sliding on top of abutting boxes is held up, not stopped by the next box's edge
                    if (axis != 1 && overlap.y <= SeamHeight && ba.center.y > bb.center.y) axis = 1;
                    if (overlap[axis] > 0f)
                    {
                        float dir = ba.center[axis] >= bb.center[axis] ? 1f : -1f;
                        Vector3 push = Vector3.zero;
                        push[axis] = overlap[axis] * dir;
                        ra.transform.position += push;
                        Vector3 v = ra.velocity;
                        if (v[axis] * dir < 0f) { v[axis] = 0f; ra.velocity = v; }
                    }
                    if (contacts.TryGetValue(key, out Vector3 previous) && relative.sqrMagnitude < previous.sqrMagnitude) relative = previous;
                    newContacts[key] = relative;
                }
            }

            // triggers: need a rigidbody on one side
            foreach (Collider t in colliders.Where(c => c.isTrigger))
                foreach (Collider o in colliders)
                {
                    if (o == t || (bodyOf[t] == null && bodyOf[o] == null) || ignored.Contains(Pair(t, o))) continue;
                    if (bodyOf[t] != null && bodyOf[t] == bodyOf[o]) continue;
                    if (t.bounds.Intersects(o.bounds)) newTriggers.Add(Pair(t, o));
                }

            var oldContacts = contacts; var oldTriggers = triggers;
            contacts = newContacts; triggers = newTriggers;

            foreach (var kv in newContacts)
            {
                bool isNew = !oldContacts.ContainsKey(kv.Key);
                SendCollision(kv.Key.Item1, kv.Key.Item2, kv.Value, isNew ? "OnCollisionEnter" : "OnCollisionStay");
            }
            foreach (var kv in oldContacts.Where(kv => !newContacts.ContainsKey(kv.Key)))
                SendCollision(kv.Key.Item1, kv.Key.Item2, Vector3.zero, "OnCollisionExit");
            foreach (var pair in newTriggers)
                SendTrigger(pair, oldTriggers.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in oldTriggers.Where(p => !newTriggers.Contains(p)))
                SendTrigger(pair, "OnTriggerExit");
        }

        static IEnumerable<GameObject> Receivers(Collider c)
        {
            if (c.destroyed || c.gameObject == null || c.gameObject.destroyed) yield break;
            yield return c.gameObject;
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) yield return rb.gameObject;
        }

        static void SendCollision(Collider a, Collider b, Vector3 relativeAB, string message)
        {
            foreach (GameObject go in Receivers(a).ToArray())
                go.SendMessage(message, new Collision { collider = b, relativeVelocity = relativeAB }, SendMessageOptions.DontRequireReceiver);
            foreach (GameObject go in Receivers(b).ToArray())
                go.SendMessage(message, new Collision { collider = a, relativeVelocity = -relativeAB }, SendMessageOptions.DontRequireReceiver);
        }

        static void SendTrigger((Collider, Collider) pair, string message)
        {
            foreach (GameObject go in Receivers(pair.Item1).ToArray()) go.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            foreach (GameObject go in Receivers(pair.Item2).ToArray()) go.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }
    }
}
