// A plain stand-in for the Unity 4 engine, with no renderer, sound or physics engine:
// there is no gravity and there are no collisions. A Rigidbody that is not kinematic only moves
// by its velocity and turns by its angular velocity each fixed step; rays hit mesh colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Ray queries run from Physics.Raycast over Engine.MeshColliders, each collider testing its
    /// cached world-space triangles, and WheelCollider.isGrounded is built on that query;
    /// Rigidbody.Step advances a body only from its stored velocities.
    /// </summary>
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        /// <summary>
        /// Colliders other than MeshCollider get a zero-size box at their position here, unlike
        /// Unity, which gives the world box of the collider's shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>
        /// Always false here, so capsule and wheel colliders are never hit, unlike Unity, where
        /// every collider type can be raycast against.
        /// </summary>
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh mesh;
        public bool convex;
        Vector3[] world;
        int[] tris;
        Matrix4x4 worldMatrix;
        int worldVersion = -1;

        public Mesh sharedMesh { get { return mesh; } set { mesh = value; worldVersion = -1; } }

        // As in Unity, a new mesh collider takes the object's mesh.
        internal override void Added()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            if (f != null) mesh = f.sharedMesh;
        }

        Vector3[] WorldVertices()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            if (worldVersion != mesh.version || world == null || !Same(m, worldMatrix))
            {
                Vector3[] v = mesh.vertices;
                for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
                world = v;
                tris = mesh.triangles;
                worldMatrix = m;
                worldVersion = mesh.version;
            }
            return world;
        }

        static bool Same(Matrix4x4 a, Matrix4x4 b)
        {
            for (int i = 0; i < 16; i++) if (a[i / 4, i % 4] != b[i / 4, i % 4]) return false;
            return true;
        }

        public override Bounds bounds
        {
            get
            {
                if (mesh == null || mesh.vertexCount == 0) return base.bounds;
                Vector3[] v = WorldVertices();
                Bounds b = new Bounds(v[0], Vector3.zero);
                foreach (Vector3 p in v) b.Encapsulate(p);
                return b;
            }
        }

        // The nearest front face (clockwise, as Unity's mesh colliders) that the ray meets.
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            if (mesh == null || destroyed) return false;
            Vector3[] v = WorldVertices();
            bool hit = false;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
                Vector3 n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, ray.direction) >= 0f) continue;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ray.direction, q) / det;
                if (w < 0f || u + w > 1f) continue;
                float d = Vector3.Dot(e2, q) / det;
                if (d < 0f || d > distance || (hit && d >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n.normalized, distance = d, collider = this };
            }
            return hit;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public JointSpring suspensionSpring;

        // A ray down from the wheel within radius + suspensionDistance meets a collider that is
        // not on the wheel's own rigidbody.
        public bool isGrounded
        {
            get
            {
                RaycastHit hit;
                return Physics.Raycast(new Ray(transform.position, -transform.up), out hit, radius + suspensionDistance, attachedRigidbody);
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        bool kinematic;
        public bool useConeFriction;
        public RigidbodyInterpolation interpolation;
        public RigidbodyConstraints constraints;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 centerOfMass;

        // A kinematic body keeps no velocity.
        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                kinematic = value;
                if (value) velocity = angularVelocity = Vector3.zero;
            }
        }

        // One fixed step: no forces, only the velocities carried over.
        internal void Step(float dt)
        {
            // Mass, drag, angularDrag and constraints are not read, unlike Unity, where drag slows
            // the body and FreezeAll holds it still.
            if (kinematic) return;
            transform.position += velocity * dt;
            if (angularVelocity != Vector3.zero)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
            }
        }
    }

    public static class Physics
    {
        // Tries every active mesh collider but those on the ignored body; the nearest hit wins.
        internal static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, Rigidbody ignored)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (MeshCollider c in Engine.MeshColliders)
            {
                RaycastHit hit;
                if (c.enabled && !c.destroyed && c.gameObject.activeInHierarchy && (ignored == null || c.attachedRigidbody != ignored)
                    && c.Raycast(ray, out hit, distance)
                    && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }
}
