/*
 * Drives stage play through the shared GameTest helpers: each test loads a stage, feeds rolls as
 * keys, buttons or swipes, then reads the move stock, player pose, cell colliders and saved
 * progress. Tests that need a custom layout write it to slot 99 and call Boot before Stage so the
 * layout is loaded. The stock starts at 10 and each counted roll lowers it by one, which most
 * assertions below depend on.
 */
using UnityEngine;
using Xunit;

/// <summary>Playing stages: the ways to roll, misses, switches and the goal rules.</summary>
public class StageTests : GameTest
{
    /// <summary>
    /// A cell counts as solid when its BoxCollider is enabled, so hidden bridges report false until
    /// a switch turns them on.
    /// </summary>
    static bool Solid(int x, int row) => Cell(x, row).GetComponent<BoxCollider>().enabled;
    /// <summary>
    /// The banner is read through the sprite name of the button found as "ITween", which is how the
    /// miss messages are told apart.
    /// </summary>
    static string Banner => Get<UIButton>("ITween").normalSprite2D.name;
    static Transform Player => M.Player.transform;

    [Fact]
    public void Stage1ClearedByKeysGoesOnToStage2()
    {
        Stage(1);
        Keys("RRDRR");
        // Five rolls from a stock of 10 leave 5.
        Assert.Equal("5", Stock);
        Keys("D");
        Assert.Equal(1, PD.ClearStage);
        // Progress must reach the PLAYER_DATA entry of PlayerPrefs as JSON, not only the in-memory
        // value.
        Assert.Contains("\"ClearStage\":1", PlayerPrefs.GetString("PLAYER_DATA"));
        Play("wait 2", "click Flash", "wait 2");
        Assert.Equal(2, G.stage);
        Assert.Equal("2", Text("StageLabel"));
    }

    [Fact]
    public void KeyButtonsRollAllFourWays()
    {
        Stage(1);
        // Each button name is clicked, with a 0.4 second wait so every roll finishes before the
        // next starts.
        foreach (string b in "Right4 Down2 Up1 Left3".Split(' ')) Play("click " + b, "wait 0.4");
        // Net moves are 4 right, 2 down, 1 up and 3 left, which return the player to the start
        // cell (2, 1, -2), while ten rolls use four of the stock, leaving 6.
        Assert.Equal(new Vector3(2, 1, -2), Player.localPosition);
        Assert.Equal("6", Stock);
    }

    [Fact]
    public void FlicksRollWhenFlickIsOn()
    {
        PD.UseFlick = true;
        Stage(1);
        // With flicks on, the key buttons are hidden.
        Assert.False(M.KeyButtonParent.activeSelf);
        // A 20 pixel swipe is too short to roll, so the stock stays at 10.
        Play("swipe 500 300 520 300", "wait 0.4");
        Assert.Equal("10", Stock);
        foreach (string to in "600,300 500,200 500,400 400,300".Split(' ')) Play("swipe 500 300 " + to.Replace(',', ' '), "wait 0.4");
        Assert.Equal(new Vector3(2, 1, -2), Player.localPosition);
        Assert.Equal("6", Stock);
    }

    [Fact]
    public void FallIsAMissThatResetsTheStage()
    {
        Stage(1);
        Keys("R");
        Assert.Equal("9", Stock);
        Keys("U");
        Assert.Equal("10", Stock);
        Assert.Equal(new Vector3(2, 1, -2), Player.localPosition);
        Assert.Equal(Quaternion.identity, Player.localRotation);
        Assert.Equal("Miss1", Banner);
        // Input is ignored while the miss plays out, so this roll leaves the stock at 10; only
        // after the one-second wait does a roll count again.
        Keys("R");
        Assert.Equal("10", Stock);
        Play("wait 1");
        Keys("R");
        Assert.Equal("9", Stock);
    }

    [Fact]
    public void RunningOutOfMovesResetsTheStage()
    {
        Stage(1);
        // Nine rolls back and forth leave one move; the tenth uses it up and triggers the reset.
        Keys("RLRLRLRLR");
        Assert.Equal("1", Stock);
        Keys("L");
        Assert.Equal("10", Stock);
        Assert.Equal("Miss2", Banner);
        // A stage reset for running out of moves records no clear.
        Assert.Equal(0, PD.ClearStage);
    }

