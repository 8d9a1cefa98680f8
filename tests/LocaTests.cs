/*
 * Checks the localisation manager against the example's text files. It covers the locale chosen at
 * start, switching locale, lookups with line breaks, unknown and empty ids, and the dynamic font
 * being given the characters of the texts. A theory maps device cultures through LocaMapping
 * entries to a supported locale, or keeps the current one.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class LocaTests
{
    [Fact]
    public void TheGameTextsComeFromTheLocaFileOfTheSystemLocale()
    {
        TestGame game = TestGame.Start(_editor: true);

        Assert.Equal("de", LocaManager.GetLocale());
        Assert.Equal("Neuigkeiten", LocaManager.GetString("News.Button"));
        // The font is asked for the characters the German texts use, so a letter like ü is among
        // them.
        Assert.Contains('ü', game.scene.loca.dynamicFonts[0].characters);

        LocaManager.SetLocale("en");
        Assert.Equal("News", LocaManager.GetString("News.Button"));
    }

    [Fact]
    public void GetStringAddsTheDefaultContextBreaksLinesAndMarksUnknownIds()
    {
        TestGame.Start(_editor: true);

        // An id without a dotted context part still resolves, and Exists agrees.
        Assert.Equal("Spieletipps", LocaManager.GetString("Title"));
        Assert.True(LocaManager.Exists("Title"));
        // The returned text contains a real newline character at the line break.
        Assert.Equal("Halte OK fünf Sekunden lang gedrückt,\num unsere anderen Spiele zu sehen.", LocaManager.GetString("News.PopupText"));
        // An unknown id comes back as "UNKNOWN_LOCA_" plus the id, while an empty id gives
        // "ERROR".
        Assert.Equal("UNKNOWN_LOCA_Nothing.Here", LocaManager.GetString("Nothing.Here"));
        Assert.False(LocaManager.Exists("Nothing.Here"));
        Assert.Equal("ERROR", LocaManager.GetString(""));
    }

    /// <summary>
    /// Traced cases: de-DE is supported directly, so the result is de. zh-CN and zh-Hans both count
    /// as cns, and zh-TW as cnt. Each of these maps to de when the mapping names it. zh-TW with
    /// only a cns mapping, and fr-FR with an it mapping, find no supported locale and keep en.
    /// </summary>
    [Theory]
    [InlineData("de-DE", "none", "de")]
    [InlineData("zh-CN", "cns", "de")]
    [InlineData("zh-Hans", "cns", "de")]
    [InlineData("zh-TW", "cnt", "de")]
    [InlineData("zh-TW", "cns", "en")]
    [InlineData("ja-JP", "jp", "de")]
    [InlineData("fr-FR", "it", "en")]
    public void TheDeviceLocaleIsMappedAndAnUnsupportedOneKeepsTheCurrent(string _culture, string _mappedLocale, string _expected)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(_culture);
            // The editor flag is cleared so the device culture is the one read.
            Application.isEditor = false;
            // The preferred locale is the culture name with an underscore, for example zh_TW.
            Assert.Equal(_culture.Replace('-', '_'), SystemLocaleWrapper.GetPreferredLocale());

            EngineHost.Reset();
            EngineHost.Add<LocaManager>(new GameObject("Loca"), loca =>
            {
                loca.supportedLocales = new string[] { "en", "de" };
                loca.mappings = new LocaManager.LocaMapping[] { new LocaManager.LocaMapping { requestedLoca = _mappedLocale, usedLoca = "de" } };
            });
            Assert.Equal(_expected, LocaManager.GetLocale());
        }
        finally
        {
            // The original culture is restored so the following tests, which run one at a time,
            // see it.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
