// The start: plays the host (Unity's frames, pointer, pause) and the game's calls, one command a line
// from standard input. Options: --editor, --news-url URL, --offline, --data DIR.
using System;
using System.Globalization;
using System.IO;
using News;
using UnityEngine;

static class Program
{
    static void Main(string[] _args)
    {
        // Used unless --news-url gives another address.
        string newsUrl = "http://127.0.0.1:8000/news.txt";
        for (int i = 0; i < _args.Length; i++)
        {
            switch (_args[i])
            {
            case "--editor": Application.isEditor = true; break;
            case "--offline": Application.internetReachability = NetworkReachability.NotReachable; break;
            // This option and --data take the next argument as their value and skip over it.
            case "--news-url": newsUrl = _args[++i]; break;
            // A relative path is resolved against the current directory.
            case "--data": Application.persistentDataPath = Path.GetFullPath(_args[++i]); break;
            // Any other argument prints the usage and returns before the scene is built.
            default: Console.WriteLine("options: [--editor] [--news-url URL] [--offline] [--data DIR]"); return;
            }
        }

        // Built after the options, so the Application values they set are in place before any
        // component is added.
        GameScene scene = GameScene.Build(newsUrl);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces count as one separator. A blank line is skipped without being echoed.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            // Echoes each command so the output reads as a transcript of input and results.
            Console.WriteLine("> " + line);
            try
            {
                if (!Run(scene, words))
                {
                    break;
                }
            }
            catch (Exception exception)
            {
                // A failing command only prints the message of its innermost exception, and the
                // loop goes on. For example, "step x" prints the FormatException from int.Parse.
                Console.WriteLine("error: " + exception.GetBaseException().Message);
            }
        }
        // Reached on "quit" or at the end of input. Here Quit sends OnDestroy to every behaviour.
        Application.Quit();
    }

    static bool Run(GameScene _scene, string[] _words)
    {
        // Null when the command has no second word, so int.Parse or float.Parse throw on it. A
        // command that needs a third word throws IndexOutOfRangeException without one, and Main
        // prints that error.
        string arg = _words.Length > 1 ? _words[1] : null;
        switch (_words[0])
        {
        case "step": Step(int.Parse(arg)); break;
        case "press": EngineHost.Press(float.Parse(arg), float.Parse(_words[2])); break;
        case "release": EngineHost.Release(); break;
        // The frame after the press lets the down detector see the finger go down, and the frame
        // after the release lets the up detector see it come up. Coordinates count from the top
        // left, because FingerGestures flips y. At 1024x768, "tap 800 60" lands inside the news
        // button (764 to 1004, 20 to 100).
        case "tap":
            EngineHost.Press(float.Parse(arg), float.Parse(_words[2]));
            Step(1);
            EngineHost.Release();
            Step(1);
            break;
        case "screen":
            foreach (GUIControl control in EngineHost.controls)
            {
                Console.WriteLine(control);
            }
            break;
        case "pause": EngineHost.Pause(true); break;
        case "resume": EngineHost.Pause(false); break;
        case "quit": return false;
        // Only "activate show" passes true, and any other word or no word passes false.
        case "activate": NewsSystem.Activate(arg == "show"); break;
        case "deactivate": NewsSystem.Deactivate(); break;
        case "refresh": NewsSystem.Refresh(); break;
        case "news":
            foreach (NewsEntry entry in NewsSystem.entries)
            {
                Console.WriteLine(Describe(entry));
            }
            Console.WriteLine("new news: " + NewsSystem.numNewNews + ", ready: " + NewsSystem.IsReady());
            break;
        case "single":
            NewsSystem.LoadSingleBanner(int.Parse(arg));
            NewsEntry single = NewsSystem.GetSingleBanner();
            Console.WriteLine("single banner: " + (single == null ? "none" : Describe(single)));
            break;
        case "loca": Console.WriteLine(LocaManager.GetString(arg)); break;
        case "locale":
            LocaManager.SetLocale(arg);
            Console.WriteLine("locale: " + LocaManager.GetLocale());
            break;
        // The name is matched case-sensitively, as in "event Click". An unknown name throws, and
        // Main prints the error.
        case "event": _scene.listener.HandleEvent((CustomEvent)Enum.Parse(typeof(CustomEvent), arg)); break;
        case "hover":
            Renderer renderer = _scene.hoverObject.GetComponent<Renderer>();
            Console.WriteLine("before: scale " + _scene.hoverObject.transform.localScale + ", material " + renderer.sharedMaterial);
            // Any word other than "enter" sends Exit. DontRequireReceiver keeps a missing handler
            // from raising an error.
            _scene.hoverObject.SendMessage("OnFingerHover", new FingerHoverEvent { Phase = arg == "enter" ? FingerHoverPhase.Enter : FingerHoverPhase.Exit }, SendMessageOptions.DontRequireReceiver);
            Console.WriteLine("after: scale " + _scene.hoverObject.transform.localScale + ", material " + renderer.sharedMaterial);
            break;
        // For example, "count level 5 overwrite". The flag is true only when the fourth word is
        // exactly "overwrite".
        case "count": FlurryHandler.AddSessionEvent(arg, int.Parse(_words[2]), _words.Length > 3 && _words[3] == "overwrite"); break;
        case "log":
            // With three words or fewer, only the name is logged, so "log a b" drops b.
            if (_words.Length > 3)
            {
                FlurryHandler.LogEvent(arg, _words[2], _words[3]);
            }
            else
            {
                FlurryHandler.LogEvent(arg);
            }
            break;
        case "timed": FlurryHandler.StartTimedEvent(arg); break;
        case "endtimed": FlurryHandler.EndTimedEvent(arg); break;
        case "validate":
            // Prints IsValid after InitForStore and again after Validate, to show what each step
            // changes.
            _scene.storeItem.InitForStore();
            Console.WriteLine("product " + _scene.storeItem.ProductId + ", valid after InitForStore: " + _scene.storeItem.IsValid);
            _scene.storeItem.Validate();
            Console.WriteLine("valid after Validate: " + _scene.storeItem.IsValid);
            break;
        default: Console.WriteLine("unknown command"); break;
        }
        return true;
    }

    static void Step(int _frames)
    {
        for (int i = 0; i < _frames; i++)
        {
            // Each frame passes 1/30 s, so "step 30" advances one second.
            EngineHost.Step(1.0f / 30.0f);
        }
    }

    static string Describe(NewsEntry _entry)
    {
        BannerTexture texture = _entry.banner == null ? null : _entry.banner.texture;
        // Prints, for example, "appid en link priority 3 new banner pic server loaded". An entry
        // with no BannerInfo or no BannerTexture shows "(no banner)", and "not loaded" means its
        // BannerTexture holds no Texture2D.
        return _entry.appid + " " + _entry.langid + " " + _entry.link + " priority " + _entry.priority + (_entry.IsNew() ? " new" : " seen")
            + (texture == null ? " (no banner)" : " banner " + texture.picName + " " + texture.source + (texture.texture != null ? " loaded" : " not loaded"));
    }
}
