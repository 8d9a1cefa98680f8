namespace News
{
/** platform whose store links and banners are used */
public enum Mode
{
    ios,
    amazon,
    google,
    samsung,
    windows,
    windowsPhone,
}

/** where a banner's image comes from */
public enum BannerSource
{
    resource,
    saved,
    server,
}

/** what the NewsGUI shows */
public enum GuiState
{
    off,
    buttonOnly,
    start,
    news,
}

/** asks the game for the focus; the game answers with NewsSystem.OnGetFocus */
public delegate void RequestFocus ();

/** tells the game that the NewsSystem holds (true) or gives back (false) the focus */
public delegate void LockFocus (bool _lock);

/** tells the game that a button of the NewsSystem was clicked */
public delegate void OnButtonClick ();
}
