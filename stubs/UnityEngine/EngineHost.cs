// Host side of the engine stand-in: what Unity itself does around the scripts. It adds components
// with their inspector values, steps frames (Start, Update, coroutines, OnGUI), pauses and resumes
// the app, moves the pointer (finger 0, mouse button 0) and keeps the controls drawn last frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>The controls drawn in the last frame, in screen pixels, origin top-left.</summary>
        public static readonly List<GUIControl> controls = new List<GUIControl>();

        /// <summary>The pointer in screen pixels, origin top-left, as GUI rects are given.</summary>
        public static Vector2 pointer;
        internal static bool released, wentDown;

        /// <summary>Adds a component as a scene loads it: inspector values first, then Awake and OnEnable.</summary>
        public static T Add<T>(GameObject _gameObject, Action<T> _inspector) where T : Component, new()
        {
            T component = new T();
            component.gameObject = _gameObject;
            component.name = _gameObject.name;
            if (_inspector != null)
            {
                _inspector(component);
            }
            _gameObject.components.Add(component);
            component.SendMessageHere("Awake", null);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && behaviour.enabled)
            {
                component.SendMessageHere("OnEnable", null);
            }
            return component;
        }

        public static void Step(float _deltaTime)
        {
            Time.deltaTime = _deltaTime;
            controls.Clear();
            Coroutine[] running = coroutines.ToArray();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.enabled && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.SendMessageHere("Start", null);
                }
            }
            Send("Update");
            // a coroutine started in this frame goes on in the next
            foreach (Coroutine coroutine in running)
            {
                coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            Send("OnGUI");
            released = wentDown = false;
        }

        public static void Pause(bool _pause) { Broadcast("OnApplicationPause", _pause); }

        /// <summary>Sends a message to every behaviour of every object, enabled or not.</summary>
        internal static void Broadcast(string _message, object _value)
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                gameObject.SendMessage(_message, _value, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static void Press(float _x, float _y)
        {
            pointer = new Vector2(_x, _y);
            wentDown = true;
        }

        public static void Move(float _x, float _y) { pointer = new Vector2(_x, _y); }

        public static void Release() { released = true; }

        /// <summary>Empties the scene and the engine's state, as loading a new scene would.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            controls.Clear();
            released = wentDown = false;
            GUI.Reset();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
        }

        static void Send(string _message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.enabled)
                {
                    behaviour.SendMessageHere(_message, null);
                }
            }
        }
    }
}
