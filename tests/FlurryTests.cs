/*
 * Checks the analytics handler through the log, where TestGame.Agent keeps only the agent calls.
 * Session counters added with AddSessionEvent are summed and sent as a Close event when the app
 * pauses, and resuming opens a new session. Every event form reaches the agent while a session is
 * open. With only the handler in a reset scene, no session is open, and each call just logs a
 * warning.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlurryTests
{
    /// <summary>
    /// The activity argument appears in the agent log under this name.
    /// </summary>
    const string Activity = "com.unity3d.player.UnityPlayer.currentActivity";

    [Fact]
    public void ASessionFollowsPauseAndResumeAndCloseCarriesTheCounters()
    {
        TestGame.Start();
        FlurryHandler.AddSessionEvent("Levels", 2, false);
        FlurryHandler.AddSessionEvent("Levels", 3, false);
        EngineHost.Pause(true);
        EngineHost.Pause(false);

        // The two additions of 2 and 3 give Levels=5. The Close event is logged on pause before
        // onEndSession, and the resume then starts a second session.
        Assert.Equal(new[] {
            "onStartSession(" + Activity + ", EXAMPLE_FLURRY_KEY)",
            "logEvent(Close, {Levels=5})",
            "onEndSession(" + Activity + ")",
            "onStartSession(" + Activity + ", EXAMPLE_FLURRY_KEY)" }, TestGame.Agent());

        FlurryHandler.AddSessionEvent("Levels", 1, true);
        EngineHost.Pause(true);
        // Close carries Levels=1 rather than 6, so the earlier 5 was not carried into the new
        // session.
        Assert.Contains("logEvent(Close, {Levels=1})", TestGame.Agent());
    }

    static void LogEveryForm()
    {
        FlurryHandler.LogEvent("A");
        FlurryHandler.LogEvent("B", "level", "3");
        FlurryHandler.LogEvent("C", new Dictionary<string, string> { { "x", "1" }, { "y", "2" } });
        FlurryHandler.StartTimedEvent("D");
        FlurryHandler.instance.StartTimedEvent("E", "k", "v");
        FlurryHandler.StartTimedEvent("F", new Dictionary<string, string> { { "z", "9" } });
        FlurryHandler.EndTimedEvent("D");
    }

    [Fact]
    public void EveryEventFormReachesTheAgentOnlyInASession()
    {
        TestGame.Start();
        TestGame.log.Clear();
        LogEveryForm();
        Assert.Equal(new[] { "logEvent(A)", "logEvent(B, {level=3})", "logEvent(C, {x=1, y=2})", "logEvent(D, true)",
            "logEvent(E, {k=v}, true)", "logEvent(F, {z=9}, true)", "endTimedEvent(D)" }, TestGame.Agent());

        EngineHost.Reset();
        // Only the handler is added to a freshly reset scene, so no session is opened and nothing
        // may reach the agent.
        EngineHost.Add<FlurryHandler>(new GameObject("Flurry"), null);
        TestGame.log.Clear();
        LogEveryForm();
        Assert.Empty(TestGame.Agent());
        // Each warning reads "FLURRY: no session active (Method)", and stripping the prefix and
        // parenthesis leaves the method name. The seven calls give seven warnings in order: D and
        // E are logged under LogEvent, and F under StartTimedEvent.
        Assert.Equal(new[] { "LogEvent", "LogEvent", "LogEvent", "LogEvent", "LogEvent", "StartTimedEvent", "EndTimedEvent" },
            TestGame.log.ConvertAll(line => line.Replace("FLURRY: no session active (", string.Empty).TrimEnd(')')));
    }
}
