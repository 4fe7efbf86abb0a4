using UnityEngine;
using Xunit;

/// <summary>The stage purchase screen against the unpaid billing stand-in.</summary>
public class PurchaseTests : GameTest
{
    [Fact]
    public void BuyStageLoadsThePriceAndGoesBack()
    {
        Play("click BuyStage", "wait 0.5");
        bool loading = false;
        // The loading dialog is up for only some frames and is gone after the next wait, so each
        // of ten frames is checked.
        for (int i = 0; i < 10; i++) { StandIn.Frame(); loading |= StandIn.Scenes.Contains("PopUpLorde"); }
        Assert.True(loading);
        Play("wait 1");
        Assert.False(Has("Lorde_UI_Root"));
        Assert.Contains("¥120", Text("PriceLabel"));
        // a billing answer that comes after the loading dialog has paused the game still closes it
        StagePurchaseMain shop = (StagePurchaseMain)Object.FindObjectOfType(typeof(StagePurchaseMain));
        Singleton<Dialog>.I.SetDialogWindow("PopUpLorde", "Lorde_UI_Root", "Lorde_Panel");
        Play("wait 1");
        shop.onBillerReady2(Unibill.UnibillState.SUCCESS, Unibill.Unibiller.AllPurchasableItems);
        Play("wait 0.2");
        Assert.False(Has("Lorde_UI_Root"));
        // Closing the loading dialog also lifts the pause it set.
        Assert.Equal(1, Time.timeScale);
        Play("click ButtonBack1", "wait 2");
        Assert.Equal(new[] { "Title" }, StandIn.Scenes);
    }

    [Fact]
    public void UnpaidBuyFailsAndRestoreFindsNothing()
    {
        Play("click BuyStage", "wait 2");
        // The message is looked for in what the look command prints.
        Assert.Contains("購入に失敗しました", Play("click ButtonBuy2", "wait 1", "look"));
        Play("click OK1", "wait 0.2");
        Assert.False(Has("PopUP_UI_Root"));
        Assert.Contains("ステージを購入していません。", Play("click ButtonRestore3", "wait 1", "look"));
        // Neither the buy nor the restore has unlocked the stage.
        Assert.False(PD.BuyStage);
        // a failed billing start swaps the loading dialog for the error one in the same frame, over
        // a new background
        Singleton<Dialog>.I.SetDialogWindow("PopUpLorde", "Lorde_UI_Root", "Lorde_Panel");
        Play("wait 1");
        ((StagePurchaseMain)Object.FindObjectOfType(typeof(StagePurchaseMain))).onBillerReady2(Unibill.UnibillState.CRITICAL_ERROR, new Unibill.PurchasableItem[0]);
        Play("wait 1");
        // The error dialog takes the loading dialog's place and comes with its own background.
        Assert.True(Has("PopUP_UI_Root") && Has("DialogBackgroundN_UI Root") && !Has("Lorde_UI_Root"));
        Play("click OK1", "wait 2");
        Assert.Equal(new[] { "Title" }, StandIn.Scenes);
    }

    [Fact]
    public void RestoreOfAnOwnedStageUnlocksAndSaves()
    {
        Unibill.Unibiller.StandInOwn("stage_unlock");
        // The finally clears the owned mark even when an assert fails, so it does not carry into
        // later tests.
        try {
            Play("click BuyStage", "wait 2");
            Assert.Contains("課金情報を取得しました。", Play("click ButtonRestore3", "wait 1", "look"));
            Assert.True(PD.BuyStage);
            // The restored flag is saved at once, as JSON under the PLAYER_DATA key.
            Assert.Contains("\"BuyStage\":true", PlayerPrefs.GetString("PLAYER_DATA"));
            // Once the stage is owned, the buy button is turned off.
            Assert.False(On("ButtonBuy2"));
        } finally {
            Unibill.Unibiller.StandInOwn("stage_unlock", false);
        }
    }

    [Fact]
    public void LegalNoticeOpensAndCloses()
    {
        Play("click BuyStage", "wait 2", "click Tokusho", "wait 1");
        Assert.True(Has("PopUPTokusho_UI_Root"));
        Play("click Back", "wait 0.2");
        Assert.False(Has("PopUPTokusho_UI_Root"));
    }
}
