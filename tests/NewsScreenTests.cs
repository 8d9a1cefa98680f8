/*
 * Drives the news screens by tapping controls found by their drawn text. The path goes from the
 * news button to the parental popup, then holding OK for the countdown, then the news list and its
 * banners, and the empty-text close button back to the start. Another test checks how a finger is
 * matched against the layout once the screen is larger.
 */
using News;
using UnityEngine;
using Xunit;

public class NewsScreenTests
{
    /// <summary>Taps the news button, then the parents' button, and waits until the popup has slid in.</summary>
    static TestGame OpenParentalGate()
    {
        TestGame game = TestGame.Start();
        game.Step(1);
        game.Tap("News (2)");
        game.Tap("For parents");
        // Sixteen frames at 1/30 s let the popup slide in fully before OK is pressed.
        game.Step(16);
        return game;
    }

    [Fact]
    public void HoldingOkOpensTheNewsListAndABannerOpensItsLink()
    {
        TestGame game = OpenParentalGate();
        Assert.Equal(new[] { "game: news button clicked", "game: news button clicked", "game: focus requested, granted", "game: focus locked True" },
            TestGame.log.FindAll(line => line.StartsWith("game:")));

        game.Press("OK");
        game.Step(1);
        // One frame after the press, a label reading 5 is drawn as the countdown starts.
        Assert.Equal("Label", game.Control("5").kind);
        // 150 frames at 1/30 s hold OK for five seconds. After the release, 16 frames let the news
        // list appear, and showing it clears the new count.
        game.Step(150);
        EngineHost.Release();
        game.Step(16);
        Assert.Equal(GuiState.news, NewsGUI.state);
        Assert.Equal(0, NewsSystem.numNewNews);

        game.Tap("[puzzle]");
        Assert.Contains("Application.OpenURL: market://details?id=com.example.puzzle", TestGame.log);
        // The control drawn with empty text is the close button. It returns to the start state and
        // releases the game's focus lock.
        game.Tap("");
        Assert.Equal(GuiState.start, NewsGUI.state);
        Assert.Contains("game: focus locked False", TestGame.log);
    }

    [Fact]
    public void LiftingTheFingerOrLeavingOkRestartsTheCountdown()
    {
        TestGame game = OpenParentalGate();
        game.Press("OK");
        // 120 frames are four seconds, short of the five needed, so lifting the finger must
        // restart the countdown.
        game.Step(120);
        EngineHost.Release();
        game.Step(1);
        game.Press("OK");
        game.Step(120);
        Vector2 ok = EngineHost.pointer;
        EngineHost.Move(0, 0);
        // One frame with the pointer away from OK restarts the count. The next 120 frames after
        // moving back are again only four seconds.
        game.Step(1);
        EngineHost.Move(ok.x, ok.y);
        game.Step(120);
        Assert.Equal(GuiState.start, NewsGUI.state);

        // Forty more frames make 160 since the return, over the 150 needed, and the news list
        // opens.
        game.Step(40);
        Assert.Equal(GuiState.news, NewsGUI.state);
    }

    [Fact]
    public void TheCloseButtonGoesBackToStartAndDeactivateHidesEverything()
    {
        TestGame game = OpenParentalGate();
        game.Tap("");
        Assert.Equal(GuiState.start, NewsGUI.state);
        // Closing the popup logs a CloseParentalPopup event to the analytics agent.
        Assert.Contains("com.flurry.android.FlurryAgent.logEvent(CloseParentalPopup)", TestGame.log);
        Assert.Contains("game: focus locked False", TestGame.log);

        game.Tap("For parents");
        // Deactivating while the popup is open hides it within 16 frames, and nothing is drawn any
        // more.
        NewsSystem.Deactivate();
        game.Step(16);
        Assert.False(game.scene.popup.enabled);
        Assert.Empty(EngineHost.controls);
    }

    [Fact]
    public void AFingerIsMatchedAgainstTheScaledLayout()
    {
        try
        {
            // The asserts fit a layout scaled by 2 and a finger whose y is counted from the
            // bottom. The rect (100,100,50,50) becomes 200 to 300 on both axes. The finger at y
            // 1536-250 flips to 250 and is inside. The finger at y 250 flips to 1286 and is
            // outside. The point at 125 would hit the unscaled rect but misses the scaled one.
            Screen.width = 2048;
            Screen.height = 1536;
            Rect rect = new Rect(100, 100, 50, 50);
            Assert.True(GuiScaling.IsFingerInScaledRect(new Vector2(250, 1536 - 250), rect));
            Assert.False(GuiScaling.IsFingerInScaledRect(new Vector2(250, 250), rect));
            Assert.False(GuiScaling.IsFingerInScaledRect(new Vector2(125, 1536 - 125), rect));
        }
        finally
        {
            Screen.width = 1024;
            Screen.height = 768;
        }
    }
}
