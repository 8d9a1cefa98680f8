// Stand-in for Unity's Android bridge (UnityEngine): there is no Java VM here. java.util.Locale's
// default comes from the machine's current culture, java.lang.String and java.util.HashMap hold their
// values (a raw JNI put lands in the map), UnityPlayer.currentActivity is a plain object, and every
// other call is logged as class.method(arguments): that log stands in for the Flurry service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal static readonly List<object> handles = new List<object> { null };

        internal readonly string className;
        internal readonly object value;
        IntPtr raw;

        public AndroidJavaObject(string _className, params object[] _args)
        {
            className = _className;
            value = _className == "java.util.HashMap" ? new Dictionary<string, string>() : _args.FirstOrDefault();
        }

        public T Call<T>(string _method, params object[] _args)
        {
            if (_method == "toString")
            {
                return (T)(object)ToString();
            }
            return Invoke<T>(_method, _args);
        }

        public void CallStatic(string _method, params object[] _args) { Invoke<object>(_method, _args); }

        public T CallStatic<T>(string _method, params object[] _args)
        {
            if (className == "java.util.Locale" && _method == "getDefault")
            {
                return (T)(object)new AndroidJavaObject(className, CultureInfo.CurrentCulture.Name.Replace('-', '_'));
            }
            return Invoke<T>(_method, _args);
        }

        public T GetStatic<T>(string _field) { return (T)(object)new AndroidJavaObject(className + "." + _field); }

        /// <summary>One handle an object, made when first asked for; the class shares it.</summary>
        public IntPtr GetRawObject()
        {
            if (raw == IntPtr.Zero)
            {
                raw = Handle(this);
            }
            return raw;
        }

        /// <summary>
        /// Returns the object's own handle, whereas Unity's GetRawClass returns the Java class
        /// reference.
        /// </summary>
        public IntPtr GetRawClass() { return GetRawObject(); }

        /// <summary>
        /// Does nothing in this stub, whereas Unity's Dispose releases the Java object reference.
        /// </summary>
        public void Dispose() { }

        internal static IntPtr Handle(object _target)
        {
            handles.Add(_target);
            return new IntPtr(handles.Count - 1);
        }

        T Invoke<T>(string _method, object[] _args)
        {
            Debug.Log(className + "." + _method + "(" + string.Join(", ", _args.Select(a => a is bool ? a.ToString().ToLowerInvariant() : a)) + ")");
            return default(T);
        }

        public override string ToString()
        {
            Dictionary<string, string> map = value as Dictionary<string, string>;
            if (map != null)
            {
                return "{" + string.Join(", ", map.Select(pair => pair.Key + "=" + pair.Value)) + "}";
            }
            return value == null ? className : value.ToString();
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string _className) : base(_className) { }
    }

    public struct jvalue
    {
        public IntPtr l;
    }

    public static class AndroidJNIHelper
    {
        /// <summary>
        /// Ignores the class and signature and only registers the name as a handle, whereas Unity
        /// looks the method up on the class.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr _class, string _name, string _signature) { return AndroidJavaObject.Handle(_name); }

        public static jvalue[] CreateJNIArgArray(object[] _args)
        {
            return _args.Select(a => new jvalue { l = ((AndroidJavaObject)a).GetRawObject() }).ToArray();
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr _object, IntPtr _method, jvalue[] _args)
        {
            AndroidJavaObject target = (AndroidJavaObject)AndroidJavaObject.handles[(int)_object];
            object[] args = _args.Select(a => AndroidJavaObject.handles[(int)a.l]).ToArray();
            if ((string)AndroidJavaObject.handles[(int)_method] == "put")
            {
                ((Dictionary<string, string>)target.value)[args[0].ToString()] = args[1].ToString();
            }
            return IntPtr.Zero;
        }
    }
}
