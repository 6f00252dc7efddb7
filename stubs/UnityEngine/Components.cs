// Stand-in for the Unity engine: renderers, materials, colliders and raycasts, the camera, text,
// sound and loaded resources. Nothing is drawn or heard: a sound prints its name when it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Texture t; textures.TryGetValue(propertyName, out t); return t; }
    }

    public class Renderer : Behaviour
    {
        Material current;
        bool own;
        // The mesh's bounds in the object's own space, as the scene sets them.
        public Bounds localBounds;

        public Material sharedMaterial { get { return current; } set { current = value; own = false; } }

        // As Unity: the first read gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!own && current != null) current = new Material(current);
                own = true;
                return current;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>
        /// Unity's bounds is a world-space box whose size grows with the transform's scale and
        /// rotation. Here only the centre is transformed, and the size stays localBounds.size.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.TransformPoint(localBounds.center), localBounds.size); } }
    }

    // A sphere of the given radius around the renderer's bounds centre, or the transform's position.
    public class Collider : Behaviour
    {
        public float radius = 0.5f;

        internal Vector3 center { get { Renderer r = renderer; return r != null ? r.bounds.center : transform.position; } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "BallElement" };
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        }

        // The nearest enabled collider of an active object on a layer in the mask, in front of the origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = maxDistance };
            Vector3 d = direction.normalized;
            foreach (Collider c in EngineHost.All<Collider>(true))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 centre = c.center, oc = centre - origin;
                float r = c.radius * c.transform.scale, along = Vector3.Dot(oc, d), miss = Vector3.Dot(oc, oc) - along * along;
                if (miss > r * r) continue;
                float t = along - MathF.Sqrt(r * r - miss);
                if (t < 0 || t > hit.distance) continue;
                hit.collider = c;
                hit.distance = t;
                hit.point = origin + d * t;
                hit.normal = (hit.point - centre).normalized;
            }
            return hit.collider != null;
        }
    }

    // A plain orthographic camera looking along its forward.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                // Unity's Camera.main is the first enabled camera tagged MainCamera. This stub
                // takes the first enabled camera whatever its tag.
                foreach (Camera c in EngineHost.All<Camera>(true)) if (c.enabled) return c;
                return null;
            }
        }

        float unit { get { return 2 * orthographicSize / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, 0);
            return new Ray(transform.position + transform.rotation * offset, transform.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(v.x / unit + Screen.width / 2f, v.y / unit + Screen.height / 2f, v.z);
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    // Prints "sound: NAME" when it plays and "stop: NAME" when a playing sound is stopped.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// In Unity isPlaying is read-only and turns false when the clip ends. Here it stays true
        /// until Stop.
        /// </summary>
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + clip.name);
        }

        public void Stop()
        {
            if (isPlaying) Console.WriteLine("stop: " + clip.name);
            isPlaying = false;
        }
    }

    // The art is missing: each path loads a blank placeholder material named after it.
    public static class Resources
    {
        static readonly Dictionary<string, Material> loaded = new Dictionary<string, Material>();

        public static Object Load(string path)
        {
            if (!loaded.ContainsKey(path)) loaded[path] = new Material(path);
            return loaded[path];
        }
    }
}
