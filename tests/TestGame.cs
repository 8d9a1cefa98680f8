/*
 * Harness shared by the tests. It builds the example scene in a data folder and collects every log
 * message in one static list. It steps frames at 1/30 s and finds controls drawn in the last frame
 * by their text, pressing at their centre. It also serves a news list from a temporary folder as a
 * file URI and picks the analytics agent calls out of the log. All of this is static engine state,
 * so tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene as the example does, in a fresh data folder, and keeps the log.</summary>
class TestGame
{
    public static readonly List<string> log = new List<string>();

    public GameScene scene;
    public string data;

    static TestGame()
    {
        // The static constructor subscribes once for the whole test run, and Start clears the list
        // for each test.
        Application.logMessageReceived += (text, stackTrace, type) => log.Add(text);
    }

    /// <summary>Offline unless a news URL is given.</summary>
    public static TestGame Start(bool _editor = false, string _newsUrl = null, string _data = null)
    {
        log.Clear();
        Application.isEditor = _editor;
        // A new temporary folder is used unless a previous one is passed, which lets a test
        // restart the game on its saved data.
        Application.persistentDataPath = _data ?? Directory.CreateTempSubdirectory().FullName;
        Application.internetReachability = _newsUrl == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        // In the editor the news folder is removed before the scene is built, so the start sees no
        // saved news from an earlier test.
        if (_editor && Directory.Exists(News.NewsSystem.GetPath(string.Empty)))
        {
            Directory.Delete(News.NewsSystem.GetPath(string.Empty), true);
        }
        return new TestGame { scene = GameScene.Build(_newsUrl), data = Application.persistentDataPath };
    }

    /// <summary>A news server's folder with this list and the stub server's banners; gives the list's URL.</summary>
    public static string ServeList(string _list)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // The folder holds the files copied from the news-server folder next to the test binaries.
        // A null list leaves the news.txt of that copy in place.
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "news-server")))
        {
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }
        if (_list != null)
        {
            File.WriteAllText(Path.Combine(folder, "news.txt"), _list);
        }
        return new Uri(Path.Combine(folder, "news.txt")).AbsoluteUri;
    }

    public void Step(int _frames)
    {
        for (int i = 0; i < _frames; i++)
        {
            EngineHost.Step(1.0f / 30.0f);
        }
    }

    public GUIControl Control(string _text)
    {
        // If several controls share the text, the last one drawn wins. If none has it, Last throws
        // InvalidOperationException.
        return EngineHost.controls.Last(control => control.text == _text);
    }

    public void Press(string _text)
    {
        Rect rect = Control(_text).rect;
        // The press lands at the rect's centre; for example, (100,100,50,50) is pressed at
        // (125,125).
        EngineHost.Press(rect.x + rect.width / 2, rect.y + rect.height / 2);
    }

    /// <summary>Press, release, and one more frame that shows the outcome.</summary>
    public void Tap(string _text)
    {
        Press(_text);
        Step(1);
        EngineHost.Release();
        // Two frames follow the release, so the outcome of the tap has been drawn.
        Step(2);
    }

    public static string[] Appids()
    {
        return News.NewsSystem.entries.Select(entry => entry.appid).ToArray();
    }

    public static string[] Agent()
    {
        // Substring(31) drops the 31-character "com.flurry.android.FlurryAgent." prefix, leaving
        // for example "logEvent(A)".
        return log.Where(line => line.StartsWith("com.flurry.android.FlurryAgent.")).Select(line => line.Substring(31)).ToArray();
    }
}
