/*
 * Draws the news overlay as an immediate-mode state machine over the static state. In off nothing
 * is drawn, buttonOnly shows the news button with the count of new news, start shows the parents'
 * button that asks the game for focus, and news lists the loaded banners under a title with a
 * close button. Awake records the instance that Setup, SetState and OnGetFocus use, so Awake must
 * run before those. A granted focus locks the game and enables the parental gate.
 * OnCloseParentalPopup then moves either to news, telling NewsSystem, or back to start, unlocking
 * the game.
 */
using UnityEngine;

namespace News
{
/// <summary>
/// The news screen: the news button, the parents' button that opens the parental gate, and the news
/// list. Laid out in reference units (GuiScaling) from the sizes of its styles.
/// </summary>
public class NewsGUI : MonoBehaviour
{
    /** the parental gate, on its own object, disabled until shown */
    public ParentalPopup parentalPopup;

    public GUIStyle styleButton;

    public GUIStyle styleTitle;

    public GUIStyle styleBanner;

    public GUIStyle styleClose;

    /** what is shown */
    public static GuiState state { get; protected set; }

    /// <summary>
    /// Set in Awake. Setup, SetState and OnGetFocus dereference it, so calling them before Awake
    /// throws NullReferenceException.
    /// </summary>
    static NewsGUI instance;

    static string buttonTextStd;
    static string buttonTextParental;
    static string bannerTitle;


    void Awake ()
    {
        instance = this;
        state = GuiState.off;
    }

    public static void Setup (string _buttonTextStd, string _buttonTextParental, string _parentalPopupText, string _parentalPopupButtonText, string _bannerTitle)
    {
        buttonTextStd = _buttonTextStd;
        buttonTextParental = _buttonTextParental;
        bannerTitle = _bannerTitle;
        instance.parentalPopup.SetTexts (_parentalPopupText, _parentalPopupButtonText);
    }

    public static void SetState (GuiState _state)
    {
        // A real change of state hides an open gate, while setting the current state again leaves
        // the gate open.
        if (_state != state && instance.parentalPopup.enabled)
        {
            instance.parentalPopup.Hide ();
        }
        state = _state;
    }

    /** the game grants the focus that callbackRequest asked for */
    public static void OnGetFocus ()
    {
        // Locks the game first, then enables the gate so that OnGUI draws it.
        NewsSystem.callbackLock (true);
        instance.parentalPopup.enabled = true;
    }

    public static void OnCloseParentalPopup (GuiState _next)
    {
        // Only news and start trigger a callback: news reports the shown news, and start gives the
        // focus back. Moving to off or buttonOnly sends neither.
        state = _next;
        if (_next == GuiState.news)
        {
            NewsSystem.OnNewsShown ();
        }
        else if (_next == GuiState.start)
        {
            NewsSystem.callbackLock (false);
        }
    }

    void OnGUI ()
    {
        // Returns before SetScaling, so GUI.matrix is left untouched while the state is off.
        if (state == GuiState.off)
        {
            return;
        }

        GuiScaling.SetScaling (true);

        // Anchored at the top right in reference units. At 1024x768 the scale is 1 and x = 1024 -
        // 240 - 20 = 764. At 2048x768 the scale is min(2, 1) = 1, scaledWidth is 2048, and x =
        // 1788.
        Rect rectButton = new Rect (GuiScaling.scaledWidth - styleButton.fixedWidth - styleButton.margin.right,
                                    styleButton.margin.top,
                                    styleButton.fixedWidth,
                                    styleButton.fixedHeight
                                    );
        switch (state)
        {
        case GuiState.buttonOnly:
            string text = NewsSystem.numNewNews > 0 ? buttonTextStd + " (" + NewsSystem.numNewNews + ")" : buttonTextStd;
            if (GUI.Button (rectButton, text, styleButton))
            {
                NewsSystem.callbackClick ();
                // The first click only moves to start. The parents' button shown next is the one
                // that asks for focus.
                state = GuiState.start;
            }
            break;

        case GuiState.start:
            if (GUI.Button (rectButton, buttonTextParental, styleButton))
            {
                NewsSystem.callbackClick ();
                // The state stays start here: OnGetFocus opens the gate, and OnCloseParentalPopup
                // picks the next state.
                NewsSystem.callbackRequest ();
            }
            break;

        case GuiState.news:
            DrawNews ();
            break;
        }

        // Resets to identity before the gate draws, so the gate is not drawn under this scale.
        GuiScaling.SetScaling (false);

        if (parentalPopup.enabled)
        {
            parentalPopup.Draw ();
        }
    }

    void DrawNews ()
    {
        float x = (GuiScaling.scaledWidth - styleBanner.fixedWidth) * 0.5f;
        GUI.Label (new Rect (x, styleTitle.margin.top, styleBanner.fixedWidth, styleTitle.fixedHeight), bannerTitle, styleTitle);

        // With the scene's styles, banners start below 80 and each adds 16 + 128, so they sit at
        // 96, 240 and 384. Skipped entries leave no gap.
        float y = styleTitle.margin.top + styleTitle.fixedHeight;
        foreach (NewsEntry entry in NewsSystem.entries)
        {
            // entries of a list that is still being merged have no banner yet
            if (entry.banner == null || entry.banner.texture == null || entry.banner.texture.texture == null)
            {
                continue;
            }

            y += styleBanner.margin.top;
            if (GUI.Button (new Rect (x, y, styleBanner.fixedWidth, styleBanner.fixedHeight), entry.banner.texture.texture, styleBanner))
            {
                NewsSystem.callbackClick ();
                Application.OpenURL (entry.link);
            }
            y += styleBanner.fixedHeight;
        }

        Rect rectClose = new Rect (GuiScaling.scaledWidth - styleClose.fixedWidth - styleClose.margin.right,
                                   styleClose.margin.top,
                                   styleClose.fixedWidth,
                                   styleClose.fixedHeight
                                   );
        if (GUI.Button (rectClose, string.Empty, styleClose))
        {
            // Closing the list goes back to start and gives the focus back, without calling
            // OnNewsShown.
            state = GuiState.start;
            NewsSystem.callbackLock (false);
        }
    }
}
}
