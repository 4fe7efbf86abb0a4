/*
 * Walks the title screen and stage select through button clicks, checking scene changes, which
 * buttons are active and how far the sliding panel has paged. The paging tests read the panel's
 * local x, where -2272 marks the last page after two steps. The select tests write 23 stages to
 * slot 99, Boot, then set progress fields before opening the select, so each Boot gives a fresh
 * state for the next case.
 */
using UnityEngine;
using Xunit;

/// <summary>The title screen's routes and the paged stage select.</summary>
public class TitleAndSelectTests : GameTest
{
    static float PanelX => GameObject.Find("Panel").transform.localPosition.x;

    [Fact]
    public void StartOpensTheStageSelect()
    {
        // The output text returned by the steps must include the banner spot id.
        Assert.Contains("YOUR_BANNER_SPOT_ID", Play("click Start", "wait 2"));
        Assert.Equal(new[] { "StageSelect" }, StandIn.Scenes);
        Assert.True(On("Stage1"));
        Assert.False(On("Stage2"));
    }

    [Fact]
    public void HelpPagesToTheEndAndBack()
    {
        Play("click Help", "wait 1", "click Help", "wait 1"); // reopened over the same background
        Assert.False(On("Prev2"));
        Play("click Next1", "wait 0.2", "click Next1", "wait 0.2");
        Assert.False(On("Next1"));
        Assert.True(On("Prev2"));
        Assert.Equal(-2272, PanelX);
        Play("click Back", "wait 0.2");
        Assert.Equal(new[] { "Title" }, StandIn.Scenes);
    }

    [Fact]
    public void NormalListsSlot0AndPlaysItsStage()
    {
        Write("0", "1 3 2: 2 1 1 3");
        // Normal must still load slot 0 even when a slot 99 stage was played before.
        G.saveDataID = 99; // as after a stage of the select
        Play("click Normal", "click Stage1", "wait 6");
        // The stock comes from the written slot 0 stage, 3 here instead of the usual 10.
        Assert.Equal("3", Stock);
        Assert.Equal("2.縦ならなんでも", Text("RuleLabel"));
        Keys("RR");
        Assert.Equal(1, PD.NewClearNum);
    }

    [Fact]
    public void StageSelectLocksByProgressAndPurchaseAndPages()
    {
        string[] stages = new string[23];
        for (int i = 0; i < 23; i++) stages[i] = (i + 1) + " 10 0: 2 1";
        Write("99", stages);
        Boot();
        PD.ClearStage = 4;
        Play("click Start", "wait 2");
        // With four stages cleared, stages up to 5 are open and stage 6 is locked.
        Assert.True(On("Stage5"));
        Assert.False(On("Stage6"));
        Assert.False(On("PagePrev2"));
        Play("click PageNext1", "wait 0.2", "click PageNext1", "wait 0.2");
        Assert.Equal(-2272, PanelX);
        Assert.False(On("PageNext1"));
        Assert.True(On("PagePrev2"));

        Boot();
        PD.ClearStage = 30;
        PD.NewClearNum = 21;
        Play("click Start", "wait 2");
        // The select opens on the page of the newest open stage, and NewClearNum caps what is
        // unlocked below ClearStage, here at stage 21.
        Assert.Equal(-2272, PanelX);
        Assert.False(On("PageNext1"));
        Assert.True(On("Stage21"));
        Assert.False(On("Stage22"));

        Boot();
        PD.ClearStage = 30;
        PD.BuyStage = true;
        Play("click Start", "wait 2");
        // Buying unlocks every written stage, up to 23; there is no stage 24.
        Assert.True(On("Stage23"));
        Assert.False(On("Stage24"));
    }
}
