// Stand-in for the Unity engine: what it does for the calls made here, with no rendering.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Every object that exists, as Resources.FindObjectsOfTypeAll sees them.
        internal static readonly List<Object> all = new List<Object>();

        protected Object() => all.Add(this);

        public string name { get; set; } = "";

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            all.Add(copy);
            return copy;
        }

        // No overload runs through another; nothing here has a position.
        public static Object Instantiate(Object original) => Clone(original, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Clone(original, parent);

        /// <summary>
        /// Position and rotation are ignored here; Unity places the clone at them.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Clone(original, parent);

        // A component is cloned with its whole GameObject, and its copy there is returned.
        private static Object Clone(Object original, Transform parent)
        {
            // Any other Object, such as a Material, fails this cast, while Unity's Instantiate
            // clones it too.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var copy = source.Clone();
            copy.transform.SetParent(parent);
            return original is GameObject ? copy : copy.components[source.components.IndexOf((Component)original)];
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Only Awake runs, even on an inactive GameObject; Unity defers Awake until activation and
        /// also calls OnEnable and later Start.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            var component = Add(Activator.CreateInstance<T>());
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
            return component;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            activeSelf || includeInactive
                ? components.OfType<T>()
                    .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive)))
                    .ToArray()
                : new T[0];

        private T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Clone()
        {
            var copy = new GameObject(name + "(Clone)") { activeSelf = activeSelf };
            foreach (var component in components.Where(c => !(c is Transform)))
                copy.Add((Component)component.Copy());
            foreach (var child in transform.children)
                child.gameObject.Clone().transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        // Each transform here gets a parent once, when it is built or cloned.
        public void SetParent(Transform parent) => parent?.children.Add(this);
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
    }

    public class MonoBehaviour : Component
    {
        // Each running coroutine, with the seconds it still waits.
        private static readonly Dictionary<IEnumerator, float> running = new Dictionary<IEnumerator, float>();

        public void StartCoroutine(IEnumerator routine) => Resume(routine);

        // The host's frame: each routine whose wait is over resumes.
        public static void StepFrame(float deltaTime)
        {
            foreach (var routine in running.Keys.ToList())
                if ((running[routine] -= deltaTime) <= 0f)
                    Resume(routine);
        }

        private static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
                running[routine] = (routine.Current as WaitForSeconds)?.seconds ?? 0f;
            else
                running.Remove(routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.all.OfType<T>().ToArray();
    }

    public class Material : Object
    {
        private readonly string[] shaderProperties;
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(string name, params string[] shaderProperties)
        {
            this.name = name;
            this.shaderProperties = shaderProperties;
        }

        public bool HasProperty(string name) => shaderProperties.Contains(name);
        // Stores any name, as the engine does.
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        // Takes the size from a PNG's header; anything else is refused.
        public bool LoadImage(byte[] data)
        {
            // Only PNG passes and no pixels are decoded; Unity's LoadImage also reads JPG.
            if (data.Length < 24 || BinaryPrimitives.ReadUInt64BigEndian(data) != 0x89504E470D0A1A0A)
                return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public enum TextureFormat
    {
        RGBA32
    }

    public enum TextureWrapMode
    {
        Repeat
    }

    public enum FilterMode
    {
        Bilinear
    }

    public struct Vector3
    {
    }

    public struct Quaternion
    {
    }
}
