// A plain stand-in for the Unity 4 engine, with no renderer, sound or physics engine:
// objects, the scene graph, MonoBehaviour calls and the frame loop that the host runs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Object, GameObject, Component, MonoBehaviour and Transform over plain
    /// lists. Engine drives each frame: it starts new behaviours, runs FixedUpdate and rigidbody
    /// steps unless time is paused, and then runs Update. GameObjects made while Engine.Loading is
    /// set stay out of the scene list, and none of their components are registered. Transform works
    /// out world values on every read by walking up the parent chain.
    /// </summary>
    public enum Space { World, Self }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane }

    public class Object
    {
        public string name = string.Empty;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed;
            bool bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal virtual Object Copy() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            // Copies only the component itself here, while Unity's Instantiate of a component
            // clones its whole GameObject and returns the matching component of the copy.
            return go != null ? go.Clone(null, true) : original.Copy();
        }

        // Destroy and DestroyImmediate both act at once here.
        public static void Destroy(Object o)
        {
            if (o == null) return;
            if (o is GameObject) ((GameObject)o).Remove();
            else if (o is Component) ((Component)o).Remove();
            else o.destroyed = true;
        }
        public static void DestroyImmediate(Object o) { Destroy(o); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;
        public int layer;
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject(string name)
        {
            this.name = name;
            inScene = !Engine.Loading;
            AddInternal(new Transform());
            if (inScene) Engine.Objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// Only sets the flag here, while Unity also sends OnEnable or OnDisable to the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            AddInternal(c);
            return c;
        }

        internal void AddInternal(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (inScene) Engine.Register(c);
            c.Added();
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components) if (c is T) return (T)c;
            return null;
        }
        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }
        // Self first, then depth-first; inactive objects and what is under them are left out.
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, List<T> found) where T : Component
        {
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components) if (c is T) found.Add((T)c);
            foreach (Transform child in t.children) Collect(child, found);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            // Every primitive gets a CapsuleCollider here, while Unity gives a sphere a
            // SphereCollider, a cube a BoxCollider and a plane a MeshCollider.
            go.AddComponent<CapsuleCollider>();
            return go;
        }

        // A deep copy of the hierarchy with its components and their fields.
        internal GameObject Clone(Transform parent, bool root)
        {
            GameObject go = new GameObject(root ? name + "(Clone)" : name);
            go.layer = layer;
            go.tag = tag;
            go.isStatic = isStatic;
            go.active = active;
            Transform t = go.transform, src = transform;
            t.localPosition = src.localPosition;
            t.localRotation = src.localRotation;
            t.localScale = src.localScale;
            if (parent != null) t.SetParentLocal(parent);
            for (int i = 1; i < components.Count; i++) go.AddInternal(components[i].CloneFor());
            foreach (Transform child in src.children.ToArray()) child.gameObject.Clone(t, false);
            return go;
        }

        internal void Remove()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Remove();
            transform.SetParentLocal(null);
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Collider collider { get { return gameObject.collider; } }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }

        internal virtual void Added() { }
        internal virtual Component CloneFor() { return (Component)MemberwiseClone(); }
        internal void Remove()
        {
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal override Component CloneFor()
        {
            MonoBehaviour m = (MonoBehaviour)base.CloneFor();
            m.started = false;
            return m;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // Keeps the world pose, as Unity does.
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                SetParentLocal(value);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            }
        }
        internal void SetParentLocal(Transform p)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public Transform FindChild(string n)
        {
            // Matches only the exact name of a direct child, while Unity also accepts a
            // slash-separated path to a deeper child.
            foreach (Transform c in children) if (c.name == n) return c;
            return null;
        }
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentTransform == null ? m : parentTransform.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void LookAt(Vector3 target, Vector3 worldUp)
        {
            Vector3 d = target - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }

        internal override Component CloneFor() { throw new InvalidOperationException(); }
    }

    // The frame loop: the host calls Frame once a frame. Reset clears the scene and the engine's state.
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static bool Loading;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        internal static readonly List<MeshCollider> MeshColliders = new List<MeshCollider>();
        static readonly Dictionary<Type, MethodInfo[]> Methods = new Dictionary<Type, MethodInfo[]>();
        public static int FrameCount { get; private set; }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour) Behaviours.Add((MonoBehaviour)c);
            if (c is Rigidbody) Bodies.Add((Rigidbody)c);
            if (c is MeshCollider) MeshColliders.Add((MeshCollider)c);
        }

        // The live GameObjects of the scene.
        public static List<GameObject> SceneObjects()
        {
            Objects.RemoveAll(o => o.destroyed);
            return new List<GameObject>(Objects);
        }

        public static void Reset()
        {
            Objects.Clear();
            Behaviours.Clear();
            Bodies.Clear();
            MeshColliders.Clear();
            Resources.Cache.Clear();
            LayerMask.Layers = null;
            PlayerPrefs.Values = null;
            Time.timeScale = 1f;
            Random.seed = 0;
            Application.QuitRequested = false;
            Input.Clear();
            FrameCount = 0;
        }

        public static void Frame()
        {
            Behaviours.RemoveAll(b => b.destroyed);
            Bodies.RemoveAll(b => b.destroyed);
            MeshColliders.RemoveAll(c => c.destroyed);
            MonoBehaviour[] live = Behaviours.ToArray();
            foreach (MonoBehaviour b in live)
            {
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Call(b, 0);
                }
            }
            if (Time.timeScale > 0f)
            {
                // FixedUpdate runs at most once a frame here, while Unity runs it as many times as
                // fixed steps fit into the elapsed time.
                foreach (MonoBehaviour b in live) if (Runs(b)) Call(b, 2);
                foreach (Rigidbody r in Bodies.ToArray()) if (r.gameObject.activeInHierarchy) r.Step(Time.deltaTime);
            }
            foreach (MonoBehaviour b in live) if (Runs(b) && b.started) Call(b, 1);
            Input.EndFrame();
            FrameCount++;
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void Call(MonoBehaviour b, int which)
        {
            MethodInfo[] m;
            Type t = b.GetType();
            if (!Methods.TryGetValue(t, out m))
            {
                BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                // Only these three messages are looked up and sent, while Unity also calls Awake,
                // OnEnable, LateUpdate and others.
                m = new[] { t.GetMethod("Start", f, null, Type.EmptyTypes, null), t.GetMethod("Update", f, null, Type.EmptyTypes, null), t.GetMethod("FixedUpdate", f, null, Type.EmptyTypes, null) };
                Methods[t] = m;
            }
            if (m[which] != null)
            {
                try { m[which].Invoke(b, null); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }
}
