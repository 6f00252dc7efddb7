// Stand-in for the Unity engine: objects, game objects, components, scripts, transforms and
// coroutines. EngineHost runs them; nothing here renders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As Unity: a destroyed object tests false.
        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only the name, tag, layer, position and rotation carry over: Unity also copies every
            // component and child and accepts any Object, while a Component passed here throws
            // InvalidCastException.
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        // Takes effect at the end of the frame, or after t seconds.
        public static void Destroy(Object obj, float t = 0)
        {
            EngineHost.destroys.Add(new KeyValuePair<Object, double>(obj, EngineHost.now + t));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.All<T>(true); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineHost.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake, and OnEnable on an active object, inside AddComponent; here they
            // wait for the next EngineHost.Step.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour) EngineHost.behaviours.Add(component as MonoBehaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            // Deactivating sends nothing, where Unity sends OnDisable; activation reaches scripts
            // only once a frame has run.
            active = value;
            if (!was && activeInHierarchy && EngineHost.loaded) EngineHost.Enable(this);
        }

        public static GameObject Find(string name)
        {
            // Only exact names match; Unity's Find also accepts hierarchy paths separated by
            // slashes.
            foreach (GameObject o in EngineHost.objects) if (o.name == name && o.activeInHierarchy) return o;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        internal bool awoken, started;

        // Runs the routine to its first yield now; EngineHost resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            if (c.MoveNext()) EngineHost.coroutines.Add(c);
            return c;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, next = EngineHost.now + time, rate = repeatRate });
        }

        // Calls the named message, private or public, on the most derived class that declares it;
        // an exception is printed, as Unity logs it, and the frame goes on.
        internal void Send(string message)
        {
            string key = GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(this, null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // As Unity, a new parent keeps the world position and rotation.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                // World scale is not kept: localScale stays as it was, while Unity's parent setter
                // keeps world scale as well.
                position = p;
                rotation = r;
            }
        }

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

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        internal float scale { get { return localScale.x * (parentTransform == null ? 1 : parentTransform.scale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? v : parentTransform.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
    }

    public class YieldInstruction { }

    public class WaitForFixedUpdate : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool afterFixedUpdate;
        internal int resumeFrame;
        internal double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        // Runs to the next yield and notes when to go on; false once the routine has ended.
        internal bool MoveNext()
        {
            try { if (!routine.MoveNext()) return false; }
            catch (Exception e) { Console.WriteLine(e); return false; }
            afterFixedUpdate = routine.Current is WaitForFixedUpdate;
            // Any other yielded value, a nested Coroutine included, resumes on the next frame,
            // where Unity waits for a yielded Coroutine to finish.
            resumeFrame = EngineHost.frame + 1;
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            resumeAt = wait == null ? 0 : EngineHost.now + wait.seconds;
            return true;
        }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class HideInInspector : Attribute { }
}
