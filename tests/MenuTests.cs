/*
 * Plays stage 1 and works the in-game menu, reading the pause from Time.timeScale and the stock
 * label after each roll. Boot restarts over the same save folders to show that the key panel
 * position and the flick setting are kept.
 */
using UnityEngine;
using Xunit;

/// <summary>The in-game menu: close, back to the stage select, key panel and flick settings.</summary>
public class MenuTests : GameTest
{
    static Vector3 KeyPanel => M.KeyButtonParent.transform.localPosition;

    [Fact]
    public void MenuPausesAndCloseGoesOnPlaying()
    {
        Stage(1);
        Play("click Menu", "wait 0.2");
        Assert.Equal(1, Time.timeScale); // paused once the dialog has opened
        Play("wait 0.5");
        Assert.Equal(0, Time.timeScale);
        Keys("R");
        // The roll made while paused has no effect: the stock is still 10, and it drops to 9 only
        // after Close.
        Assert.Equal("10", Stock);
        Play("click Close2", "wait 0.2");
        Assert.False(Has("Menu_Root"));
        Keys("R");
        Assert.Equal("9", Stock);
    }

    [Fact]
    public void SelectGoesToTheStageSelectAndTheGameRunsOn()
    {
        Stage(1);
        Play("click Menu", "wait 1", "click Select1", "wait 2");
        Assert.Equal(new[] { "StageSelect" }, StandIn.Scenes);
        Assert.Equal(1, Time.timeScale);
        Play("click Stage1", "wait 6");
        Keys("R");
        // Leaving by Select puts timeScale back to 1, so the next stage rolls as usual.
        Assert.Equal("9", Stock);
    }

    [Fact]
    public void KeyPanelDragIsClampedSavedAndKeptAfterARestart()
    {
        Stage(1);
        Play("click Menu", "wait 1", "click KeyMove3");
        Assert.False(M.KeyButtonParent.activeSelf);
        Play("drag MoveKeyPanel 100 50");
        Assert.Equal(new Vector3(-260, -57, 0), KeyPanel);
        Assert.True(M.KeyButtonParent.activeSelf && Has("Select1"));
        Play("click KeyMove3", "drag MoveKeyPanel 5000 -5000");
        // A drag far past the edge stops at the clamp limits, and that position is what the
        // restart brings back.
        Assert.Equal(new Vector3(438, -195, 0), KeyPanel);
        Boot();
        Stage(1);
        Assert.Equal(new Vector3(438, -195, 0), KeyPanel);
    }

    [Fact]
    public void FlickToggleHidesTheKeysAndIsKept()
    {
        Stage(1);
        Play("click Menu", "wait 1", "click Flick");
        Assert.False(M.KeyButtonParent.activeSelf);
        Assert.True(Get<UI2DSprite>("FlickOn").enabled);
        Assert.False(Get<UI2DSprite>("FlickOff").enabled);
        Boot();
        Stage(1);
        Assert.True(G.useFlick);
        Assert.False(M.KeyButtonParent.activeSelf);
    }
}
