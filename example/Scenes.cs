/*
 * Builds every scene in code and registers each builder under the scene name it is loaded by. Each
 * builder creates the objects that scripts look up by name, tag or field. Button callbacks are
 * wired with EventDelegate, which names a target component and a method. Title creates the root
 * singleton objects that later scenes use. EditModeScene also needs BlockMain's "Main Root" to
 * exist already. Art is reduced to named Material, Sprite and AudioClip objects, because scripts
 * compare them by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scenes, built in code: only the objects, names, tags, components and field wiring
/// that the scripts look up. No art: sprites, clips and materials are blank named objects.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Scene keys do not always match method names: "EditMode" is built by EditModeScene and
        // "HelpMain" by Help.
        StandIn.AddScene("Title", Title);
        StandIn.AddScene("StageSelect", StageSelect);
        StandIn.AddScene("BlockMain", BlockMain);
        StandIn.AddScene("EditMode", EditModeScene);
        StandIn.AddScene("Menu", Menu);
        StandIn.AddScene("HelpMain", Help);
        StandIn.AddScene("PopUP", PopUp);
        StandIn.AddScene("PopUPTokusho", Tokusho);
        StandIn.AddScene("PopUpLorde", Lorde);
        // DialogBackgroundN has no builder method; it is a single object with a UI2DSprite.
        StandIn.AddScene("DialogBackgroundN", () => Make("DialogBackgroundN_UI Root", null, typeof(UI2DSprite)));
        StandIn.AddScene("StagePurchase", Purchase);
    }

    // ---- helpers ----
    static GameObject Make(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the child keeps its default local position, so it starts
        // at its parent's origin.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        return go;
    }
    static UIButton Button(string name, Transform parent, MonoBehaviour target, string method)
    {
        UIButton b = Make(name, parent).AddComponent<UIButton>();
        // A button made without a target gets no callback; with a target, a click calls the named
        // method on that component.
        if (target != null) b.onClick.Add(new EventDelegate(target, method));
        return b;
    }
    static UILabel Label(string name, Transform parent, string text)
    {
        UILabel l = Make(name, parent).AddComponent<UILabel>();
        l.text = text;
        return l;
    }
    static Material Mat(string name)
    {
        return new Material { name = name };
    }
    static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }
    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }
    static T Renderer<T>(GameObject go, string mat) where T : Renderer
    {
        T r = go.AddComponent<T>();
        // Each renderer gets its own fresh Material, named as given.
        r.sharedMaterial = Mat(mat);
        return r;
    }

    /// <summary>A panel whose grid of pages is centred one page at a time.</summary>
    static UICenterOnChild Pager(Transform root)
    {
        // Pages sits under Panel, which sits under root. The UICenterOnChild returned is on Pages,
        // so callers use its transform as the parent for pages.
        GameObject pages = Make("Pages", Make("Panel", root).transform);
        // A cell width of 1136 matches the x spacing Help uses when placing its pages at 1136 * i.
        pages.AddComponent<UIGrid>().cellWidth = 1136;
        return pages.AddComponent<UICenterOnChild>();
    }

    // ---- Title: the persistent singletons and the title UI ----
    static void Title()
    {
        // GameDataMan, SoundMan, Dialog, FadeMan and UnibillSys are made only here. SoundMan keeps
        // itself across scene loads with DontDestroyOnLoad.
        Make("GameDataMan", null, typeof(GameDataMan));
        SoundMan sound = Make("SoundMan", null).AddComponent<SoundMan>();
        // These names are what PlaySE and PlayBGM look up; for example, PopUP plays "OK". A name
        // not in this list logs a warning and stays silent.
        sound.clips = new AudioClip[] { Clip("OK"), Clip("Miss"), Clip("Clear"), Clip("Common") };
        Make("Dialog", null, typeof(Dialog));
        GameObject fade = Make("FadeMan", null, typeof(FadeMan));
        Make("FadeCamera", fade.transform, typeof(Camera));
        Make("fadeSprite", fade.transform, typeof(UI2DSprite)).GetComponent<UI2DSprite>().enabled = false;
        Make("UnibillSys", null, typeof(UnibillSys));

        TitleMain title = Make("Title Root", null).AddComponent<TitleMain>();
        GameObject main = Make("MainPanel", title.transform);
        GameObject stages = Make("StagePanel", title.transform);
        foreach (string n in new string[] { "Start", "Help", "BuyStage", "Normal", "Edit" })
            Button(n, main.transform, title, "OnButtonClick");
        // Stage1 to Stage10 are made while StagePanel is still active and then it is hidden.
        // Panels holds the main panel first and the stage panel second.
        for (int i = 1; i <= 10; i++) Button("Stage" + i, stages.transform, title, "OnButtonStage");
        stages.SetActive(false);
        title.Panels = new GameObject[] { main, stages };
        Make("AdImobileBanner", null, typeof(AdImobileBanner));
    }

    // ---- StageSelect: pages of ten stage buttons made from a template ----
    static void StageSelect()
    {
        StageSelectMain ss = Make("StageSelect Root", null).AddComponent<StageSelectMain>();
        Transform root = ss.transform;
        ss.centerOnChild = Pager(root);
        ss.pageParent = ss.centerOnChild.transform;
        // Page is a template: ten buttons under Page/Root, each with a "No" label holding its
        // number and a disabled Lock sprite. It is stored in baseObject and is not placed on the
        // pager.
        GameObject page = Make("Page", root);
        Transform pr = Make("Root", page.transform).transform;
        for (int i = 1; i <= 10; i++) {
            UIButton b = Button("Stage" + i, pr, ss, "OnButtonSelectStage");
            Label("No", b.transform, "" + i);
            Make("Lock", b.transform).AddComponent<UI2DSprite>().enabled = false;
        }
        ss.baseObject = page;
        // btn holds the next-page button first and the previous-page button second.
        ss.btn = new UIButton[] { Button("PageNext1", root, ss, "OnButtonPage"), Button("PagePrev2", root, ss, "OnButtonPage") };
        Button("Help3", root, ss, "OnButtonScene");
        Button("Buy4", root, ss, "OnButtonScene");
        Make("AdImobileBanner", null, typeof(AdImobileBanner));
    }

    // ---- BlockMain: one stage ----
    static readonly string[] BlockNames = { "None", "Floor", "Start", "GoalForward", "GoalBack",
        "Switch", "HeavySwitch", "SwitchOnce", "HeavySwitchOnce", "Bridge" };

    static GameObject Block(int index)
    {
        // Every block has a BoxCollider. CubeController.FindBlock counts a cell as floor only when
        // the block is not named None and its collider is enabled.
        GameObject go = Make(BlockNames[index], null, typeof(BoxCollider));
        // With the default unit collider, the block spans y -1 to 0, so its top meets the player's
        // bottom at y 0 (player centre 1, height 2).
        go.transform.localPosition = new Vector3(0, -0.5f, 0);
        Renderer<MeshRenderer>(go, "block");
        // None, at index 0, gets only the collider and the renderer, with no BlockParam and no
        // children.
        if (index > 0) {
            go.AddComponent<BlockParam>();
            GameObject cube = Make("floor_cube", go.transform, typeof(Animator));
            Renderer<SkinnedMeshRenderer>(cube, "floor_cube");
            Renderer<SkinnedMeshRenderer>(Make("mesh", cube.transform), "floor_mesh");
            Renderer<MeshRenderer>(Make("floor", go.transform), "floor").enabled = false;
        }
        return StandIn.Prefab(go);
    }

    static void BlockMain()
    {
        Main main = Make("Main Root", null).AddComponent<Main>();
        Transform mr = main.transform;
        // FieldParent sits at Main Root's origin, which lets CubeController treat local and world
        // positions as equal.
        main.FieldParent = Make("FieldParent", mr).transform;
        GameObject player = Make("Player", mr, typeof(CubeController));
        player.tag = "GameContoller"; // EditMode's taps pass over the block
        // A size of 1x2x1 makes the player two cells tall, matching the 0.5 offset
        // CubeController.GetEnds uses for each end cube.
        player.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        Renderer<MeshRenderer>(player, "player");
        // CubeController.Init later rounds x and z and forces y to 1 in any case.
        player.transform.localPosition = new Vector3(0, 1, 0);
        main.Player = player;
        main.GoalEffectPlayer = Make("GoalEffect", mr);
        main.GoalEffectPlayerSprite = Renderer<MeshRenderer>(Make("GoalEffectSprite", main.GoalEffectPlayer.transform), "goal");
        main.editPrefab = new GameObject[BlockNames.Length];
        for (int i = 0; i < BlockNames.Length; i++) main.editPrefab[i] = Block(i);
        main.StartEffectSprite = Sprite("Start");
        main.MissEffectSprite1 = Sprite("Miss1");
        main.MissEffectSprite2 = Sprite("Miss2");

        GameObject cam = Make("MainCamera", null);
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(9.1f, 10.7f, -16.2f);
        cam.transform.rotation = Quaternion.Euler(40, 0, 0);
        main.mainCamera = cam.AddComponent<Camera>();
        main.mainCamera.fieldOfView = 60;
        main.imobile = Make("Imobile", null).AddComponent<AdImobileInterstitial>();

        // the 2D UI; the play controls are main.controller
        Transform ui = Make("UI Root", null).transform;
        ui.position = new Vector3(0, 1000, 0); // out of the way of EditMode's taps
        main.ruleLabel = Label("RuleLabel", ui, "");
        main.stokLabel = Label("StockLabel", ui, "");
        main.stageNameLabel = Label("StageLabel", ui, "");
        // The Menu button, the ControllKey/KeyButtons group and FlickParent all sit under
        // main.controller.
        main.controller = Make("Controller", ui);
        Transform ctl = main.controller.transform;
        Button("Menu", ctl, main, "OnButtonMenu");
        GameObject keys = Make("KeyButtons", Make("ControllKey", ctl).transform);
        // The ControllKey tag goes on the parent of KeyButtons, not on KeyButtons itself.
        keys.transform.parent.gameObject.tag = "ControllKey";
        // The trailing digit of each name is the direction CubeController.OnButtonKey reads: 1 up,
        // 2 down, 3 left, 4 right. The callback target is the player's CubeController, not Main.
        foreach (string n in new string[] { "Up1", "Down2", "Left3", "Right4" })
            Button(n, keys.transform, player.GetComponent<CubeController>(), "OnButtonKey");
        main.KeyButtonParent = keys;
        main.FlickParent = Make("FlickParent", ctl);

        // clear flash (LWF)
        GameObject flashRoot = Make("FlashRoot", ui);
        // The roots are tagged "Flash", "TweenAnim" and "ParticleAnimation" so they can be found
        // by tag.
        flashRoot.tag = "Flash";
        GameObject flash = Make("Flash", flashRoot.transform, typeof(BoxCollider), typeof(UI2DSprite));
        LWFAnimation lwf = flash.AddComponent<LWFAnimation>();
        Make("Cover", flash.transform);
        UIButton fb = flash.AddComponent<UIButton>();
        // A click would call GoToAndPlay, but the button and its collider start disabled, so
        // Program's click reports it as off until something enables it.
        fb.onClick.Add(new EventDelegate(lwf, "GoToAndPlay"));
        fb.isEnabled = false;
        flash.GetComponent<BoxCollider>().enabled = false;

        // start / miss banner (iTween)
        GameObject tweenRoot = Make("TweenAnim", ui);
        tweenRoot.tag = "TweenAnim";
        GameObject tw = Make("ITween", tweenRoot.transform, typeof(BoxCollider), typeof(UI2DSprite));
        TweenAnimation ta = tw.AddComponent<TweenAnimation>();
        UIButton tb = tw.AddComponent<UIButton>();
        // This follows the flash pattern: OnTap on click, with the button, collider and sprite all
        // starting disabled.
        tb.onClick.Add(new EventDelegate(ta, "OnTap"));
        tb.isEnabled = false;
        tw.GetComponent<BoxCollider>().enabled = false;
        tw.GetComponent<UI2DSprite>().enabled = false;

        // particles
        GameObject parts = Make("ParticleAnimation", mr);
        parts.tag = "ParticleAnimation";
        // Each particle object is tagged with its own name and holds two inactive ParticleSystem
        // children, for example ClearParticleSystem0 and ClearParticleSystem1.
        foreach (string tag in new string[] { "ClearParticle", "MissParticle" }) {
            GameObject p = Make(tag, parts.transform, typeof(ParticleAnimation));
            p.tag = tag;
            for (int i = 0; i < 2; i++) Make(tag + "System" + i, p.transform, typeof(ParticleSystem), typeof(CFX_ShurikenThreadFix)).SetActive(false);
        }
    }

    // ---- EditMode: the stage editor, over BlockMain ----
    static void EditModeScene()
    {
        EditMode em = Make("EditMode Root", null).AddComponent<EditMode>();
        Transform root = em.transform;
        // StageMarger is added to the editor's object and fetched back so the Marge and Sort
        // buttons can target it.
        em.gameObject.AddComponent<StageMarger>();
        StageMarger marger = em.GetComponent<StageMarger>();
        // Main Root must already exist when this scene is built; otherwise Find returns null and
        // GetComponent throws.
        Main main = GameObject.Find("Main Root").GetComponent<Main>();

        UIPopupList rule = Make("Rule", root).AddComponent<UIPopupList>();
        // Each rule item starts with its index, so a prefix such as "0" selects the first item.
        rule.items = new List<string> { "0.縦", "1.横", "2.縦ならなんでも" };
        rule.onChange.Add(new EventDelegate(em, "OnChangeRulePullDown"));
        em.popup = rule;
        UIPopupList stage = Make("Stage", root).AddComponent<UIPopupList>();
        stage.items = new List<string>();
        for (int i = 1; i <= 10; i++) stage.items.Add("" + i);
        stage.onChange.Add(new EventDelegate(em, "OnChangePullDown"));

        UIInput input = Make("CountInput", root).AddComponent<UIInput>();
        // The Count label is both the input's label and em.playCountLabel; Program's type command
        // finds this input by the label's name.
        input.label = em.playCountLabel = Label("Count", input.transform, "");
        input.onChange.Add(new EventDelegate(em, "OnChangeCountLabel"));
        em.newCountLabel = Label("NewCount", root, "");

        GameObject tab0 = Make("Tab0", root), tab1 = Make("Tab1", root);
        em.tabs = new GameObject[] { tab0, tab1 };
        // The palette lives on Tab1 and the toggles on Tab0, while Switches and Balls sit directly
        // under root, outside the tabs.
        em.buttonParent = Make("Palette", tab1.transform).transform;
        for (int i = 1; i <= 10; i++) Button("Block" + i, em.buttonParent, em, "OnButtonArrowClick");
        em.buttonSubParent = Make("Switches", root).transform;
        for (int i = 1; i <= 9; i++) Button("Button" + i, em.buttonSubParent, em, "OnButtonSub");
        em.buttonBallParent = Make("Balls", root).transform;
        for (int i = 1; i <= 4; i++) Button("Ball" + i, em.buttonBallParent, em, "OnButtonBall");
        em.buttonToggleParent = Make("Toggles", tab0.transform).transform;
        foreach (string n in new string[] { "Start1", "Change2" }) {
            // Each toggle gets a UI2DSprite before its UIToggle and reports changes through
            // OnButtonToggle.
            UIToggle t = Make(n, em.buttonToggleParent, typeof(UI2DSprite)).AddComponent<UIToggle>();
            t.onChange.Add(new EventDelegate(em, "OnButtonToggle"));
        }
        Button("Save", root, em, "OnButtonSaveClick");
        // The Title button calls Main's OnButtonBackTitle, not a method on the editor.
        Button("Title", root, main, "OnButtonBackTitle");
        Button("Marge", root, marger, "MargeStage");
        Button("Sort", root, marger, "NumberSort");
    }

    // ---- dialogs ----
    static void Menu()
    {
        MenuMain menu = Make("Menu_Root", null).AddComponent<MenuMain>();
        Transform buttons = Make("Buttons", menu.transform).transform;
        menu.mainButtonsParent = buttons;
        Button("Select1", buttons, menu, "OnButton");
        Button("Close2", buttons, menu, "OnButton");
        Button("KeyMove3", buttons, menu, "OnButton");
        // Flick is a plain button that calls OnToggle; its FlickOn and FlickOff sprites go into
        // toggles in that order.
        UIButton flick = Button("Flick", buttons, menu, "OnToggle");
        menu.toggles = new UI2DSprite[] {
            Make("FlickOn", flick.transform).AddComponent<UI2DSprite>(),
            Make("FlickOff", flick.transform).AddComponent<UI2DSprite>() };
        GameObject keyMove = Make("KeyMove", menu.transform);
        // With onDrag set, drags on MoveKeyPanel are forwarded to the Menu_Root object; the
        // KeyMove group starts hidden.
        UIForwardEvents fw = Make("MoveKeyPanel", keyMove.transform).AddComponent<UIForwardEvents>();
        fw.target = menu.gameObject;
        fw.onDrag = true;
        menu.moveKeyPanel = fw.transform;
        keyMove.SetActive(false);
    }

    static void Help()
    {
        HelpMain help = Make("HelpMain_Root", null).AddComponent<HelpMain>();
        Transform root = help.transform;
        help.centerOnChild = Pager(root);
        Transform pages = help.centerOnChild.transform;
        help.objs = new GameObject[3];
        for (int i = 0; i < 3; i++) {
            help.objs[i] = Make("HelpPage" + (i + 1), pages);
            // The three pages sit 1136 apart, the same spacing as the grid's cellWidth.
            help.objs[i].transform.localPosition = new Vector3(1136 * i, 0, 0);
            Label("HelpText", help.objs[i].transform, "help page " + (i + 1));
        }
        help.btn = new UIButton[] { Button("Next1", root, help, "OnButtonPage"), Button("Prev2", root, help, "OnButtonPage") };
        // Prev2 starts disabled, while Next1 stays enabled.
        help.btn[1].isEnabled = false;
        Button("Back", root, help, "OnButtonBack");
    }

    static void PopUp()
    {
        // The PopUP script sits on a panel inside its own UI root, the same root/panel shape the
        // other popup builders use.
        GameObject panel = Make("PopUP_Panel", Make("PopUP_UI_Root", null).transform);
        PopUP pop = panel.AddComponent<PopUP>();
        pop.titleLabel = Label("PopTitle", panel.transform, "");
        pop.textLabel = Label("PopText", panel.transform, "");
        // okButton and ngButton store the objects rather than the UIButtons, because PopUP only
        // shows and hides them.
        pop.okButton = Button("OK1", panel.transform, pop, "OnButtonOK").gameObject;
        pop.ngButton = Button("NG2", panel.transform, pop, "OnButtonNG").gameObject;
    }

    static void Tokusho()
    {
        GameObject panel = Make("PopUPTokusho_Panel", Make("PopUPTokusho_UI_Root", null).transform);
        TokushoDialogMain t = panel.AddComponent<TokushoDialogMain>();
        Label("Notice", panel.transform, "(legal notice for paid content: placeholder)");
        Button("Back", panel.transform, t, "OnButtonBack");
    }

    static void Lorde()
    {
        GameObject panel = Make("Lorde_Panel", Make("Lorde_UI_Root", null).transform);
        // This scene has no script, only a label.
        Label("Loading", panel.transform, "Loading...");
    }

    static void Purchase()
    {
        StagePurchaseMain sp = Make("StagePurchase Root", null).AddComponent<StagePurchaseMain>();
        Transform root = sp.transform;
        sp.label = Label("PriceLabel", root, "");
        Button("ButtonBack1", root, sp, "OnButton");
        sp.stageBuyButton = Button("ButtonBuy2", root, sp, "OnButton");
        Button("ButtonRestore3", root, sp, "OnButton");
        Button("Tokusho", root, sp, "OnClickTokusyo");
        sp.font = new Font();
    }
}
