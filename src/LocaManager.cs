using UnityEngine;


using BrinozaTools;

/// <summary>
/// Locale Manager
/// usage:
/// LocaManager.GetString(id)
/// </summary>
public class LocaManager : MonoBehaviour {
	
	#region editable
	#region locale
	public string locale = "en";
	public string[] supportedLocales;

	/// <summary>
	/// optional locale mapping
	/// these are checked verbatim, e.g. "en" will not catch "en-us"
	/// exceptions to this are zh-* locales, which are mapped to Chinese simplified ("cns") or Chinese traditional ("cnt")
    /// "ja" will be mapped to 'jp' as well
	/// 
	///	note: by default, if a specified locale is not found, the current locale is kept
	/// </summary>
	[System.Serializable]
	public sealed class LocaMapping 
	{
		public string requestedLoca;
		public string usedLoca;
	}
	public LocaMapping[] mappings;
	#endregion

    #region dynamic fonts
    public Font[] dynamicFonts;
    #endregion
    #endregion

    #region internals
    private static LocaManager instance = null;
	private static ILocaManager locaMgr = null;

	public static string baseFileName = "xml/loca_";
	#endregion

	#region internals
	public LocaManager()
	{
		// Set at construction, before Awake, so the static API has a target as soon as the object
		// exists.
		instance = this;
	}
	#endregion

	#region unity
	public static void InitForEditor()
	{
		instance.Awake();
	}

	public void Awake()
	{
		locaMgr = ILocaManager.Instance();
		
		string systemLocale = SystemLocaleWrapper.GetPreferredLocale();
		if(systemLocale == null || systemLocale == string.Empty)
        {
			SetLocale(locale);
        }
        else
        {
        	// "de_DE" becomes "de-de" and splits into ["de","de"]. Outside Chinese, only the first
        	// part is used.
        	systemLocale = systemLocale.Replace('_','-'); // iOS uses _, we need -
        	string[] splitLocale = systemLocale.ToLower().Split(new char[] {'-'});
        	if(splitLocale[0].Contains("zh"))
        	{
                // asume chinese simple is used
                SetLocale((splitLocale.Length < 2 || splitLocale[1].Contains("cn") || splitLocale[1].Contains("hans")) ? "cns" : "cnt");
			}
			else if(splitLocale[0].Contains("ja"))
			{
				SetLocale("jp");
			}
			else
			{
				SetLocale(splitLocale[0]);
			}
        }
        
		print("characterset: " + locaMgr.GetUsedCharacterSet());

        if(dynamicFonts != null && dynamicFonts.Length > 0)
        {
            for(int i = 0; i < dynamicFonts.Length; ++i)
            {
		        // Adds the loaded language's characters to each dynamic font's texture up front.
		        dynamicFonts[i].RequestCharactersInTexture(locaMgr.GetUsedCharacterSet());
	        }
        }
	}
	#endregion

	#region public API
	public static string GetString(string _id)
	{
		if(_id == null || _id == string.Empty)
		{
			Debug.LogWarning("empty loca id");
			return "ERROR";
		}

		// Ids without a context dot get "Default.", so "Title" looks up "Default.Title".
		if(_id.IndexOf('.') == -1)
		{
			// add default context
			_id = "Default."+_id;
		}
		
		string text = locaMgr[_id];
		if(text == null)
		{
			return "UNKNOWN_LOCA_" + _id;
		}
		text = text.Replace("%BREAK%","\n");
		return text;
	}

	public static bool Exists(string _id)
	{
		if(_id.IndexOf('.') == -1)
		{
			// add default context
			_id = "Default."+_id;
		}
		return locaMgr[_id] != null;
	}
	#endregion

	#region locale
	public static string GetLocale()
	{
		return instance.locale;
	}

	public static void SetLocale(string _locale) 
	{
		instance.locale = ValidateLocale(_locale);
		print ("set locale: " + instance.locale + " (requested locale was: " + _locale + ")");

        // Loads e.g. "xml/loca_de" from Resources. An unsupported request reloads the current
        // locale.
        TextAsset textAsset = (TextAsset) Resources.Load(baseFileName+instance.locale);
		locaMgr.LoadFromText(textAsset.bytes);
	}
	
	/// <summary>
	/// Only the first matching mapping applies. The result must still be in supportedLocales,
	/// otherwise the current locale is kept.
	/// </summary>
	private static string ValidateLocale(string _desiredLocale)
	{
		if(instance.mappings != null)
		{
			for(int i=0;i<instance.mappings.Length;++i)
			{
				if(instance.mappings[i].requestedLoca == _desiredLocale)
				{
					string newLocale = instance.mappings[i].usedLoca;
					UnityEngine.Debug.Log("loca mapping triggered: "+_desiredLocale + " -> " + newLocale);
					_desiredLocale = newLocale;
					break;
				}
			}
		}
		
		for(int i=0;i<instance.supportedLocales.Length;++i)
		{
			if(instance.supportedLocales[i] == _desiredLocale)
			{
				return _desiredLocale;
			}
		}

		// keep the current locale
		return instance.locale;
	}
	#endregion
}
