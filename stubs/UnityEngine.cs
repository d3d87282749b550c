// Stand-in for the Unity engine, which can't be had here: only the members that src/, the example
// and the tests call, plus the engine's part (Engine): Awake when a component is added, Start
// before the first frame, and coroutines carried on by the frames in game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// The engine's player loop. A test or the example runs the frames; no real time passes.
    /// </summary>
    public static class Engine
    {
        static float time;
        static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static readonly List<(IEnumerator routine, float wakeAt)> waiting = new List<(IEnumerator, float)>();

        /// <summary>
        /// A new scene loads: the components and coroutines of the last one are gone.
        /// </summary>
        public static void Reset()
        {
            time = 0;
            unstarted.Clear();
            waiting.Clear();
        }

        /// <summary>
        /// Starts the components added since the last frame, lets deltaTime seconds of game time
        /// pass, then carries on each coroutine whose wait is over.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            var starting = unstarted.ToList();
            unstarted.Clear();
            starting.ForEach(behaviour => Call(behaviour, "Start"));
            time += deltaTime;
            foreach (var entry in waiting.Where(entry => entry.wakeAt <= time).ToList())
            {
                waiting.Remove(entry);
                Step(entry.routine);
            }
        }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Call(behaviour, "Awake");
                unstarted.Add(behaviour);
            }
        }

        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }

    public class GameObject
    {
        readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine at once up to its first yield; the frames carry it on.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Step(routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    /// <summary>
    /// Nothing in these scripts sets a value, so each key reads its default.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string GetString(string key, string defaultValue) => defaultValue;
    }

    public static class Application
    {
        /// <summary>
        /// The folder that GAME_DATA_PATH names, else the program's folder.
        /// </summary>
        public static string dataPath => Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? AppContext.BaseDirectory;
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Sprite { }

    public class AudioClip { }

    public class AudioSource : Component { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        UnityAction<T0> listeners;

        public void AddListener(UnityAction<T0> call) => listeners += call;

        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class InputField : MonoBehaviour
    {
        string m_Text = string.Empty;

        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        /// <summary>
        /// Raises onValueChanged when the text changes, also when code sets it.
        /// </summary>
        public string text
        {
            get => m_Text;
            set
            {
                if (value == m_Text) return;
                m_Text = value ?? string.Empty;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}
