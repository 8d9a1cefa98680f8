// Stand-in for Unity's scene objects (UnityEngine): game objects, components, behaviours and
// coroutines, with the called members only. Messages (Awake, Start, Update, ...) are found by name,
// public or not, as the engine does; the frame loop lives in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// This stub does nothing here. In Unity it keeps the object alive when a new scene loads,
        /// whereas EngineHost.Reset here clears every object.
        /// </summary>
        public static void DontDestroyOnLoad(Object _target) { }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

        internal bool SendMessageHere(string _method, object _value)
        {
            MethodInfo method = GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return false;
            }
            ParameterInfo[] parameters = method.GetParameters();
            method.Invoke(this, parameters.Length == 0 ? null : new object[] { _value });
            return true;
        }
    }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
    }

    public class Material : Object
    {
        public Material(string _name) { name = _name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class Font : Object
    {
        public string characters = string.Empty;

        /// <summary>
        /// This stub keeps only the last string asked for and replaces any earlier one. Unity
        /// instead adds the requested glyphs to the dynamic font's texture.
        /// </summary>
        public void RequestCharactersInTexture(string _characters) { characters = _characters; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }

        public GameObject(string _name)
        {
            name = _name;
            EngineHost.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        /// <summary>Adds a component: Awake, then OnEnable, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            return EngineHost.Add<T>(this, null);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by exact name among all created objects. Unity's Find also accepts a
        /// slash-separated path and returns only active objects.
        /// </summary>
        public static GameObject Find(string _name)
        {
            return EngineHost.objects.Find(o => o.name == _name);
        }

        public void SendMessage(string _method, object _value, SendMessageOptions _options)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                received |= component.SendMessageHere(_method, _value);
            }
            if (!received && _options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + _method + " has no receiver!");
            }
        }
    }

    public class MonoBehaviour : Component
    {
        bool isEnabled = true;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                SendMessageHere(value ? "OnEnable" : "OnDisable", null);
            }
        }

        public Coroutine StartCoroutine(IEnumerator _routine)
        {
            Coroutine coroutine = new Coroutine(_routine);
            EngineHost.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public static void print(object _message) { Debug.Log(_message); }
    }

    /// <summary>A running coroutine; a yielded Coroutine or WWW is waited for.</summary>
    public class Coroutine
    {
        readonly IEnumerator routine;
        public bool done { get; private set; }

        internal Coroutine(IEnumerator _routine) { routine = _routine; }

        internal void Step()
        {
            Coroutine waitCoroutine = routine.Current as Coroutine;
            if (done || (waitCoroutine != null && !waitCoroutine.done))
            {
                return;
            }
            done = !routine.MoveNext();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }
}