    [Fact]
    public void SwitchShowsTheHiddenBridgeOfStage2()
    {
        Stage(2);
        Assert.False(Solid(5, 2) || Solid(6, 2));
        Keys("DRR");
        Assert.True(Solid(5, 2) && Solid(6, 2));
        Keys("URRRD");
        Assert.Equal(2, PD.NewClearNum);
    }

    [Fact]
    public void HeavySwitchOfStage3WantsTheUprightBlockAndStage3LeadsToTheSelect()
    {
        Stage(3);
        // One roll onto the switch is not enough here; the second roll is needed before the bridge
        // turns on.
        Keys("D");
        Assert.False(Solid(5, 2));
        Keys("D");
        Assert.True(Solid(5, 2) && Solid(6, 2) && Solid(7, 2));
        Keys("UURRRRRR");
        Assert.Equal(3, PD.NewClearNum);
        Play("wait 2", "key Up", "wait 2");
        // After stage 3 the game goes to the StageSelect scene rather than on to stage 4.
        Assert.Equal(new[] { "StageSelect" }, StandIn.Scenes);
    }

    [Fact]
    public void HeavySwitchIgnoresTheLyingBlock()
    {
        Write("99", "1 10 0: 2 316 1 0 1419/1 1/1 1");
        Boot();
        Stage(1);
        Keys("R");
        Assert.False(Solid(4, 0));
        // Rolling back and arriving again from another direction presses the switch that the
        // single right roll did not.
        Keys("LDRU");
        Assert.True(Solid(4, 0));
    }

    [Fact]
    public void OneChangeSwitchShowsTheBridgeOnlyOnce()
    {
        Write("99", "1 10 0: 2 1 10217 1419");
        Boot();
        Stage(1);
        Keys("R");
        Assert.True(Solid(3, 0));
        Assert.True(Cell(2, 0).Find("floor").GetComponent<MeshRenderer>().enabled);
        // Leaving and re-entering the switch keeps the bridge solid rather than toggling it off.
        Keys("LR");
        Assert.True(Solid(3, 0));
    }

    [Theory]
    [InlineData(0, "2 1 1 3", "RR", 1)]       // TATE: forward end down on GoalForward
    [InlineData(0, "2 1 1 4", "RR", 0)]       // TATE: forward end down on GoalBack
    [InlineData(0, "2 1 1 1 1 1 3", "RRRR", 0)] // TATE: back end down on GoalForward
    [InlineData(1, "2 4 3", "R", 1)]          // YOKO: back on GoalBack, forward on GoalForward
    [InlineData(1, "2 3 4", "R", 0)]          // YOKO: the other way round
    [InlineData(2, "2 1 1 4", "RR", 1)]       // TATEALL: either end
    public void GoalPoseFollowsTheGoalType(int goal, string row, string moves, int cleared)
    {
        Write("99", "1 10 " + goal + ": " + row);
        Boot();
        Stage(1);
        Keys(moves);
        Assert.Equal(cleared, PD.ClearStage);
        // A roll that clears does not use stock, so the expected value is 10 minus moves plus one
        // on a clear, e.g. "RR" with a clear gives 10 - 2 + 1 = 9, and a failed goal gives 8.
        Assert.Equal("" + (10 - moves.Length + cleared), Stock); // no fall; a goal is no move
    }

    [Fact]
    public void EleventhClearAsksForAReview()
    {
        // Preset the counter at 10 so that this clear is the eleventh.
        G.SaveData(new SoundMan.OptionData { OsiraseCnt = 10 }, GameDataMan.DATA_TAG.OPTION_DATA);
        Stage(1);
        Keys("RRDRRD");
        Assert.Contains("レビュー", Play("wait 2", "key Up", "wait 1", "look"));
        // Showing the prompt resets the counter to 0.
        Assert.Equal(0, G.LoadData<SoundMan.OptionData>(GameDataMan.DATA_TAG.OPTION_DATA).OsiraseCnt);
        // Dismissing the prompt with NG2 still continues to stage 2.
        Play("click NG2", "wait 2");
        Assert.Equal("2", Text("StageLabel"));
    }
}
