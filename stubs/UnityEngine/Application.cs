// Stand-in for Unity's runtime services (UnityEngine): application, log, time, screen, resources,
// textures and WWW downloads, with the called members only. Resources are the files under
// Application.dataPath/Resources; WWW fetches http(s) and file:// addresses for real.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isEditor;
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string _url) { Debug.Log("Application.OpenURL: " + _url); }

        /// <summary>Ends the game: every behaviour gets OnDestroy.</summary>
        public static void Quit() { EngineHost.Broadcast("OnDestroy", null); }

        internal static void Log(object _message, LogType _type)
        {
            string text = _message == null ? "Null" : _message.ToString();
            Console.WriteLine((_type == LogType.Log ? string.Empty : _type + ": ") + text);
            if (logMessageReceived != null)
            {
                logMessageReceived(text, string.Empty, _type);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object _message) { Application.Log(_message, LogType.Log); }
        public static void LogWarning(object _message) { Application.Log(_message, LogType.Warning); }
        public static void LogError(object _message) { Application.Log(_message, LogType.Error); }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        /// <summary>
        /// Plain settable fields starting at 1024x768, unlike Unity's read-only Screen.width and
        /// Screen.height, which report the actual window.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int _min, int _max) { return random.Next(_min, _max); }
    }

    public static class Mathf
    {
        public static float Clamp01(float _value) { return Math.Clamp(_value, 0.0f, 1.0f); }
        public static float Min(float _a, float _b) { return Math.Min(_a, _b); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }

        public TextAsset(byte[] _bytes) { bytes = _bytes; }
    }

    /// <summary>Keeps the encoded image it came from; nothing is decoded or drawn.</summary>
    public class Texture2D : Object
    {
        readonly byte[] data;

        public Texture2D(byte[] _data, string _name) { data = _data; name = _name; }

        /// <summary>
        /// Hands back the bytes the texture was made from, so a loaded JPG stays JPG. Unity's
        /// EncodeToPNG encodes the texture's pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }
    }

    public static class Resources
    {
        /// <summary>The file under dataPath/Resources with this path and any extension, or null.</summary>
        public static Object Load(string _path)
        {
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(_path));
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(_path) + ".*") : new string[0];
            if (files.Length == 0)
            {
                return null;
            }
            byte[] bytes = File.ReadAllBytes(files[0]);
            string extension = Path.GetExtension(files[0]).ToLowerInvariant();
            string name = Path.GetFileName(_path);
            return (extension == ".png" || extension == ".jpg") ? new Texture2D(bytes, name) : new TextAsset(bytes) { name = name };
        }

        /// <summary>
        /// Empty in this stub, whereas Unity's UnloadUnusedAssets frees assets that nothing
        /// references.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>A GET of an http(s) or file:// address, done when it is made.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? string.Empty : new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }
        public Texture2D texture { get { return new Texture2D(bytes, Path.GetFileName(url)); } }
        readonly string url;

        public WWW(string _url)
        {
            url = _url;
            try
            {
                Uri uri = new Uri(_url);
                if (uri.IsFile)
                {
                    bytes = File.ReadAllBytes(uri.LocalPath);
                }
                else
                {
                    HttpResponseMessage response = client.GetAsync(uri).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                }
            }
            catch (Exception exception)
            {
                error = exception.GetBaseException().Message;
            }
        }
    }
}
