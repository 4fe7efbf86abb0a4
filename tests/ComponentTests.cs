using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The stand-alone components and helpers the screens are built on.</summary>
public class ComponentTests : GameTest
{
    static GameObject Make(string name, params Type[] comps)
    {
        GameObject go = new GameObject(name);
        foreach (Type t in comps) go.AddComponent(t);
        return go;
    }

    [Fact]
    public void ParticleAnimationPlaysItsChildrenAndCallsBackWhenTheyDie()
    {
        ParticleAnimation pa = Make("P").AddComponent<ParticleAnimation>();
        GameObject child = Make("S", typeof(ParticleSystem));
        child.transform.SetParent(pa.transform, false);
        child.SetActive(false);
        int calls = 0;
        // PlayParticle has to turn the inactive child back on and move it to the given point in
        // the parent's local space.
        Assert.True(pa.PlayParticle(new Vector3(1, 0, 2), () => calls++));
        Assert.True(child.activeSelf);
        Assert.Equal(new Vector3(1, 0, 2), child.transform.localPosition);
        StandIn.Run(0.5f);
        Assert.Equal(0, calls);
        // The callback comes once, somewhere between 0.5 s and 1.5 s after the start, and the
        // child is turned off again.
        StandIn.Run(1);
        Assert.Equal(1, calls);
        Assert.False(child.activeSelf || pa.isMoving);
    }

    [Fact]
    public void TweenAnimationCallsBackAfterItMovesOut()
    {
        GameObject go = Make("T", typeof(UIButton), typeof(BoxCollider), typeof(UI2DSprite));
        TweenAnimation ta = go.AddComponent<TweenAnimation>();
        int calls = 0;
        Assert.True(ta.PlayTweenAnimation(null, () => calls++));
        // A second call while the first tween runs is refused, and its callback never runs: calls
        // ends at 1, not 11.
        Assert.False(ta.PlayTweenAnimation(null, () => calls += 10));
        StandIn.Run(0.5f);
        Assert.Equal(0, go.transform.localPosition.x, 3);
        Assert.Equal(0, calls);
        StandIn.Run(1);
        Assert.Equal(1, calls);
        Assert.False(go.GetComponent<UI2DSprite>().enabled || ta.isMoving);
    }

    [Fact]
    public void LWFAnimationQueuesASecondFlashUntilTheFirstEnds()
    {
        LWFAnimation lwf = Make("F", typeof(BoxCollider), typeof(UIButton)).AddComponent<LWFAnimation>();
        Application.LoadLevelAdditive("DialogBackgroundN"); // a background already up is used, not doubled
        StandIn.Frame();
        string ended = "";
        Assert.True(lwf.PlayFlashAnimation("A", n => ended += "A"));
        // The second flash is refused as a start but kept in a queue: its callback still runs,
        // after the first flash has ended.
        Assert.False(lwf.PlayFlashAnimation("B", n => ended += "B"));
        Play("wait 0.1", "key Up", "wait 0.1");
        Assert.Equal("A", ended);
        Assert.True(lwf.isPlaying && Has("DialogBackgroundN_UI Root"));
        Play("wait 0.1", "key Up", "wait 0.1");
        Assert.Equal("AB", ended);
        // With the queue empty the background is gone as well, even though it was loaded before
        // either flash.
        Assert.False(lwf.isPlaying || Has("DialogBackgroundN_UI Root"));
    }

    [Fact]
    public void CfxObjectsGoWhenTheirParticlesOrChildrenAreGone()
    {
        GameObject gone = Make("A", typeof(ParticleSystem), typeof(CFX_AutoDestructShuriken));
        GameObject off = Make("B", typeof(ParticleSystem));
        off.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
        GameObject parent = Make("C", typeof(CFX_AutodestructWhenNoChildren));
        GameObject child = Make("D");
        child.transform.SetParent(parent.transform);
        StandIn.Run(0.5f);
        Assert.True(gone && off.activeSelf && parent);
        GameObject.Destroy(child);
        StandIn.Run(1);
        // Once the child is destroyed and a second has passed, the first owner is destroyed, the
        // OnlyDeactivate one is only turned off, and the childless parent is destroyed.
        Assert.False(gone || off.activeSelf || parent);
        Assert.True(off);
    }

    [Fact]
    public void FadeManFadesOutLoadsAndFadesInEvenWhilePaused()
    {
        Time.timeScale = 0;
        Singleton<FadeMan>.I.LoadLevel("StageSelect", 0.5f);
        // A second LoadLevel during the first fade is dropped: StageSelect loads and HelpMain
        // never does.
        Singleton<FadeMan>.I.LoadLevel("HelpMain", 0.5f);
        // Time is scaled to zero, so the fade has to run on unscaled time: at 0.4 s the sprite
        // covers Title, at 0.7 s StageSelect is in, and by 1.3 s the fade has ended.
        StandIn.Run(0.4f);
        Assert.True(Get<UI2DSprite>("fadeSprite").enabled);
        Assert.Equal(new[] { "Title" }, StandIn.Scenes);
        StandIn.Run(0.3f);
        Assert.Equal(new[] { "StageSelect" }, StandIn.Scenes);
        StandIn.Run(0.6f);
        Assert.False(Singleton<FadeMan>.I.isFading || Get<UI2DSprite>("fadeSprite").enabled);
    }

    [Fact]
    public void GameDataManRoundTripsPlayerPrefsAndFiles()
    {
        PD.ClearStage = 7;
        PD.ControllKeyPosition = new Vector3(1.5f, -2, 3);
        PD.Save();
        G.SaveData(new SoundMan.OptionData { OsiraseCnt = 4 }, GameDataMan.DATA_TAG.OPTION_DATA, false, "5");
        // Boot restarts over the same folders, so the values below come back from PlayerPrefs and
        // the save file.
        Boot();
        Assert.Equal(7, PD.ClearStage);
        Assert.Equal(new Vector3(1.5f, -2, 3), PD.ControllKeyPosition);
        Assert.Equal(4, G.LoadData<SoundMan.OptionData>(GameDataMan.DATA_TAG.OPTION_DATA, false, "5").OsiraseCnt);
        Assert.Equal(0xFF, File.ReadAllBytes(Path.Combine(Data, "OPTION_DATA5.txt"))[0]); // UTF-16
    }

    [Fact]
    public void CommonReadsDigitsAnglesAndNames()
    {
        Assert.Equal(12, Common.GetIntFromString("Stage12"));
        // Angles are in degrees from the first point to the second: straight up to (0, 5) gives
        // 90, and straight down from (3, 3) to (3, 0) gives -90.
        Assert.Equal(90, Common.GetAngle(Vector2.zero, new Vector2(0, 5)), 3);
        Assert.Equal(-90, Common.GetAngle(new Vector2(3, 3), new Vector2(3, 0)), 3);
        GameObject[] names = { new GameObject("a"), new GameObject("b") };
        Assert.Equal(1, Common.GetStringNumByObjects(names, "b"));
        Assert.Equal(-1, Common.GetStringNumByObjects(names, "c"));
    }
}
