// The game's part, played here because Unity and the game are not: the scene with every component
// and its inspector values (in this one place, which the tests reuse), and the game's own script.
using System.IO;
using News;
using UnityEngine;

/// <summary>
/// Holds the components that Build creates, so the command loop can reach them after the scene is
/// up. The component fields are filled in Build, while the two materials exist from construction.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Handed to the NewsSystem component as its appid.
    /// </summary>
    public const string Appid = "com.example.game";

    public LocaManager loca;
    public FlurryHandler flurry;
    public NewsSystem news;
    public NewsGUI newsGUI;
    public ParentalPopup popup;
    public EventListener listener;
    public GameObject hoverObject;
    /// <summary>
    /// The hover button's renderer starts with this material, and hoverMaterial goes to
    /// TBHoverChangeMaterial. The hover command prints which material the renderer holds before and
    /// after.
    /// </summary>
    public Material normalMaterial = new Material("ButtonNormal");
    public Material hoverMaterial = new Material("ButtonHover");
    public StoreItemComponent storeItem;

    /// <summary>Loads the scene; the game's script starts it in the first frame.</summary>
    public static GameScene Build(string _newsUrl)
    {
        EngineHost.Reset();
        // Creates the directory given by NewsSystem.GetPath before the NewsSystem component is
        // added. CreateDirectory leaves an existing directory as it is.
        Directory.CreateDirectory(NewsSystem.GetPath(string.Empty));
        GameScene scene = new GameScene();

        GameObject main = new GameObject("NewsSystem");
        // Add returns the new component. The lambda sets that component's fields, and null keeps
        // their defaults.
        scene.loca = EngineHost.Add<LocaManager>(main, loca =>
        {
            loca.supportedLocales = new string[] { "en", "de" };
            loca.dynamicFonts = new Font[] { new Font { name = "GameFont" } };
        });
        scene.flurry = EngineHost.Add<FlurryHandler>(main, flurry =>
        {
            flurry.activeInAndroid = true;
            flurry.apiKeyAndroidGoogle = "EXAMPLE_FLURRY_KEY";
        });
        scene.news = EngineHost.Add<NewsSystem>(main, news =>
        {
            news.appid = Appid;
            news.newsUrl = _newsUrl;
        });

        GameObject popupObject = new GameObject("ParentalPopup");
        EngineHost.Add<FingerDownDetector>(popupObject, null);
        EngineHost.Add<FingerUpDetector>(popupObject, null);
        scene.popup = EngineHost.Add<ParentalPopup>(popupObject, popup =>
        {
            // Style takes width, height, right margin and top margin. For example, the close
            // button here is 60 by 60, 10 from the right and 10 from the top.
            popup.stylePopup = Style(600, 400, 0, 0);
            popup.stylePopupClose = Style(60, 60, 10, 10);
            popup.stylePopupCounter = Style(80, 80, 0, 100);
            popup.stylePopupOk = Style(240, 100, 0, 260);
        });
        // The gate stays off until NewsGUI.OnGetFocus enables it. NewsGUI draws the gate only
        // while it is enabled, and hides it on a change of state.
        scene.popup.enabled = false;

        // Added after scene.popup is assigned, because the lambda reads it. NewsGUI.Setup and
        // OnGetFocus dereference parentalPopup.
        scene.newsGUI = EngineHost.Add<NewsGUI>(main, gui =>
        {
            gui.parentalPopup = scene.popup;
            // NewsGUI anchors the button at the top right. On the 1024x768 screen, x is 1024 - 240
            // - 20 = 764 and y is 20.
            gui.styleButton = Style(240, 80, 20, 20);
            // The title's own width goes unused, because DrawNews gives the title the banner's
            // width. Banners then start at y = 20 + 60 = 80.
            gui.styleTitle = Style(0, 60, 0, 20);
            gui.styleBanner = Style(512, 128, 0, 16);
            gui.styleClose = Style(60, 60, 20, 20);
        });

        // The play button's listener finds this object through targetByUniqueName, so the two
        // names must match.
        GameObject game = new GameObject("GameController");
        EngineHost.Add<Game>(game, null);

        scene.listener = EngineHost.Add<EventListener>(new GameObject("PlayButton"), listener =>
        {
            listener.targetByUniqueName = "GameController";
            listener.eventType = CustomEvent.Click;
            // Names Game.OnPlayButton, which receives the userData below and prints "level 1".
            listener.callback = "OnPlayButton";
            listener.userData = new EventData { stringData = "level 1" };
        });

        scene.hoverObject = new GameObject("HoverButton");
        EngineHost.Add<Renderer>(scene.hoverObject, renderer => renderer.sharedMaterial = scene.normalMaterial);
        EngineHost.Add<TBHoverChangeMaterial>(scene.hoverObject, hover => hover.hoverMaterial = scene.hoverMaterial);
        EngineHost.Add<TBHoverChangeScale>(scene.hoverObject, null);

        // All three SKUs sit on one component. The validate command prints the ProductId that
        // StoreItemComponent picks from them.
        scene.storeItem = EngineHost.Add<StoreItemComponent>(new GameObject("FullVersion"), item =>
        {
            item.appleSKU = "com.example.game.full.ios";
            item.amazonSKU = "com.example.game.full.amazon";
            item.googleSKU = "com.example.game.full";
        });
        return scene;
    }

    /// <summary>
    /// Builds a fixed-size style whose margin is set through RectOffset(left, right, top, bottom),
    /// so only the right and top margins are non-zero. NewsGUI reads only margin.right and
    /// margin.top.
    /// </summary>
    static GUIStyle Style(float _width, float _height, int _right, int _top)
    {
        return new GUIStyle { fixedWidth = _width, fixedHeight = _height, margin = new RectOffset(0, _right, _top, 0) };
    }
}

/// <summary>The game's own script: starts the news system and receives the play button's event.</summary>
public class Game : MonoBehaviour
{
    void Start()
    {
        // The request callback grants the focus at once by calling NewsSystem.OnGetFocus back, and
        // the lock and click callbacks only print. The five texts are looked up just this once, so
        // they stay in the locale that is active when Start runs.
        NewsSystem.Setup(
            () => { print("game: focus requested, granted"); NewsSystem.OnGetFocus(); },
            locked => print("game: focus locked " + locked),
            () => print("game: news button clicked"),
            LocaManager.GetString("News.Button"),
            LocaManager.GetString("News.ButtonParental"),
            LocaManager.GetString("News.PopupText"),
            LocaManager.GetString("News.PopupButton"),
            LocaManager.GetString("News.BannerTitle"));
        // Passes false here, whereas the "activate show" command passes true.
        NewsSystem.Activate(false);
    }

    /// <summary>
    /// Reached by name through the PlayButton listener's callback. Its userData is the EventData
    /// set in Build.
    /// </summary>
    void OnPlayButton(EventInfo _info)
    {
        print("game: OnPlayButton from " + _info.caller.name + " with " + _info.userData.stringData);
    }
}
