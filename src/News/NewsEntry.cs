/*
 * Plain data for the news list. A NewsEntry per app holds language, link, priority and the new and
 * used flags, plus its BannerInfo with date, picture, position and source. The BannerTexture holds
 * the image itself. None of these classes reads or writes anything: they only keep what other code
 * fills in, and Compare orders entries by descending priority.
 */
using UnityEngine;

namespace News
{
/** one app of the news list */
public class NewsEntry
{
    public string langid;
    public string appid;
    public string link;
    public int priority;
    public bool isNew;
    public bool used;
    public BannerInfo banner;

    public NewsEntry (string _langid, string _appid, string _link, int _priority)
    {
        // appid is set only here, since UpdateEntry leaves it alone. langid, link and priority can
        // change later.
        UpdateEntry (_langid, _link, _priority);
        appid = _appid;
    }

    public void UpdateEntry (string _langid, string _link, int _priority)
    {
        langid = _langid;
        link = _link;
        priority = _priority;
    }

    public bool IsNew ()
    {
        return isNew;
    }

    public void SetOld ()
    {
        isNew = false;
    }

    /** higher priority first */
    public static int Compare (NewsEntry _a, NewsEntry _b)
    {
        // The operands are swapped. For priorities 5 and 2, 2.CompareTo(5) is negative, so the 5
        // sorts first, and equal priorities give 0.
        return _b.priority.CompareTo (_a.priority);
    }
}

/** the banner of an app */
public class BannerInfo
{
    public string langid;
    public string appid;
    public int date;
    public string picName;
    public int position;
    public BannerSource source;
    public BannerTexture texture;

    public BannerInfo (string _langid, string _appid, int _date, string _picName, int _position, BannerSource _source)
    {
        langid = _langid;
        appid = _appid;
        // langid and appid stay as constructed, and Update changes only the other four fields.
        Update (_date, _picName, _position, _source);
    }

    public void Update (int _date, string _picName, int _position, BannerSource _source)
    {
        date = _date;
        picName = _picName;
        position = _position;
        source = _source;
    }
}

/** the image of a banner, shared by the banners with the same date and picture; in use when made */
public class BannerTexture
{
    public int date;
    public string picName;
    public BannerSource source;
    public Texture2D texture;
    public bool used;

    public BannerTexture (int _date, string _picName, BannerSource _source)
    {
        date = _date;
        picName = _picName;
        source = _source;
        used = true;
    }
}
}
