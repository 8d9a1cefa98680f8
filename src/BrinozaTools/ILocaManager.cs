using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace BrinozaTools
{
/// <summary>
/// Holds the texts of one loca file, e.g.
/// &lt;loca&gt;&lt;context name="Default"&gt;&lt;text id="Title"&gt;…&lt;/text&gt;&lt;/context&gt;&lt;/loca&gt;
/// under the key "Default.Title".
/// </summary>
public class ILocaManager
{
    static ILocaManager instance = null;

    Dictionary<string, string> texts = new Dictionary<string, string> ();

    public static ILocaManager Instance ()
    {
        if (instance == null)
        {
            instance = new ILocaManager ();
        }
        return instance;
    }

    /** the text of "context.id", or null */
    public string this[string _id]
    {
        get
        {
            string text;
            return texts.TryGetValue (_id, out text) ? text : null;
        }
    }

    /** reads a loca file (UTF-8 XML) in place of what was loaded */
    public void LoadFromText (byte[] _data)
    {
        XmlDocument document = new XmlDocument ();
        document.Load (new MemoryStream (_data));

        texts.Clear ();
        foreach (XmlElement context in document.DocumentElement.GetElementsByTagName ("context"))
        {
            foreach (XmlElement text in context.GetElementsByTagName ("text"))
            {
                texts[context.GetAttribute ("name") + "." + text.GetAttribute ("id")] = text.InnerText;
            }
        }
    }

    /** every distinct character of the loaded texts */
    public string GetUsedCharacterSet ()
    {
        return new string (texts.Values.SelectMany (text => text).Distinct ().ToArray ());
    }
}
}
