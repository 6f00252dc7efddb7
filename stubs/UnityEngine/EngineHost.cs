// Stand-in for the Unity engine: the host's part, not Unity's API. It runs the frames of the
// scene built in code (Awake and OnEnable in creation order, Start before the first Update, then
// OnMouseDown, FixedUpdate, coroutines, Update, invokes and destroys), sets the mouse and the
// touches, and empties the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float frameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static int frame;
        internal static bool loaded;
        internal static double now { get { return frame * (double)frameTime; } }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double next;
            public float rate;
        }

        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            // Saved preferences are wiped here too, whereas Unity keeps PlayerPrefs on disk
            // between runs.
            PlayerPrefs.ints.Clear();
            frame = 0;
            loaded = false;
            SetMouse(Vector3.zero, false);
            Input.heldBefore = false;
            SetTouches();
        }

        public static void SetMouse(Vector3 position, bool held)
        {
            Input.mousePosition = position;
            Input.held = held;
        }

        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }

        // Every live component of type T, of active objects only or of all.
        public static T[] All<T>(bool activeOnly)
        {
            List<T> found = new List<T>();
            foreach (GameObject o in objects)
            {
                if (activeOnly && !o.activeInHierarchy) continue;
                foreach (Component c in o.components) if (c is T) found.Add((T)(object)c);
            }
            return found.ToArray();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / frameTime); i > 0; i--) Step();
        }

        public static void Step()
        {
            loaded = true;
            frame++;
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.awoken && b.gameObject.activeInHierarchy) Wake(b);
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!Running(b) || b.started) continue;
                b.started = true;
                b.Send("Start");
            }
            RaycastHit hit;
            if (Input.GetMouseButtonDown(0) && Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, ~LayerMask.GetMask("Ignore Raycast")))
                foreach (MonoBehaviour b in Scripts(hit.collider.gameObject)) b.Send("OnMouseDown");
            // Exactly one FixedUpdate runs a frame, where Unity runs zero or more per rendered
            // frame; this loop never sends LateUpdate, OnDisable or OnDestroy.
            SendAll("FixedUpdate");
            Resume(true);
            SendAll("Update");
            Resume(false);
            foreach (Invocation i in invokes.ToArray())
            {
                if (!i.owner) invokes.Remove(i);
                for (; i.owner && now >= i.next - 1e-6; i.next += i.rate) i.owner.Send(i.method);
            }
            foreach (KeyValuePair<Object, double> d in destroys.ToArray())
            {
                if (now < d.Value - 1e-6) continue;
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
            Input.heldBefore = Input.held;
        }

        static bool Running(MonoBehaviour b) { return b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy; }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (Running(b) && b.started) b.Send(message);
        }

        static void Resume(bool afterFixedUpdate)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (c.afterFixedUpdate == afterFixedUpdate && frame >= c.resumeFrame && now >= c.resumeAt - 1e-6 && !c.MoveNext())
                    coroutines.Remove(c);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            b.awoken = true;
            b.Send("Awake");
            if (b.enabled && b.gameObject.activeInHierarchy) b.Send("OnEnable");
        }

        // An object that has just become active: its scripts wake, or are enabled again, and so do
        // its active children's.
        internal static void Enable(GameObject o)
        {
            foreach (MonoBehaviour b in Scripts(o))
            {
                if (!b.awoken) Wake(b);
                else if (b.enabled) b.Send("OnEnable");
            }
            foreach (Transform child in o.transform.children.ToArray())
                if (child.gameObject.activeSelf) Enable(child.gameObject);
        }

        static void DestroyNow(Object target)
        {
            if (target == null || target.destroyed) return;
            target.destroyed = true;
            Component c = target as Component;
            if (c != null)
            {
                c.gameObject.components.Remove(c);
                behaviours.Remove(c as MonoBehaviour);
                return;
            }
            GameObject o = (GameObject)target;
            foreach (Transform child in o.transform.children.ToArray()) DestroyNow(child.gameObject);
            o.transform.parent = null;
            foreach (Component part in o.components) part.destroyed = true;
            foreach (Component part in o.components) behaviours.Remove(part as MonoBehaviour);
            objects.Remove(o);
        }

        static List<MonoBehaviour> Scripts(GameObject o)
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (Component c in o.components) if (c is MonoBehaviour) found.Add((MonoBehaviour)c);
            return found;
        }
    }
}
