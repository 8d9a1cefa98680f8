/*
 * Exercises three helper components of the example scene. An event listener forwards a CustomEvent
 * to a target found by unique name, hover handling scales a button and swaps its material, and a
 * store item gets its product id and a validity flag.
 */
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Fact]
    public void AnEventReachesItsTargetFoundByUniqueName()
    {
        TestGame game = TestGame.Start();
        game.scene.listener.HandleEvent(CustomEvent.Click);
        // A Click on the scene's listener reaches the game's OnPlayButton, and the log line names
        // the sender PlayButton and level 1.
        Assert.Contains("game: OnPlayButton from PlayButton with level 1", TestGame.log);
    }

    [Fact]
    public void AnEventOfAnotherTypeOrWithoutTargetOnlyWarns()
    {
        TestGame game = TestGame.Start();
        game.scene.listener.HandleEvent(CustomEvent.Show);
        // The inspector values are set before Awake, as EngineHost.Add does when a scene loads, so
        // the listener is configured from its first message.
        EventListener lost = EngineHost.Add<EventListener>(new GameObject("Lost"), listener =>
        {
            listener.targetByUniqueName = "Nobody";
            listener.callback = "OnPlayButton";
        });
        lost.HandleEvent(CustomEvent.None);

        // Two warnings are expected: one for Show on the scene's listener and one for the Lost
        // listener, whose target "Nobody" does not exist. The callback must not run for either.
        Assert.Equal(2, TestGame.log.FindAll(line => line == "cannot handle event").Count);
        Assert.DoesNotContain(TestGame.log, line => line.StartsWith("game: OnPlayButton"));
    }

    [Fact]
    public void HoverEnterScalesAndSwapsTheMaterialAndAnyOtherPhaseRestores()
    {
        TestGame game = TestGame.Start();
        // One frame lets Start run on every behaviour before hover messages arrive.
        game.Step(1);
        GameObject button = game.scene.hoverObject;
        FingerHoverEvent enter = new FingerHoverEvent { Phase = FingerHoverPhase.Enter };
        button.SendMessage("OnFingerHover", enter, SendMessageOptions.RequireReceiver);
        // Enter is sent twice, yet the scale is still 1.5, so repeated Enter does not compound the
        // scaling.
        button.SendMessage("OnFingerHover", enter, SendMessageOptions.RequireReceiver);
        Assert.Equal(1.5f, button.transform.localScale.x);
        Assert.Same(game.scene.hoverMaterial, button.GetComponent<Renderer>().sharedMaterial);

        // Exit restores the scale of 1.0 and the normal material.
        button.SendMessage("OnFingerHover", new FingerHoverEvent { Phase = FingerHoverPhase.Exit }, SendMessageOptions.RequireReceiver);
        Assert.Equal(1.0f, button.transform.localScale.x);
        Assert.Same(game.scene.normalMaterial, button.GetComponent<Renderer>().sharedMaterial);
    }

    [Fact]
    public void TheStoreItemSellsTheGoogleSkuAndIsValidAfterValidation()
    {
        StoreItemComponent item = TestGame.Start().scene.storeItem;
        item.InitForStore();
        Assert.Equal("com.example.game.full", item.ProductId);
        // The item is not valid after InitForStore alone; only Validate makes it valid.
        Assert.False(item.IsValid);
        item.Validate();
        Assert.True(item.IsValid);
    }
}
