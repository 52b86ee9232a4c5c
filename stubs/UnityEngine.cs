// Stand-in for the Unity engine, which cannot be had here: a plain in-memory scene of
// GameObjects and components with only the members the plugin, the example and the tests call.
// It renders nothing; the asset bundle it reads is the plugin's text placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; } = "";

        /// <summary>
        /// Only a null reference is false here, unlike Unity, where a destroyed object also tests
        /// false.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !(obj is null);
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Copies the hierarchy with its components and their field values. References to objects
        /// inside the hierarchy point at their copies; lists and arrays are new ones.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            var components = new List<Component>();
            GameObject copy = CopyHierarchy(original, copies, components);
            foreach (Component component in components)
            {
                CopyFields(component, copies);
            }
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            foreach (Component component in components)
            {
                ((Component)copies[component]).Wake();
            }
            return copy;
        }

        /// <summary>
        /// Does nothing here. In Unity it keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        private static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> copies, List<Component> components)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.GetComponents())
            {
                if (component is Transform)
                    continue;
                Component componentCopy = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
                copies[component] = componentCopy;
                components.Add(component);
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                CopyHierarchy(original.transform.GetChild(i).gameObject, copies, components).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>Copies the fields that the component's own classes declare onto its copy.</summary>
        private static void CopyFields(Component original, Dictionary<Object, Object> copies)
        {
            Component copy = (Component)copies[original];
            for (Type type = original.GetType(); type != typeof(Component); type = type.BaseType)
            {
                // All declared fields are copied here, private ones included, unlike Unity, which
                // copies only serialized fields.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, CopyValue(field.GetValue(original), copies));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj)
                return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return arrayCopy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    listCopy.Add(CopyValue(item, copies));
                }
                return listCopy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here. In Unity, activating runs OnEnable (and Awake the first
            // time) and deactivating runs OnDisable, so a component added while inactive is never
            // woken later here.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            Component component = Attach((Component)Activator.CreateInstance(typeof(T)));
            component.Wake();
            return (T)component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        /// <summary>This object's components first, then its children's, depth-first in order.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var found = new List<T>();
            CollectComponents(found, includeInactive);
            return found.ToArray();
        }

        internal IEnumerable<Component> GetComponents()
        {
            return components;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        private void CollectComponents<T>(List<T> found, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(components.OfType<T>());
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.CollectComponents(found, includeInactive);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>() where T : Component
        {
            // Inactive objects are searched too, unlike Unity's GetComponentInParent, which by
            // default skips inactive GameObjects.
            for (Transform t = transform; t; t = t.parent)
            {
                T component = t.GetComponent<T>();
                if (component)
                    return component;
            }
            return null;
        }

        /// <summary>Runs a MonoBehaviour's Awake and then its Start once it is active in the hierarchy.</summary>
        internal void Wake()
        {
            // Start runs right after Awake here, unlike Unity, which defers Start to just before
            // the first Update; OnEnable is never sent.
            if (!(this is MonoBehaviour) || !gameObject.activeInHierarchy)
                return;
            foreach (string message in new[] { "Awake", "Start" })
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
            }
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public void SetParent(Transform newParent)
        {
            // Local position, rotation and scale stay as they were here. Unity's SetParent by
            // default adjusts them to keep the world pose.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>Follows '/'-separated child names; null when a name is absent.</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string childName in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.name == childName);
                if (!found)
                    return null;
            }
            return found;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Mesh sharedMesh;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Shader : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// Reads the text placeholder bundle: '#' comment lines, one asset path a line, and under a
    /// prefab's line indented bone paths from the prefab root, children in the order listed.
    /// </summary>
    public class AssetBundle
    {
        private static readonly Dictionary<string, Func<Object>> assetTypes = new Dictionary<string, Func<Object>>
        {
            { ".mat", () => new Material() },
            { ".png", () => new Sprite() },
            { ".mesh", () => new Mesh() },
            { ".prefab", () => new GameObject("") },
        };

        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            GameObject prefab = null;
            using (var reader = new StreamReader(stream))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    if (line.Trim().Length == 0 || line.StartsWith("#"))
                        continue;
                    if (char.IsWhiteSpace(line[0]))
                    {
                        string bonePath = line.Trim();
                        int slash = bonePath.LastIndexOf('/');
                        Transform boneParent = slash < 0 ? prefab.transform : prefab.transform.Find(bonePath.Substring(0, slash));
                        new GameObject(bonePath.Substring(slash + 1)).transform.SetParent(boneParent);
                        continue;
                    }
                    Object asset = assetTypes[Path.GetExtension(line)]();
                    asset.name = Path.GetFileNameWithoutExtension(line);
                    bundle.assets[line] = asset;
                    prefab = asset as GameObject;
                }
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return assets.TryGetValue(name.Replace('\\', '/'), out Object asset) ? asset as T : null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On,
        TwoSided
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion()
        {
            return result;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>The game's catalog of addressable assets by key, filled by the host.</summary>
        public static readonly Dictionary<string, Object> catalog = new Dictionary<string, Object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(string key) where T : Object
        {
            return new AsyncOperationHandle<T>(catalog.TryGetValue(key, out Object asset) ? asset as T : null);
        }
    }
}
