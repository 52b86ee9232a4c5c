using System;
using UnityEngine;

namespace AcolyteZiggy
{
    internal static class Helpers
    {
        /// <summary>
        /// Holds the prefab copies. It stays inactive, so their components do not wake until the
        /// game spawns a copy on a model.
        /// </summary>
        private static GameObject prefabHolder;

        /// <summary>
        /// Runs one step of a skin builder. Any exception comes out as a FieldException naming the
        /// field, with the exception as its InnerException.
        /// </summary>
        public static void TryCatchThrow(string field, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                throw new FieldException(field, ex);
            }
        }

        public static T ThrowIfNull<T>(int index, string message, T value)
        {
            if (value == null)
                throw new ElementException(index, message);
            return value;
        }

        public static T ThrowIfOutOfBounds<T>(int index, string message, T[] array, int elementIndex)
        {
            if (elementIndex < 0 || elementIndex >= array.Length)
                throw new ElementException(index, message);
            return array[elementIndex];
        }

        /// <summary>
        /// Copies a bundle prefab under the inactive holder and names it as the prefab. The
        /// bundle's prefab stays untouched, since every skin clones it.
        /// </summary>
        public static GameObject ClonePrefab(GameObject prefab)
        {
            if (!prefabHolder)
            {
                prefabHolder = new GameObject("AcolyteZiggyPrefabs");
                prefabHolder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(prefabHolder);
            }
            GameObject clone = UnityEngine.Object.Instantiate(prefab, prefabHolder.transform);
            clone.name = prefab.name;
            return clone;
        }

        public static GameObject WithComponent<T>(this GameObject gameObject, Action<T> action) where T : Component
        {
            action(gameObject.AddComponent<T>());
            return gameObject;
        }

        public static Transform GetChild(Transform parent, int index, out Transform child)
        {
            child = parent.GetChild(index);
            return child;
        }
    }

    /// <summary>A skin field that failed to build; Message is the field's name.</summary>
    public class FieldException : Exception
    {
        public FieldException(string field, Exception innerException) : base(field, innerException)
        {
        }
    }

    /// <summary>An element of a skin field that failed to build, at Index in its array.</summary>
    public class ElementException : Exception
    {
        public ElementException(int index, string message) : base(message)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
