/*
 * Tests the news list kept by NewsSystem. The list shipped with the game holds puzzle and racer. A
 * server list is merged in, saved to the data folder and read back on the next start, with its
 * banners downloaded. The new-news count drops once the news is shown. A theory rejects server
 * lists with a wrong version, missing sections, an older date, no banner or an unsafe banner file
 * name. Other tests cover the system language winning over English and loading a single banner on
 * its own.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using News;
using Xunit;

public class NewsListTests
{
    [Fact]
    public void TheFactoryListIsMergedWithTheServerListSavedAndReadBack()
    {
        TestGame game = TestGame.Start();
        // With the game offline, two frames give only the shipped entries, both counted as new.
        game.Step(2);
        Assert.Equal(new[] { "com.example.puzzle", "com.example.racer" }, TestGame.Appids());
        Assert.Equal(2, NewsSystem.numNewNews);
        Assert.NotNull(NewsSystem.entries[0].banner.texture.texture);

        // The same data folder is reused and the served folder is given no list of its own, so its
        // copied news.txt is served. It adds farm in front, gives racer a new link and downloads
        // farm.png into the data folder.
        game = TestGame.Start(_newsUrl: TestGame.ServeList(null), _data: game.data);
        game.Step(10);
        Assert.Contains("NewsSystem: UpdateData (saved)", TestGame.log);
        Assert.Equal(new[] { "com.example.farm", "com.example.puzzle", "com.example.racer" }, TestGame.Appids());
        Assert.Equal("market://details?id=com.example.racer2", NewsSystem.entries[2].link);
        Assert.Equal("puzzle.png", NewsSystem.entries[1].banner.picName);
        Assert.True(File.Exists(Path.Combine(game.data, "farm.png")));
        // Marking the news as shown makes the third, offline start count no new entries. That
        // start also reads the banner from the saved files.
        NewsSystem.OnNewsShown();

        game = TestGame.Start(_data: game.data);
        game.Step(10);
        Assert.Equal(new[] { "com.example.farm", "com.example.puzzle", "com.example.racer" }, TestGame.Appids());
        Assert.Equal(0, NewsSystem.numNewNews);
        Assert.Equal(BannerSource.saved, NewsSystem.entries[0].banner.texture.source);
        Assert.NotNull(NewsSystem.entries[0].banner.texture.texture);
    }

    [Theory]
    [InlineData("010000", "20250101", "farm.png|2|1|1|1|1", null, true)]
    [InlineData("020000", "20250101", "farm.png|2|1|1|1|1", "NewsSystem: wrong version!", false)]
    [InlineData("010000", "20250101", null, "NewsSystem: missing sections in list from server", false)]
    [InlineData("010000", "20240601", "farm.png|2|1|1|1|1", null, false)]
    [InlineData("010000", "20250101", "farm.png|2|1|1|1|0", "NewsSystem: entry without banner!", false)]
    [InlineData("010000", "20250101", "../farm.png|2|1|1|1|1", "NewsSystem: invalid banner file name ../farm.png", false)]
    public void AServerListAppliesOnlyWhenValidNewerAndForThisPlatform(string _version, string _date, string _banner, string _error, bool _applies)
    {
        // The list has an ios and a google links section, and only the google entry may apply. The
        // banner section repeats the list's date. The row with date 20240601 applies nothing,
        // although no error is asserted for it.
        string list = "*version\n" + _version + "\n*date\n" + _date + "\n*links\n[ios]\nen|com.example.ios|ios://x|1\n"
            + "[google]\nen|com.example.farm|market://details?id=com.example.farm|7\n"
            + (_banner == null ? string.Empty : "*banner\n" + _date + "|en|com.example.farm|" + _banner + "\n");
        TestGame game = TestGame.Start(_newsUrl: TestGame.ServeList(list));
        game.Step(4);

        // The shipped entries are filtered out, leaving only what the server list added. If
        // com.example.ios got through, it would stay in the filtered result and fail the check.
        Assert.Equal(_applies ? new[] { "com.example.farm" } : new string[0], System.Array.FindAll(TestGame.Appids(), id => id != "com.example.puzzle" && id != "com.example.racer"));
        if (_error != null)
        {
            Assert.Contains(_error, TestGame.log);
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheSystemLanguageIsPreferredOverEnglish(bool _editor)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The culture is set before Start and restored after the first two frames.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        TestGame game = TestGame.Start(_editor: _editor);
        game.Step(2);
        CultureInfo.CurrentCulture = culture;
        // The racer entry is the one with a German variant. Its language, link (hl=de) and banner
        // come from that variant both in the editor and on a device.
        NewsEntry racer = NewsSystem.entries[1];
        Assert.Equal("de", racer.langid);
        Assert.Equal("market://details?id=com.example.racer&hl=de", racer.link);
        Assert.Equal("racer_de.png", racer.banner.picName);

        game.Step(2);
        NewsSystem.OnNewsShown();
        // The game goes online and refreshes from the served list. After ten frames only farm is
        // new, and racer keeps its German link, now pointing at racer2.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        NewsSystem.instance.newsUrl = TestGame.ServeList(null);
        NewsSystem.Refresh();
        game.Step(10);
        Assert.Equal(1, NewsSystem.numNewNews);
        Assert.False(racer.IsNew());
        Assert.Equal("market://details?id=com.example.racer2&hl=de", racer.link);
    }

    [Fact]
    public void ASingleBannerIsLoadedAloneAndOutOfRangeIsRefused()
    {
        TestGame game = TestGame.Start();
        game.Step(2);
        // Deactivate releases the banner textures, so entry 1 has none.
        NewsSystem.Deactivate();
        Assert.Null(NewsSystem.entries[1].banner.texture.texture);

        // With two entries, index 2 is out of range. It is logged and no single banner is set.
        NewsSystem.LoadSingleBanner(2);
        Assert.Contains("banner nr.2 out of range", TestGame.log);
        Assert.Null(NewsSystem.GetSingleBanner());

        // Only entry 1's banner is loaded, and entry 0 stays without a texture.
        NewsSystem.LoadSingleBanner(1);
        Assert.Same(NewsSystem.entries[1], NewsSystem.GetSingleBanner());
        Assert.NotNull(NewsSystem.entries[1].banner.texture.texture);
        Assert.Null(NewsSystem.entries[0].banner.texture.texture);

        game.Step(2);
        // Activating again loads the other banners within a couple of frames.
        NewsSystem.Activate(false);
        game.Step(2);
        Assert.NotNull(NewsSystem.entries[0].banner.texture.texture);
    }
}
