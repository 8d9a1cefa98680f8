/*
 * Connects Unity to the Android FlurryAgent analytics class through JNI. Awake stores the
 * component as the static instance, copies its on/off switch from activeInAndroid and its key from
 * apiKeyAndroidGoogle, then opens a session. OnApplicationPause and OnDestroy close the session
 * and reopen it later. Every static logging method goes through instance and refuses to send
 * anything while no session is open. Events with parameters are copied into a java.util.HashMap
 * before logEvent is called. Counters gathered by AddSessionEvent are sent as a "Close" event just
 * before each session ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class FlurryHandler : MonoBehaviour
{
    public bool activeInIOS = true;
    /// <summary>
    /// Copied into flurryActive in Awake. When it is false, StartSession and EndSession return at
    /// once, so no session ever opens and every logging call only prints an error.
    /// </summary>
    public bool activeInAndroid = false;

    [HideInInspector]
    public static FlurryHandler instance;

    /// <summary>
    /// The key passed to onStartSession. Awake sets it from apiKeyAndroidGoogle.
    /// </summary>
    public static string key;
    public string apiKey;
    public string apiKeyFree;
    public string apiKeyAndroidGoogle;
    public string apiKeyAndroidGoogleFree;
    public string apiKeyAndroidAmazon;
    public string apiKeyAndroidAmazonFree;

    /// <summary>
    /// Per-session counters filled by AddSessionEvent and reported as parameters of the Close
    /// event. EndSession does not clear them, so the counts carry over into later sessions.
    /// </summary>
    private Dictionary<string, int> dict = new Dictionary<string, int>();
    private bool flurryActive;
    private string tmpKeys;
    private string tmpObjects;
    /// <summary>
    /// Stops a session from opening twice and blocks logging outside a session. It becomes true
    /// before the native start call and false after Close is logged.
    /// </summary>
    private bool sessionActive;
    private bool dummySessionActive;

    /// <summary>
    /// A new one is created on each StartSession and disposed at the end of EndSession. All logging
    /// calls go through it.
    /// </summary>
    private AndroidJavaClass cls_FlurryAgent;

    [DllImport("__Internal", EntryPoint="_Flurry_startSession")]
    private static extern void _Flurry_startSession(string appName);

    [DllImport("__Internal", EntryPoint="_Flurry_trackEvent")]
    private static extern void _Flurry_trackEvent(string eventName);

    [DllImport("__Internal", EntryPoint="_Flurry_trackEventWithParameters")]
    private static extern void _Flurry_trackEventWithParameters(string eventName, string objects, string keys);

    [DllImport("__Internal", EntryPoint="_Flurry_startTimedEvent")]
    private static extern void _Flurry_startTimedEvent(string eventName);

    [DllImport("__Internal", EntryPoint="_Flurry_startTimedEventWithParameters")]
    private static extern void _Flurry_startTimedEventWithParameters(string eventName, string objects, string keys);

    [DllImport("__Internal", EntryPoint="_Flurry_endTimedEvent")]
    private static extern void _Flurry_endTimedEvent (string eventName);

    public void Awake ()
    {
        instance = this;

        // Here instance is this, so this reads the component's own flag.
        flurryActive = instance.activeInAndroid;
        key = apiKeyAndroidGoogle;

        StartSession ();
    }

    /// <summary>
    /// Unity passes true when the app goes to the background, which closes the session, and false
    /// on resume, which reopens it. Because of the sessionActive guard, a repeated call in the same
    /// direction is ignored.
    /// </summary>
    void OnApplicationPause (bool _pause)
    {
        if (!_pause) {
            StartSession ();
        }
        else {
            EndSession ();
        }
    }

    private void StartSession ()
    {

        if (!flurryActive || sessionActive) {
            return;
        }

        Debug.Log ("Flurryhandler.StartSession");

        // This is set before the Java calls, so a later call returns early even if a call below
        // throws.
        sessionActive = true;
        cls_FlurryAgent = new AndroidJavaClass ("com.flurry.android.FlurryAgent");
        // onStartSession needs the current Android activity, read from
        // UnityPlayer.currentActivity. The using blocks release both JNI references after the
        // call.
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
                instance.cls_FlurryAgent.CallStatic ("onStartSession", obj_Activity, key);
            }
        }
    }

    private void OnDestroy ()
    {
        EndSession ();
    }

    private void EndSession ()
    {

        if (!flurryActive || !sessionActive) {
            return;
        }

        Debug.Log ("Flurryhandler.EndSession");

        // Each counter becomes a string value. For example, dict {"Kills": 3} sends Close with the
        // parameter Kills="3".
        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        foreach (KeyValuePair<string, int> pair in dict)
        {
            parameters.Add (pair.Key, pair.Value.ToString ());
        }

        // Close must be logged while sessionActive is still true; once the flag is cleared below,
        // LogEvent would reject it.
        LogEvent ("Close", parameters);

        sessionActive = false;

        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
                instance.cls_FlurryAgent.CallStatic ("onEndSession", obj_Activity);
            }
        }
        // Disposed only after onEndSession has used it. The next StartSession creates a new one.
        cls_FlurryAgent.Dispose ();
    }

    /// <summary>
    /// Adds _num to any stored count, or replaces the count when _overwriteNum is true. With Kills
    /// at 3, (Kills, 2, false) stores 5 and (Kills, 2, true) stores 2. A name not yet stored starts
    /// from 0.
    /// </summary>
    public static void AddSessionEvent (string _name, int _num, bool _overwriteNum)
    {
        int num = 0;

        if (instance.dict.TryGetValue (_name, out num))
        {
            instance.dict.Remove (_name);
        }

        instance.dict.Add (_name, _overwriteNum ? _num : (num + _num));
    }

    public static void LogEvent (string _eventName)
    {
        if (!instance.sessionActive) {
            Debug.LogError ("FLURRY: no session active (LogEvent)");
            return;
        }

        instance.cls_FlurryAgent.CallStatic ("logEvent", _eventName);
    }

    /// <summary>
    /// Wraps the single key/value pair in a one-entry map and sends it as a normal, untimed event.
    /// </summary>
    public static void LogEvent (string _eventName, string _key, string _value)
    {

        if (!instance.sessionActive) {
            Debug.LogError ("FLURRY: no session active (LogEvent)");
            return;
        }

        Dictionary<string, string> parameters = new Dictionary<string, string> ();

        parameters.Add (_key, _value);

        LogEventAndroid (_eventName, parameters, false);
    }

    public static void LogEvent (string _eventName, Dictionary<string, string> _params)
    {

        if (!instance.sessionActive) {
            Debug.LogError ("FLURRY: no session active (LogEvent)");
            return;
        }

        LogEventAndroid (_eventName, _params, false);
    }

    public static void StartTimedEvent (string _eventName)
    {

        if (!instance.sessionActive) {
            Debug.LogError ("FLURRY: no session active (LogEvent)");
            return;
        }

        // The extra true argument selects the timed form of logEvent. EndTimedEvent with the same
        // name ends it.
        instance.cls_FlurryAgent.CallStatic ("logEvent", _eventName, true);
    }

    /// <summary>
    /// Unlike the other overloads, this one is an instance method, but it checks the static
    /// instance, not this.
    /// </summary>
    public void StartTimedEvent (string _eventName, string _key, string _value)
    {

        if (!instance.sessionActive) {
            Debug.LogError ("FLURRY: no session active (LogEvent)");
            return;
        }

        Dictionary<string, string> parameters = new Dictionary<string, string> ();

        parameters.Add (_key, _value);

        LogEventAndroid (_eventName, parameters, true);
    }

    public static void StartTimedEvent (string _eventName, Dictionary<string, string> _params)
    {

        if (!instance.sessionActive) {
            Debug.LogError ("FLURRY: no session active (StartTimedEvent)");
            return;
        }
        LogEventAndroid (_eventName, _params, true);
    }

    public static void EndTimedEvent (string _eventName)
    {

        if (!instance.sessionActive) {
            Debug.LogError ("FLURRY: no session active (EndTimedEvent)");
            return;
        }

        instance.cls_FlurryAgent.CallStatic ("endTimedEvent", _eventName);
    }

    /// <summary>
    /// Joins keys and values into two strings in the same order, each item followed by '|'. For
    /// example, {a:"1", b:"2"} gives tmpKeys "a|b|" and tmpObjects "1|2|".
    /// </summary>
    private static void ParseParameters (Dictionary<string, string> _params)
    {
        instance.tmpKeys = string.Empty;
        instance.tmpObjects = string.Empty;
        foreach (KeyValuePair<string, string> pair in _params)
        {
            instance.tmpKeys = instance.tmpKeys + pair.Key + "|";
            instance.tmpObjects = instance.tmpObjects + pair.Value + "|";
        }
    }

    /// <summary>
    /// Works the same way for int values, which are turned into strings with ToString.
    /// </summary>
    private static void ParseIntParameters (Dictionary<string, int> _params)
    {
        instance.tmpKeys = string.Empty;
        instance.tmpObjects = string.Empty;
        foreach (KeyValuePair<string, int> pair in _params)
        {
            instance.tmpKeys = instance.tmpKeys + pair.Key + "|";
            instance.tmpObjects = instance.tmpObjects + pair.Value.ToString () + "|";
        }
    }


    /// <summary>
    /// Builds a java.util.HashMap of String pairs through raw JNI and passes it to logEvent. When
    /// timed is true, the three-argument timed form is used.
    /// </summary>
    private static void LogEventAndroid (string eventId, Dictionary<string, string> parameters, bool timed)
    {
        using (AndroidJavaObject eventParams = new AndroidJavaObject ("java.util.HashMap")) {
            // The method ID for HashMap.put is looked up once per call and reused for every pair.
            IntPtr putParam = AndroidJNIHelper.GetMethodID (eventParams.GetRawClass (), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
            // One argument array is shared by all pairs, and both slots are overwritten before
            // each put.
            object[] paramPair = new object[2];
            foreach (KeyValuePair<string, string> pair in parameters) {
                // Each key and value becomes a java.lang.String object. The using blocks free
                // these references after each put, before the next pair is built.
                using (AndroidJavaObject key = new AndroidJavaObject ("java.lang.String", pair.Key))
                using (AndroidJavaObject value = new AndroidJavaObject ("java.lang.String", pair.Value)) {
                    paramPair [0] = key;
                    paramPair [1] = value;
                    AndroidJNI.CallObjectMethod (eventParams.GetRawObject (), putParam, AndroidJNIHelper.CreateJNIArgArray (paramPair));
                }
            }
            if (timed) {
                instance.cls_FlurryAgent.CallStatic ("logEvent", eventId, eventParams, true);
            }
            else {
                instance.cls_FlurryAgent.CallStatic ("logEvent", eventId, eventParams);
            }
        }
    }
}
