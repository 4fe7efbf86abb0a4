/*
 * Opens the stage editor from Title with Play commands and checks the field grid, the labels and
 * the stage files in the test's own data folder. Stages are put into numbered slots by Write and
 * read back by Read; slot 99 holds the shipped stages that GameTest copies in.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The stage editor (EditMode over BlockMain) and StageMarger.</summary>
public class EditorTests : GameTest
{
    static int Param(int x, int row) => Cell(x, row).GetComponent<BlockParam>().param;

    [Fact]
    public void EditOpensTheEditorOverAnEmptyGrid()
    {
        Assert.DoesNotContain("Exception", Play("click Edit", "wait 1"));
        Assert.Equal(new[] { "BlockMain", "EditMode" }, StandIn.Scenes);
        // An empty grid has 200 cells, Cell(19, 9) among them, each named None, and the count
        // starts at 100.
        Assert.Equal(200, M.FieldParent.childCount);
        Assert.Equal("None", Cell(19, 9).name);
        Assert.Equal("100", Text("Count"));
        Assert.False(Has("Menu"));
    }

    [Fact]
    public void PullDownsLoadAStageOfSlot0AndSetRuleAndCount()
    {
        // Only slot 99 has a file at the start, so the shipped stages are copied into slot 0 for
        // the pull-down to load.
        File.Copy(Path.Combine(Data, "STAGE_MASTER99.txt"), Path.Combine(Data, "STAGE_MASTER0.txt"));
        Play("click Edit", "wait 1", "select Stage 2", "wait 0.1");
        Assert.Equal("12", Text("Count"));
        Assert.Equal("1.横", Get<UIPopupList>("Rule").value);
        Assert.Equal("Switch", Cell(4, 4).name);
        Play("select Rule 2", "type Count 7");
        Assert.Equal(Main.GoalType.TATEALL, M.goalType);
        Assert.Equal(7, M.count);
    }

    [Fact]
    public void PaletteAndSwitchFlagsPlaceBlocksWhereTapped()
    {
        Play("click Edit", "wait 5");
        Play("click Block5", Tap(3, 2));
        Assert.Equal("GoalBack", Cell(3, 2).name);
        Assert.False(On("Block5"));
        // the first toggle click after a new switch number only reloads its flags (EditMode.SetToggle)
        Play("click Button3", "click Ball4", "click Start1", "click Start1", Tap(4, 2));
        Assert.Equal("Floor", Cell(4, 2).name);
        Assert.Equal(143, Param(4, 2));
        Play("click Ball1", "click Block2", Tap(5, 2));
        Assert.Equal(0, Param(5, 2));
        // A tap replaces the block already in that cell, so the total stays at 200.
        Assert.Equal(200, M.FieldParent.childCount);
    }

    [Fact]
    public void SavedStagePlaysFromTitleNormal()
    {
        Play("click Edit", "wait 5");
        Play("click Block3", Tap(1, 1), "click Block2", Tap(2, 1), Tap(3, 1),
            "click Block4", Tap(4, 1), "type Count 5", "click Save", "click Title", "wait 2");
        Play("click Normal", "click Stage1", "wait 6");
        // The stock of the played stage is the Count typed in the editor, and two rolls to the
        // right clear it.
        Assert.Equal("5", Stock);
        Keys("RR");
        Assert.Equal(1, PD.NewClearNum);
    }

    [Fact]
    public void SaveWritesBackThePackedCodesItLoaded()
    {
        Write("0", "1 9 2: 0 2 1 10328 1429");
        Play("click Edit", "wait 1");
        Assert.Equal("HeavySwitchOnce", Cell(3, 0).name);
        // The param is the packed code without its last digit: 10328 gives 1032 and 1429 gives
        // 142.
        Assert.Equal(1032, Param(3, 0));
        Assert.Equal("Bridge", Cell(4, 0).name);
        Assert.Equal(142, Param(4, 0));
        Play("click Save");
        StageMaster.StageData d = Read("0").stageData[0];
        // Save writes back 10328 and 1429 unchanged, and the empty cell after them as 0.
        Assert.Equal(new[] { 0, 2, 1, 10328, 1429, 0 }, d.map[0].Take(6));
        Assert.Equal(9, d.count);
        Assert.Equal(2, d.goalType);
    }

    [Fact]
    public void MargeJoinsEverySlotInto99AndSortOrdersSlot0()
    {
        Write("0", "5 50 0: 1", "2 20 0: 1");
        Write("3", "1 30 0: 1");
        Play("click Edit", "wait 1", "click Marge", "click Marge");
        StageMaster m = Read("99");
        // Marge puts the stages of every slot into 99 in slot order (counts 50 and 20 from slot 0,
        // then 30 from slot 3) and numbers them 1, 2, 3.
        Assert.Equal(new[] { 50, 20, 30 }, m.stageData.Select(d => d.count));
        Assert.Equal(new[] { 1, 2, 3 }, m.stageData.Select(d => d.stageID));
        Play("click Sort");
        // After Sort, slot 99 holds only slot 0's two stages, ordered by id.
        Assert.Equal(new[] { 2, 5 }, Read("99").stageData.Select(d => d.stageID));
    }
}
