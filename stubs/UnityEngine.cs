// A stand-in for the Unity engine, with only what the game's scripts use and the little that the
// example host needs to hold and drive a scene. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Set by the host, as are Application.Quitting and SceneManager.Loading.
        public static Action<Object> Destroyed;

        public static void Destroy(Object obj)
        {
            // Unity delays destruction until after the current Update loop. Here the hook runs at
            // once, so the host drops the object in the middle of the frame.
            Destroyed?.Invoke(obj);
        }
    }

    public class GameObject : Object
    {
        public readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class MonoBehaviour : Component
    {
        // Each started coroutine with the seconds it still waits; the host resumes it when they run out.
        public readonly Dictionary<IEnumerator, float> Routines = new Dictionary<IEnumerator, float>();

        public void StartCoroutine(IEnumerator routine)
        {
            // Unity runs a new coroutine at once up to its first yield. This stub only records it
            // with no wait, and nothing runs until the host's next routine pass.
            Routines[routine] = 0;
        }
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public float speed = 1;

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out var value) && value;
        }
    }

    public class Collider2D : Component
    {
        // The width and height of the box around the object's position.
        public Vector3 size;

        public bool IsTouching(Collider2D other)
        {
            var a = transform.position;
            var b = other.transform.position;
            // Unity reports contacts found by its physics step; this stub checks box overlap at
            // the current positions on every call.
            return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y;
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

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(Vector3 a, float factor)
        {
            return new Vector3(a.x * factor, a.y * factor, a.z * factor);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Unlike Unity, values stay in memory and are never saved.
        /// </summary>
        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out var value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static Action Quitting;

        public static void Quit()
        {
            Quitting?.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Action<int> Loading;

        public static void LoadScene(int sceneBuildIndex)
        {
            Loading?.Invoke(sceneBuildIndex);
        }
    }
}
