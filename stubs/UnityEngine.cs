// Stand-in for the Unity engine: a plain replacement of the members True Royal Buff and its host use, with no real engine behind it.
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies only the name, with "(Clone)" appended, and no components, unlike Unity.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = new GameObject { name = original.name + "(Clone)" };
            clone.transform.parent = parent;
            return clone;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine, nested enumerators included, to its end before returning, whereas
        /// Unity steps it across frames and returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                IEnumerator nested = routine.Current as IEnumerator;
                if (nested != null)
                {
                    StartCoroutine(nested);
                }
            }
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation;
    }

    public class GameObject : Object
    {
        public Transform transform;

        public GameObject()
        {
            transform = new Transform { gameObject = this };
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            MethodInfo awake = typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (awake != null)
            {
                awake.Invoke(component, null);
            }
            return component;
        }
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

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static readonly Quaternion identity = new Quaternion { w = 1f };
    }

    public class WaitForSeconds
    {
        /// <summary>
        /// Ignores the seconds. Nothing waits here, unlike Unity.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AssetBundle : Object
    {
        private string[] assetNames;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            string text = new StreamReader(stream).ReadToEnd();
            return new AssetBundle { assetNames = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries) };
        }

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            return Array.IndexOf(assetNames, name) >= 0 ? new T { name = name } : null;
        }
    }
}
