/*
 * Keeps the list of cross-promotion news entries and their banners for the current platform and
 * language, read first from a save file or a bundled resource and then from a server. CreateNews
 * loads the local data and starts the download; Update then steps a static state machine that runs
 * FinishUpdate, which links banners to textures and entries to banners and saves the result, and
 * loads images when the GUI is shown. Every list goes through UpdateData, which only accepts a
 * list dated later than the one already held. The public Activate, Deactivate and Refresh only act
 * once the state is upToDate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;


namespace News
{
public class NewsSystem : MonoBehaviour
{
    /** Mode in which the NewsSystem runs */
    public Mode editorMode;

     /** active Mode in which the NewsSystem runs */
    public static Mode mode { get; protected set; }


    /** reference to ask for the focus */
    public static RequestFocus callbackRequest { get; protected set; }

    /** reference is used by the NewsSystem to say that it has the focus */
    public static LockFocus callbackLock { get; protected set; }

    /** reference will be called if a button is clicked */
    public static OnButtonClick callbackClick { get; protected set; }

    /** reference to this class */
    [HideInInspector]
    public static NewsSystem instance;


    /** url of the banner and configuration file */
    public string newsUrl = "http://news.example/dev/app/";

    /** list of locale that are supported when we want to have localized banners */
    public string[] supportedLocales = new string[] {"en", "de", "fr", "it", "es", "cn", "ja", "ru", "pt", "pl"};

    /** standard locale which will be used for unknown languages */
    public string standardLocale = "en";

    /** refresh interval in seconds (-1.0 = off / 60.0 = on)*/
    public float refreshInterval = -1.0f;

    /** file name of the file which is used to access saved data in device storage */
    public string saveFileName = "news.sv";

    /** entries in this version to update old news versions */
    public string version = "010000";

    /** this one has to copied from the appId in the googlePlay store
     *  the appId of each game/app have to enlisted on the NewsServer */
    public string appid;


    /** all banners of the current news list */
    public static List<BannerInfo> banners { get; protected set; }

    /** textures used by the banners */
    public static List<BannerTexture> bannerTextures { get; protected set; }

    /** entries to show */
    public static List<NewsEntry> entries { get; protected set; }

    /** amount of banners which are new*/
    public static int numNewNews { get; protected set; }


    /// <summary>
    /// Load progress: init while local data is read, loadServerList while the download runs,
    /// serverListLoaded once it ends either way, loadBanner while textures load, bannerLoaded when
    /// they are done, and upToDate when idle.
    /// </summary>
    enum State
    {
        init,
        loadServerList,
        serverListLoaded,
        loadBanner,
        bannerLoaded,
        upToDate,
    };


    /// <summary>
    /// When true, CreateNews and Refresh skip the server as if there were no network; Awake resets
    /// it to false.
    /// </summary>
    static bool forceOffline = false;

    /// <summary>
    /// Seconds spent in upToDate since the last load; Activate compares it with refreshInterval to
    /// decide on a new download.
    /// </summary>
    static float updateCounter = 0;

    /// <summary>
    /// Two-letter language chosen in Start; it selects localized entries and banners and is stored
    /// with the date in the save file.
    /// </summary>
    static string systemLangid = null;

    /// <summary>
    /// Date of the list currently held; UpdateData rejects any list whose date is not greater, so a
    /// server list replaces saved data only when it is newer.
    /// </summary>
    static int dateNews = 0;

    static State state = State.init;
    

    /// <summary>
    /// Index into entries picked by LoadSingleBanner, or -1 when none is picked or after
    /// ReleaseImages.
    /// </summary>
    static int singleBannerIndex = -1;
    /// <summary>
    /// When set, entries added from saved or resource data are also marked new; it is true on a run
    /// without a save file and after OnNewsShown.
    /// </summary>
    static bool allNewsAreNew = false;

    void Awake()
    {
        // All state is static; instance is kept so the static methods can start coroutines and
        // read the inspector settings.
        instance = this;
        entries = new List<NewsEntry>();
        banners = new List<BannerInfo>();
        bannerTextures = new List<BannerTexture>();
        // Keeps the component, its coroutines and the loaded lists alive across scene loads.
        DontDestroyOnLoad (this);

        NewsSystem.forceOffline = false;
    }

	// Use this for initialization
	void Start()
    {
        // Starts above the interval so an elapsed-interval check passes at once; the bannerLoaded
        // step later resets it to zero.
        updateCounter = instance.refreshInterval + 1.0f;

        if (string.IsNullOrEmpty (appid))
        {
            Debug.LogError ("NewsSystem: missing app id!");
        }

        // Keeps only the language part of the locale, e.g. "de_DE" becomes "de".
        systemLangid = SystemLocaleWrapper.GetPreferredLocale ().Split ('_')[0];

        // Maps any code containing "zh" to "cn" and "jp" to "ja" so they match the codes in
        // supportedLocales and in the news list.
        if (systemLangid.Contains ("zh"))
           systemLangid = "cn";
        else if (systemLangid.CompareTo ("jp") == 0)
           systemLangid = "ja";

        bool supported = false;
        foreach (string locale in supportedLocales)
        {
            if (locale.CompareTo (systemLangid) == 0)
            {
                supported = true;
                break;
            }
        }

        // A language not in supportedLocales falls back to standardLocale, e.g. "sv" becomes "en"
        // with the defaults.
        if (!supported)
        {
            systemLangid = standardLocale;
        }


        // Set unconditionally here; UpdateData and SaveNews use it to pick the platform block and
        // the banner flags.
        mode = Mode.google;

        CreateNews ();
	}
	
	// Update is called once per frame
	void Update()
    {
	    // Advances the load pipeline one step per frame; states not listed here wait for a
	    // coroutine to move them on.
	    switch (state)
        {
        case State.serverListLoaded:
                // Set before FinishUpdate so IsReady is false while banners and textures are
                // rebuilt.
                state = State.loadBanner;
                FinishUpdate ();
                // With the GUI off no images are loaded now; Activate loads them later, so the
                // state moves straight on.
                if (NewsGUI.state == GuiState.off)
                    state = State.bannerLoaded;
                else
                    StartCoroutine(NewsSystem.LoadImages());
                break;
        case State.bannerLoaded:
                // Restarts the refresh clock after every completed load.
                updateCounter = 0.0f;
                state = State.upToDate;
                break;
        case State.upToDate:
                // The clock only advances for a positive interval.
                if (refreshInterval > 0.0f)
                {
                    updateCounter += Time.deltaTime;
                }
                break;
        default:
                break;
        }
	}


    void CreateNews()
    {
        Debug.Log ("NewsSystem: CreateNews");

        state = State.init;
        // Clears earlier results so the first list read, saved or bundled, passes the date check
        // in UpdateData.
        dateNews = 0;
        entries = new List<NewsEntry>();
        numNewNews = 0;
        
        bool loaded = false;

        if (File.Exists (NewsSystem.GetPath (saveFileName)))
        {
            string data;
            // The save file is UTF-16, the same encoding SaveNews writes.
            using (StreamReader reader = new StreamReader(NewsSystem.GetPath (saveFileName), Encoding.Unicode))
            {
                data = reader.ReadToEnd();
            }

            // Entries restored from the save file keep their stored new flag instead of being
            // marked new.
            allNewsAreNew = false;
            loaded = UpdateData (data, BannerSource.saved);
        }
        else
            allNewsAreNew = true;
        if (!loaded)
        {
            // Reset again because a failed parse of the save file may already have set the date or
            // entries.
            dateNews = 0;
            entries = new List<NewsEntry>();
            // Factory list bundled under Resources/news_cache; its resource banners load textures
            // from the same folder.
            TextAsset factoryTextAsset = Resources.Load("news_cache/news") as TextAsset;
            UpdateData (factoryTextAsset.text, BannerSource.resource);
        }

        if (forceOffline || Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Offline the download is skipped and Update goes straight to FinishUpdate with the
            // local data.
            state = State.serverListLoaded;
        }
        else
        {
            state = State.loadServerList;
            StartCoroutine(NewsSystem.GetNewsFromServer());
        }

        // From here on only server data, or OnNewsShown, makes newly added entries count as new.
        allNewsAreNew = false;
    }


    /// <summary>
    /// Writes the current entries and banners to the save file in the starred-section format
    /// UpdateData parses, so the next CreateNews can restore them.
    /// </summary>
    static void SaveNews()
    {
        Debug.Log ("NewsSystem: SaveNews");

        string newsPath = GetPath (instance.saveFileName);
        FileInfo newsFile = new FileInfo(newsPath);

        // The old file is removed first, so with no entries nothing is left and the next start
        // falls back to the bundled list.
        if (newsFile.Exists)
        {
            newsFile.Delete();
        }

        if (entries == null || entries.Count <= 0)
        {
            return;
        }


        using (StreamWriter writer = new StreamWriter(newsPath, false, Encoding.Unicode))
        {
            // version
            writer.Write ("*version\n");
            // Reloading fails unless this still matches the version setting.
            writer.Write(instance.version + "\n");

            // date
            writer.Write ("*date\n");
            // Date and language are stored together; after a language change UpdateData rejects
            // the saved list because the language no longer matches.
            writer.Write (dateNews.ToString () + "|" + systemLangid + "\n");


            // Only the block for the current platform is written, under the header UpdateData
            // looks for.
            writer.Write ("*links\n");
            switch (mode)
            {
            case Mode.amazon:
                writer.Write ("[amazon]\n");
                break;

            case Mode.google:
                writer.Write ("[google]\n");
                break;

            case Mode.samsung:
                writer.Write ("[samsung]\n");
                break;

            case Mode.windows:
                writer.Write ("[windows]\n");
                break;

            case Mode.windowsPhone:
                writer.Write ("[windowsPhone]\n");
                break;

            case Mode.ios:
            default:
                writer.Write ("[ios]\n");
                break;
            }

            foreach (NewsEntry entry in entries)
            {
                // One line per entry: language|appid|link|priority|flag, where 0 marks an entry
                // still new and 1 one already seen; UpdateData reads the flag back only for saved
                // data.
                writer.Write (entry.langid + "|"
                              + entry.appid + "|"
                              + entry.link + "|"
                              + entry.priority + "|"
                              + (entry.IsNew () ? "0" : "1") + "\n");
            }

            writer.Write ("*banner\n");

            foreach (BannerInfo banner in banners)
            {
                // Exactly six fields are written, so on reload UpdateData reads the last one as
                // the texture source: 0 for resource, 1 for saved; server textures are written as
                // saved and are then read from the save folder.
                writer.Write (banner.texture.date.ToString () + "|"
                              + banner.langid + "|"
                              + banner.appid + "|"
                              + banner.picName + "|"
                              + banner.position.ToString () + "|"
                              );
                switch (banner.texture.source)
                {
                case BannerSource.resource:
                        writer.Write ("0\n");
                        break;

                case BannerSource.saved:
                case BannerSource.server:
                        writer.Write ("1\n");
                        break;
                }
            }

        }
    }


    /// <summary>
    /// Called once the news has been seen: clears every new flag and saves, but only if something
    /// was new.
    /// </summary>
    public static void OnNewsShown ()
    {
        if (numNewNews > 0)
        {
            numNewNews = 0;

            foreach (NewsEntry entry in entries)
            {
                entry.SetOld();
            }

            SaveNews ();

            allNewsAreNew = true;
        }
    }

    /// <summary>
    /// Downloads the news list; a failed request leaves the current data in place but still moves
    /// the state on, so FinishUpdate runs either way.
    /// </summary>
    static IEnumerator GetNewsFromServer ()
    {
        Debug.Log ("NewsSystem: GetNewsFromServer start");
        
        WWW www = new WWW(instance.newsUrl);
        yield return www;
        
        if (string.IsNullOrEmpty (www.error))
        {
            UpdateData (www.text, BannerSource.server);
        }
        
        Debug.Log ("NewsSystem: GetNewsFromServer finished");
        state = State.serverListLoaded;
    }

    /// <summary>
    /// Loads the textures one after another, waiting for each, and marks the banners loaded when
    /// all are done.
    /// </summary>
    static IEnumerator LoadImages ()
    {
        Debug.Log ("NewsSystem: LoadImages start");

        foreach (BannerTexture entry in bannerTextures)
        {
            yield return instance.StartCoroutine(NewsSystem.LoadImage(entry));
        }

        Debug.Log ("NewsSystem: LoadImages finished");
        state = State.bannerLoaded;
    }

    /// <summary>
    /// Fills a texture only when it is not already loaded; a server image falls back to the saved
    /// file and then to the bundled resource, and a saved one to the bundled resource.
    /// </summary>
    static IEnumerator LoadImage (BannerTexture _banner)
    {
        if (_banner.texture == null)
        {
            // For sources other than saved, any file of that name in the save folder is deleted
            // before loading.
            if (_banner.source != BannerSource.saved)
            {
                FileInfo fileinfo = new FileInfo(GetPath (_banner.picName));
                if (fileinfo.Exists)
                {
                    fileinfo.Delete();
                }
            }

            WWW www;
            switch (_banner.source)
            {
                case BannerSource.resource:
                    // Resources.Load takes names without extension, e.g. "promo.jpg" becomes
                    // "news_cache/promo".
                    string picName = _banner.picName.Replace (".png", string.Empty);
                    picName = picName.Replace (".jpg", string.Empty);
                    _banner.texture = Resources.Load("news_cache/" + picName) as Texture2D;
                    break;
                
                case BannerSource.saved:
                    // Saved images are stored as PNG, so a .jpg name is mapped to .png, e.g.
                    // "promo.jpg" to "promo.png".
                    www = new WWW("file://" + GetPath (_banner.picName.Replace (".jpg", ".png")));
                    yield return www;

                    if (string.IsNullOrEmpty (www.error))
                    {
                        _banner.texture = www.texture;
                    }
                    else
                    {
                        // A missing or unreadable file falls back to the bundled copy, and the
                        // source is switched so the save file records it as a resource.
                        string savedPicName = _banner.picName.Replace (".png", string.Empty);
                        savedPicName = savedPicName.Replace (".jpg", string.Empty);
                        _banner.texture = Resources.Load("news_cache/" + savedPicName) as Texture2D;
                        _banner.source = BannerSource.resource;
                    }
                    break;
                    
                case BannerSource.server:
                    // The image URL is the list URL with "news.txt" replaced by the picture name.
                    www = new WWW(instance.newsUrl.Replace ("news.txt", _banner.picName));

                    yield return www;
                    if (string.IsNullOrEmpty (www.error))
                    {
                        _banner.texture = www.texture;

                        // The download is re-encoded as PNG and written to the save folder, and
                        // the source becomes saved so later loads read the file.
                        string picFilename = GetPath (_banner.picName.Replace (".jpg", ".png"));
                        byte[] bytes = _banner.texture.EncodeToPNG();
                        File.WriteAllBytes(picFilename, bytes);
                        _banner.source = BannerSource.saved;
                    }
                    else
                    {
                        Debug.LogError (www.error);
                        // When the download fails, an earlier saved copy is tried before the
                        // bundled resource.
                        www = new WWW("file://" + GetPath (_banner.picName.Replace (".jpg", ".png")));
                        yield return www;
                        if (string.IsNullOrEmpty (www.error))
                        {
                            _banner.texture = www.texture;
                        }
                        else
                        {
                            string fallbackPicName = _banner.picName.Replace (".png", string.Empty);
                            fallbackPicName = fallbackPicName.Replace (".jpg", string.Empty);
                            _banner.texture = Resources.Load("news_cache/" + fallbackPicName) as Texture2D;
                            _banner.source = BannerSource.resource;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Drops the texture references so LoadImage loads them again next time and forgets the
    /// single-banner pick; UnloadUnusedAssets then frees textures nothing else references.
    /// </summary>
    public static void ReleaseImages ()
    {
        Debug.Log ("NewsSystem: ReleaseImages");
        foreach (BannerTexture banner in bannerTextures)
        {
            banner.texture = null;
        }

        singleBannerIndex = -1;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Parses a news list made of sections introduced by '*': version, date, links and banner, in
    /// that order. It returns false at the first failed check and reads no further sections;
    /// entries are merged through UpdateEntryList before the banner section is read, so an error
    /// there still leaves the new entries.
    /// </summary>
    static bool UpdateData (string _data, BannerSource _source)
    {
        Debug.Log ("NewsSystem: UpdateData (" + _source.ToString () + ")");

        // Anything shorter than five characters counts as empty.
        if (string.IsNullOrEmpty (_data) || _data.Length < 5)
        {
            Debug.LogError ("NewsSystem: empty data");
            return false;
        }

        // remove cr
        string data = _data.Replace ("\r", string.Empty);

        // get sections
        string[] sections = data.Split ('*');
        // The text before the first '*' is sections[0], so a complete list splits into at least
        // five parts.
        if (sections.Length < 5)
        {
            Debug.LogError ("NewsSystem: missing sections in list from " + _source.ToString());
            return false;
        }


        string[] parts = sections[1].Split ('\n');
        // The first line of each section must be its name; lines that are empty or start with '/'
        // are comments throughout.
        if (parts [0].CompareTo ("version") != 0)
        {
            Debug.LogError ("NewsSystem: section \"version\" error!");
            return false;
        }
        // Only the first non-comment line counts, and it must equal the version setting exactly.
        for (int i = 1; i < parts.Length; i++)
        {
            if (string.IsNullOrEmpty (parts [i]) || parts [i][0] == '/')
                continue;
            
            if (parts [i].CompareTo (instance.version) != 0)
            {
                Debug.LogError ("NewsSystem: wrong version!");
                return false;
            }
            
            break;
        }
        
        parts = sections[2].Split ('\n');
        if (parts [0].CompareTo ("date") != 0)
        {
            Debug.LogError ("NewsSystem: section \"date\" error!");
            return false;
        }
        int date = 0;
        for (int i = 1; i < parts.Length; i++)
        {
            if (string.IsNullOrEmpty (parts [i]) || parts [i][0] == '/')
                continue;

            // The date line is either "date" or "date|language"; with a language it must match
            // systemLangid, e.g. "20|de" is refused when the system language is "fr".
            string[] subparts = parts [i].Split ('|');
            if (subparts.Length > 1)
            {
                if (string.IsNullOrEmpty (subparts [0]) || systemLangid.CompareTo (subparts [1]) != 0)
                {
                    return false;
                }
                date = System.Convert.ToInt32 (subparts [0]);
            }
            else date = System.Convert.ToInt32 (parts [i]);

            // Only a newer list is taken: with 20 held, a list dated 20 or earlier returns false
            // and the held data stays.
            if (date <= dateNews)
            {
                return false;
            }
            
            break;
        }
        // Set before the remaining sections are checked, so a later failure still leaves this date
        // in place.
        dateNews = date;


        // Splitting on '[' gives one chunk per platform, such as "google]" followed by its lines;
        // splitting a chunk on ']' leaves the name in fields[0] and the entry lines in fields[1].
        string[] platforms = sections[3].Split ('[');
        string[] fields = null;
        foreach (string platform in platforms)
        {
            fields = platform.Split (']');
            if (fields.Length < 2)
            {
                continue;
            }

            if (mode == Mode.ios && fields[0].CompareTo ("ios") == 0)
            {
                break;
            }

            if (mode == Mode.amazon && fields[0].CompareTo ("amazon") == 0)
            {
                break;
            }

            if (mode == Mode.google && fields[0].CompareTo ("google") == 0)
            {
                break;
            }

            if (mode == Mode.samsung && fields[0].CompareTo ("samsung") == 0)
            {
                break;
            }

            if (mode == Mode.windows && fields[0].CompareTo ("windows") == 0)
            {
                break;
            }

            if (mode == Mode.windowsPhone && fields[0].CompareTo ("windowsPhone") == 0)
            {
                break;
            }

            // A chunk for another platform is discarded, so fields is null after the loop when
            // none matched.
            fields = null;
        }

        // entries
        if (fields == null || fields.Length < 2)
        {
            Debug.Log ("NewsSystem: platform not in news list");
            return false;
        }
        parts = fields[1].Split ('\n');


        // for all
        List<NewsEntry> entriesNew = new List<NewsEntry>();
        foreach (string entry in parts)
        {
            if (string.IsNullOrEmpty (entry) || entry [0] == '/')
                continue;

            fields = entry.Split ('|');
            // Entry lines are language|appid|link|priority, plus the new flag in saved data; the
            // app's own appid is skipped so it never promotes itself.
            if (fields.Length < 4)
            {
                continue;
            }

            if (fields[1].CompareTo (instance.appid) == 0)
            {
                continue;
            }

            int priority = System.Convert.ToInt32 (fields[3]);
            
            // The first pass keeps only English entries with a positive priority.
            if (fields[0].CompareTo ("en") == 0 && priority > 0)
            {
                NewsEntry newEntry = new NewsEntry ("en", fields[1], fields[2], priority);
                if (_source == BannerSource.saved)
                {
                    newEntry.isNew = (fields[4][0] == '0');
                }
                entriesNew.Add (newEntry);
            }
        }

        // search again for this language

        if (systemLangid.CompareTo ("en") != 0)
        {
            // For another system language, each entry in that language replaces the English entry
            // with the same appid; the English one is removed even when the localized priority is
            // zero, which hides that app.
            foreach (string entry in parts)
            {
                string[] splits = entry.Split ('|');
                if (splits.Length < 4)
                {
                    continue;
                }

                if (splits[1].CompareTo (instance.appid) == 0)
                {
                    continue;
                }

                if (splits[0].CompareTo (systemLangid) == 0)
                {
                    foreach (NewsEntry entryOld in entriesNew)
                    {
                        if (splits[1].CompareTo (entryOld.appid) == 0)
                        {
                            entriesNew.Remove (entryOld);
                            break;
                        }
                    }

                    int priority = System.Convert.ToInt32 (splits[3]);
                    if (priority > 0)
                    {
                        NewsEntry newEntry = new NewsEntry (systemLangid, splits[1], splits[2], priority);
                        if (_source == BannerSource.saved)
                        {
                            newEntry.isNew = (splits[4][0] == '0');
                        }
                        entriesNew.Add (newEntry);
                    }
                }
            }
        }

        UpdateEntryList (entriesNew, _source);


        // banners
        parts = sections[4].Split ('\n');
        if (parts [0].CompareTo ("banner") != 0)
        {
            Debug.LogError ("NewsSystem: section \"banner\" error!");
            return false;
        }
        
        // The header line is visited too but has too few fields to pass.
        foreach (string entry in parts)
        {
            if (string.IsNullOrEmpty (entry) || entry [0] == '/')
                continue;

            // Banner lines are date|language|appid|picture|position, followed by either one source
            // field or per-platform flags.
            fields = entry.Split ('|');
            if (fields.Length < 6)
            {
                continue;
            }

            if (fields[2].CompareTo(instance.appid) == 0)
            {
                continue;
            }

            // Only banners in the system language or English are kept; AddBanner decides which one
            // wins.
            if (fields[1].CompareTo (systemLangid) != 0 && fields[1].CompareTo ("en") != 0)
            {
                continue;
            }

            // The picture name must resolve inside the save folder, since LoadImage uses it as a
            // file path there.
            if (!IsInSaveFolder (fields[3]))
            {
                Debug.LogError ("NewsSystem: invalid banner file name " + fields[3]);
                continue;
            }

            BannerSource source = _source;

            // With more than six fields, fields 5 to 10 are flags for ios, amazon, samsung,
            // google, windows and windowsPhone; a banner is skipped unless the current platform's
            // flag starts with '1', and the source stays the one passed in.
            if (fields.Length > 6)
            {
                if (mode == Mode.ios && fields[5][0] != '1')
                {
                    continue;
                }

                if (mode == Mode.amazon && fields[6][0] != '1')
                {
                    continue;
                }

                if (mode == Mode.samsung && fields[7][0] != '1')
                {
                    continue;
                }

                if (mode == Mode.google && fields[8][0] != '1')
                {
                    continue;
                }

                if (mode == Mode.windows && (fields.Length <= 9 || fields[9][0] != '1'))
                {
                    continue;
                }

                if (mode == Mode.windowsPhone && (fields.Length <= 10 || fields[10][0] != '1'))
                {
                    continue;
                }
            }
            else if (fields[5][0] == '0')
            {
                // With exactly six fields, as in the save file, the last one picks the source: 0
                // resource, 1 saved, 2 server; any other value keeps the source passed in.
                source = BannerSource.resource;
            }
            else if (fields[5][0] == '1')
            {
                source = BannerSource.saved;
            }
            else if (fields[5][0] == '2')
            {
                source = BannerSource.server;
            }

            AddBanner (fields[1], fields[2], System.Convert.ToInt32 (fields[0]), fields[3], System.Convert.ToInt32 (fields[4]), source);
        }

        return true;
    }


    /// <summary>
    /// Merges parsed entries into entries by appid: matches are kept with their new flag and
    /// updated only when language or link changed, unmatched new ones are appended, and old ones
    /// with no match are removed. A priority difference alone does not call UpdateEntry.
    /// </summary>
    static void UpdateEntryList (List<NewsEntry> _entriesNew, BannerSource _source)
    {
        foreach (NewsEntry entry in entries)
        {
            entry.used = false;
        }

        foreach (NewsEntry entryNew in _entriesNew)
        {
            bool exists = false;
            foreach (NewsEntry entryOld in entries)
            {
                if (entryNew.appid.CompareTo (entryOld.appid) == 0)
                {
                    exists = true;
                    entryOld.used = true;
                    if (entryNew.langid.CompareTo (entryOld.langid) != 0 || entryNew.link.CompareTo (entryOld.link) != 0)
                    {
                        entryOld.UpdateEntry (entryNew.langid, entryNew.link, entryNew.priority);
                        break;
                    }
                }
            }
            if (!exists)
            {
                // An entry whose saved flag already says new stays new; otherwise it is new when
                // it came from the server or allNewsAreNew is set.
                if (!entryNew.isNew)
                {
                    entryNew.isNew = (_source == BannerSource.server || allNewsAreNew);
                }
                entryNew.used = true;
                entries.Add (entryNew);
            }
        }
        // Runs backwards so RemoveAt does not shift entries still to be checked.
        for (int i = entries.Count-1; i >= 0; i--)
        {
            if (!entries[i].used)
            {
                entries.RemoveAt (i);
            }
        }

    }

    /// <summary>
    /// Runs after every load: reuses or creates one texture per banner, drops textures no banner
    /// uses, sorts entries, links each to the banner with its appid, counts new entries and saves.
    /// </summary>
    static void FinishUpdate ()
    {
        Debug.Log ("NewsSystem: FinishUpdate");

        // release old textures
        foreach (BannerTexture texture in bannerTextures)
        {
            texture.used = false;
        }

        foreach (BannerInfo banner in banners)
        {
            banner.texture = null;
            foreach (BannerTexture texture in bannerTextures)
            {
                // A texture is shared only when both date and picture name match, so a newer
                // banner with the same picture name gets a fresh texture and is reloaded.
                if (banner.date == texture.date && banner.picName.CompareTo (texture.picName) == 0)
                {
                    texture.used = true;
                    banner.texture = texture;
                    break;
                }
            }

            if (banner.texture == null)
            {
                // New textures start empty; LoadImage fills them later.
                banner.texture = new BannerTexture (banner.date, banner.picName, banner.source);
                bannerTextures.Add(banner.texture);
            }
        }

        for (int i = bannerTextures.Count-1; i >= 0; i--)
        {
            if (!bannerTextures[i].used)
            {
                bannerTextures.RemoveAt (i);
            }
        }


        // Sorted with NewsEntry.Compare before banners are attached, so the indices used by
        // LoadSingleBanner follow that order.
        entries.Sort (new System.Comparison<NewsEntry>(NewsEntry.Compare));

        for (int i = entries.Count-1; i >= 0; i--)
        {
            entries[i].banner = null;
            foreach (BannerInfo banner in banners)
            {
                if (entries[i].appid.CompareTo (banner.appid) == 0)
                {
                    entries[i].banner = banner;
                    break;
                }
            }

            // Entries with no banner for their appid are dropped, so every remaining entry has a
            // banner.
            if (entries[i].banner == null)
            {
                Debug.LogError ("NewsSystem: entry without banner!");
                entries.RemoveAt (i);
            }
        }

        numNewNews = 0;
        foreach (NewsEntry entry in entries)
        {
            if (entry.IsNew())
            {
                numNewNews++;
            }
        }

        SaveNews ();
    }

    /// <summary>
    /// The save folder is a Savegames folder beside the project's Assets folder in the editor and
    /// the persistent data path on devices.
    /// </summary>
    public static string GetPath (string fileName)
    {
        if (Application.isEditor)
        {
            return Application.dataPath + "/../Savegames/" + fileName;
        }
        return Application.persistentDataPath + "/" + fileName;
    }

    /// <summary>
    /// Resolves both paths and accepts the name only if its full path is longer than the save
    /// folder's and starts with it, e.g. "promo.png" passes while "../promo.png" resolves outside
    /// and fails; paths that cannot be resolved fail too.
    /// </summary>
    static bool IsInSaveFolder (string fileName)
    {
        if (string.IsNullOrEmpty (fileName))
        {
            return false;
        }

        try
        {
            string baseDir = Path.GetFullPath (GetPath (string.Empty));
            string fullPath = Path.GetFullPath (GetPath (fileName));
            return fullPath.Length > baseDir.Length && fullPath.StartsWith (baseDir, System.StringComparison.Ordinal);
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// True only while no load is in progress.
    /// </summary>
    public static bool IsReady ()
    {
        return (state == State.upToDate);
    }

    /// <summary>
    /// Starts a new download only from the idle state and with a network; otherwise the call does
    /// nothing.
    /// </summary>
    public static void Refresh ()
    {
        if (!forceOffline && Application.internetReachability != NetworkReachability.NotReachable && state == State.upToDate)
        {
            state = State.loadServerList;
            instance.StartCoroutine(NewsSystem.GetNewsFromServer());
        }
    }
    
    /// <summary>
    /// Adds a banner or updates the one with the same appid. A banner already in the system
    /// language is never replaced by another language, and within one language only a later date
    /// replaces it. With system language de, an existing en banner dated 5 is replaced by a de one
    /// dated 3, but an existing de banner dated 5 ignores both an en one dated 9 and a de one dated
    /// 5.
    /// </summary>
    static void AddBanner (string _langid, string _appid, int _date, string _picName, int _position, BannerSource _source)
    {
        foreach (BannerInfo banner in banners)
        {
            if (banner.appid.CompareTo (_appid) == 0)
            {
                if (banner.langid.CompareTo (systemLangid) == 0 && _langid.CompareTo (systemLangid) != 0)
                {
                    return;
                }

                if (banner.date >= _date && banner.langid.CompareTo (_langid) == 0)
                {
                    return;
                }
                
                banner.Update (_date, _picName, _position, _source);
                return;
            }
        }

        banners.Add (new BannerInfo (_langid, _appid, _date, _picName, _position, _source));
    }

    /// <summary>
    /// Stores the focus and click callbacks in the static properties and hands the texts to
    /// NewsGUI.
    /// </summary>
    public static void Setup (RequestFocus _callbackRequest, LockFocus _callbackLock, OnButtonClick _callbackClick, string _buttonTextStd, string _buttonTextParental, string _parentalPopupText, string _parentalPopupButtonText, string _bannerTitle)
    {
        Debug.Log ("NewsSystem: Setup NewsSystem");
        callbackRequest = _callbackRequest;
        callbackLock = _callbackLock;
        callbackClick = _callbackClick;

        NewsGUI.Setup (_buttonTextStd, _buttonTextParental, _parentalPopupText, _parentalPopupButtonText, _bannerTitle);
    }

    /// <summary>
    /// When idle, either starts a refresh once updateCounter exceeds refreshInterval and a network
    /// is available, or reloads the textures Deactivate released. The GUI state is set either way:
    /// start when _show is true, buttonOnly otherwise.
    /// </summary>
    public static void Activate (bool _show)
    {
        if (state == State.upToDate)
        {
            if (updateCounter > instance.refreshInterval && !forceOffline && Application.internetReachability != NetworkReachability.NotReachable)
            {
                Refresh ();
            }
            else
            {
                instance.StartCoroutine(NewsSystem.LoadImages());
            }
        }
        Debug.Log ("NewsSystem: Activate NewsSystem");
        NewsGUI.SetState (_show ? GuiState.start : GuiState.buttonOnly);
    }

    /// <summary>
    /// Switches the GUI off and frees the textures; Activate loads them again.
    /// </summary>
    public static void Deactivate ()
    {
        Debug.Log ("NewsSystem: Deactivate NewsSystem");
        NewsGUI.SetState (GuiState.off);
        NewsSystem.ReleaseImages();
    }

    public static void OnGetFocus ()
    {
        NewsGUI.OnGetFocus ();
    }


    /// <summary>
    /// Picks an entry, a random one when _index is negative, and loads only its banner texture;
    /// GetSingleBanner then returns that entry.
    /// </summary>
    public static void LoadSingleBanner (int _index)
    {
        if (_index >= NewsSystem.entries.Count || NewsSystem.entries.Count == 0)
        {
            Debug.LogError ("banner nr." + _index.ToString () + " out of range");
            return;
        }
        // Random.Range with ints excludes the upper bound, so the pick is a valid index, e.g. 0 to
        // 3 for four entries.
        singleBannerIndex = _index < 0 ? UnityEngine.Random.Range (0, NewsSystem.entries.Count) : _index;

        instance.StartCoroutine(NewsSystem.LoadImage (NewsSystem.entries[singleBannerIndex].banner.texture));
    }


    /// <summary>
    /// Returns null until LoadSingleBanner has picked an entry, and again after ReleaseImages.
    /// </summary>
    public static NewsEntry GetSingleBanner ()
    {
        if (singleBannerIndex < 0)
        {
            return null;
        }

        return NewsSystem.entries[singleBannerIndex];
    }
}
}
