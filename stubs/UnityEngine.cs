// Stand-in for the Unity engine, which can't be had here: only the members that the plug-in, the
// example and the other stand-ins call. It renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
    }

    public class ScriptableObject : Object
    {
        // Runs the object's Awake; as in Unity, an exception from it is logged and the object is
        // still returned.
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var instance = new T();
            try
            {
                typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(instance, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return instance;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        // This object's components, then each child's, down the whole hierarchy in order.
        public T[] GetComponentsInChildren<T>() where T : Component =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent) => parent.children.Add(this);
    }

    public class MonoBehaviour : Component { }

    public class Renderer : Component { }

    public class Light : Component
    {
        public Color color;
        public float intensity;
    }

    public class Mesh : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Shader : Object
    {
        private static readonly List<Shader> loaded = new List<Shader>();

        // The game loads a shader by making it.
        public Shader(string name)
        {
            this.name = name;
            loaded.Add(this);
        }

        public static Shader Find(string name) => loaded.Find(s => s.name == name);
    }

    // Blank art: the bundle is text, one asset path a line. Names match whatever their case, with
    // \ and / alike; each asset is made on its first load, and later loads return it.
    public class AssetBundle : Object
    {
        private Dictionary<string, Object> assets;

        public static AssetBundle LoadFromStream(Stream stream) =>
            new AssetBundle { assets = new StreamReader(stream).ReadToEnd().Split('\n').Where(l => l.Trim() != "").ToDictionary(Key, l => (Object)null) };

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            var key = Key(name);
            if (!assets.TryGetValue(key, out var asset))
                return null;
            return (T)(asset ?? (assets[key] = new T { name = Path.GetFileNameWithoutExtension(name.Replace('\\', '/')) }));
        }

        private static string Key(string name) => name.Trim().Replace('\\', '/').ToLowerInvariant();
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine($"[Error] {message}");
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
