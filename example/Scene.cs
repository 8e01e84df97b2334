// The scene stand-in: stands in for the game's main scene file and its car prefabs. Each scene
// object is built in code with the fields, children and wiring the scene file would hold; no
// scene file is written. Track objects share the parent "Track" at the origin (radius 250).
using System;
using PriroMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Scene
{
    // One prefab per row of the game's car table (read by DataBase before the scene loads).
    public static void BuildPrefabs()
    {
        // Each car row gets an unparented object named after car.item, with a SpriteRenderer and a
        // "Smoke" child. It is registered under that same name.
        foreach (CarData car in DataBase.instance.carDatas)
        {
            GameObject prefab = Make(car.item, null, typeof(SpriteRenderer));
            Make("Smoke", prefab.transform);
            EngineHost.RegisterPrefab(car.item, prefab);
        }
    }

    /// <summary>
    /// Every root object has a null parent. Each reference field is filled right after its object
    /// is made, before the next object.
    /// </summary>
    public static void Build()
    {
        Make("Controller", null, typeof(Controller));
        Make("GameCamera", null, typeof(Camera), typeof(GameCamera));

        Transform track = Make("Track", null).transform;
        BuildRoad(track);
        ChaseCar chase = Make<ChaseCar>("ChaseCar", track);
        // The chase car and the police sit at x -250 and x 250, on the track's radius on either
        // side of the origin.
        chase.transform.localPosition = new Vector3(-250, 0, 0);
        chase.carTransfrom = Make("carTransfrom", chase.transform).transform;
        // Both cars get 50 by 80 colliders, which look lists as collider lines.
        chase.carTransfrom.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(50, 80);
        chase.fromSp = Make("fromSp", track, typeof(SpriteRenderer)).transform;
        chase.ToMarker = Make("ToMarker", track, typeof(SpriteRenderer)).transform;
        chase.progressText = Make<TextMeshPro>("progressText", track);
        Police police = Make<Police>("Police", track);
        police.transform.localPosition = new Vector3(250, 0, 0);
        police.policeCar = Make<Car>("policeCar", police.transform, typeof(SpriteRenderer));
        police.policeCar.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(50, 80);

        Confetti confetti = Make<Confetti>("Confetti", null);
        confetti.mask = Make<SpriteRenderer>("mask", confetti.transform);
        foreach (string effect in new[] { "fail", "win", "new" })
        {
            // Each effect object holds its ParticleSystem on a child named "particles", which is
            // why look reports the parent's name.
            Make("particles", Make(effect, confetti.transform).transform, typeof(ParticleSystem));
        }

        // The CanvasGroup makes CarList a panel in look's output while its alpha is above zero.
        CarList carList = Ui<CarList>("CarList", null, typeof(CanvasGroup));
        Label("NEW", carList.transform, "NEW");
        carList.carName = Ui<Text>("carName", carList.transform);
        carList.leftArrow = Ui<Button>("leftArrow", carList.transform);
        carList.rightArrow = Ui<Button>("rightArrow", carList.transform);
        carList.startBtn = Ui<Button>("startBtn", carList.transform);
        carList.starText = Label("starText", carList.startBtn.transform, "START");
        // videoBtn has its own CanvasGroup. Program's Shown and WhyNot check it together with
        // CarList's group above it.
        carList.videoBtn = Ui<Button>("videoBtn", carList.transform, typeof(CanvasGroup));
        carList.videoCountText = Ui<Text>("videoCountText", carList.videoBtn.transform);
        carList.levelBtn = Ui<Button>("levelBtn", carList.transform);
        carList.levelCountText = Ui<Text>("levelCountText", carList.levelBtn.transform);
        carList.carTransfrom = Ui<RectTransform>("carTransfrom", carList.transform);

        ProgressBar bar = Ui<ProgressBar>("ProgressBar", null, typeof(CanvasGroup));
        bar.bgRT = Ui<RectTransform>("bgRT", bar.transform);
        bar.itemRoot = Ui<RectTransform>("itemRoot", bar.transform).gameObject;
        // The five slots are named "1" to "5", each holding "BG", "OK" and "Best" images.
        // "click"-style paths such as "itemRoot/3/OK" pick one slot.
        for (int i = 1; i <= 5; i++)
        {
            RectTransform slot = Ui<RectTransform>(i.ToString(), bar.itemRoot.transform);
            foreach (string part in new[] { "BG", "OK", "Best" })
            {
                Ui<Image>(part, slot);
            }
        }
        bar.from = Ui<Text>("from", bar.transform);
        bar.to = Ui<Text>("to", bar.transform);

        RelivePanel relive = Ui<RelivePanel>("RelivePanel", null, typeof(CanvasGroup));
        // Hide sets alpha to 0 and turns off interactable and raycast blocking. Look therefore
        // omits the panel, and clicking its buttons reports "hidden".
        Hide(relive.GetComponent<CanvasGroup>());
        Label("continueTitle", relive.transform, "CONTINUE?");
        relive.progressImage = Ui<Image>("progressImage", relive.transform);
        relive.remainTitle = Ui<Text>("remainTitle", relive.transform);
        relive.okBtn = LabelButton("okBtn", relive.transform, "Continue");
        relive.noBtn = LabelButton("noBtn", relive.transform, "No thanks");

        WinPanel win = Ui<WinPanel>("WinPanel", null, typeof(CanvasGroup), typeof(Animator));
        Hide(win.GetComponent<CanvasGroup>());
        Label("winTitle", win.transform, "LEVEL COMPLETE");
        win.left = Ui<RectTransform>("left", win.transform);
        win.right = Ui<RectTransform>("right", win.transform);
        win.center = Ui<RectTransform>("center", win.transform);
        win.mask = Ui<RectTransform>("mask", win.transform);
        Animator animator = win.GetComponent<Animator>();
        // Two states are added, each with its own WinAnimatorState. "Blend Tree" passes
        // "WinAnimation" where the second state passes null.
        animator.AddState("Blend Tree", 0.5f, "WinAnimation", new WinAnimatorState());
        animator.AddState("WinAnimation", 1.5f, null, new WinAnimatorState());

        SettingsBar settings = Ui<SettingsBar>("SettingsBar", null, typeof(CanvasGroup));
        // This background carries a Button, unlike DealPopup's. Clicking "background" therefore
        // presses the settings one, provided it is pressable.
        settings.background = Ui<CanvasGroup>("background", settings.transform, typeof(Button));
        settings.panel = Ui<CanvasGroup>("panel", settings.transform).transform;
        // Each switch has "on" and "off" Image children, and look prints whichever of them is
        // enabled.
        Switch<SoundButton>("SoundButton", settings.panel);
        Switch<MusicButton>("MusicButton", settings.panel);
        Switch<HapticButton>("HapticButton", settings.panel);

        // These buttons are roots with a Button, a white on color, a half-transparent off color
        // and an "icon" image as their first child.
        Online<SettingButton>("SettingButton");
        Online<PremiumButton>("PremiumButton");
        Online<RestorePurchasesButton>("RestorePurchasesButton");
        // GameCenterButton and GDPRButton have no image children, so look prints them without
        // parentheses.
        Ui<GameCenterButton>("GameCenterButton", null, typeof(Button));
        Ui<GDPRButton>("GDPRButton", null, typeof(Button));

        // Unlike RelivePanel and WinPanel, DealPopup is not hidden at build time.
        DealPopup deal = Ui<DealPopup>("DealPopup", null, typeof(CanvasGroup));
        deal.background = Ui<CanvasGroup>("background", deal.transform);
        deal.panel = Ui<RectTransform>("panel", deal.transform);
        Label("dealTitle", deal.panel, "Special deal");
        deal.oldPrice = Ui<Text>("oldPrice", deal.panel);
        deal.newPrice = Label("newPrice", deal.panel, "Only {0}");
        deal.buyButton = LabelButton("buyButton", deal.panel, "Buy");
        deal.noThanksButton = LabelButton("noThanksButton", deal.panel, "No thanks");

        TapToTurn tapToTurn = Ui<TapToTurn>("TapToTurn", null);
        Label("tapHint", tapToTurn.transform, "Tap to turn");

        UserLevel userLevel = Ui<UserLevel>("UserLevel", null);
        InputField input = Ui<InputField>("InputField", userLevel.transform);
        // The listener hands userLevel.onInputEnd the field itself and drops the string it is
        // given.
        input.onEndEdit.AddListener(text => userLevel.onInputEnd(input));

        // Review is added first and AppRater after it. The review field then points at that same
        // component.
        AppRater rater = Make<AppRater>("AppRater", null, typeof(Sdkbox.Review));
        rater.review = rater.GetComponent<Sdkbox.Review>();
    }

    static void BuildRoad(Transform track)
    {
        Road road = Make<Road>("Road", track);
        road.gameRoad = Make("gameRoad", road.transform).transform;
        road.back = Strips("back", road.gameRoad);
        // gameRoad and tempRoad both have children named "front1" to "front3". A command must
        // therefore give a path such as "gameRoad/front1" to reach a single one.
        road.fronts = new[] { Strips("front1", road.gameRoad), Strips("front2", road.gameRoad), Strips("front3", road.gameRoad) };
        road.Left = Ui<RectTransform>("Left", road.gameRoad);
        road.Right = Ui<RectTransform>("Right", road.gameRoad);
        // Eight edges are made, each with "normal" and "rainbow" images.
        road.TL = Edge("TL", road.gameRoad);
        road.TR = Edge("TR", road.gameRoad);
        road.BL = Edge("BL", road.gameRoad);
        road.BR = Edge("BR", road.gameRoad);
        road.LT = Edge("LT", road.gameRoad);
        road.LB = Edge("LB", road.gameRoad);
        road.RT = Edge("RT", road.gameRoad);
        road.RB = Edge("RB", road.gameRoad);

        road.tempRoad = Make("tempRoad", road.transform).transform;
        road.tempBack = Strips("tempBack", road.tempRoad);
        road.tempFronts = new[] { Strips("front1", road.tempRoad), Strips("front2", road.tempRoad), Strips("front3", road.tempRoad) };
        road.tempFill = Make("tempFill", road.tempRoad).transform;
        foreach (string part in new[] { "top", "left", "right", "bottom", "topR", "leftR", "rightR", "bottomR" })
        {
            Make(part, road.tempFill, typeof(SpriteRenderer));
        }

        road.fish1 = Make("fish1", road.transform, typeof(SpriteRenderer));
        // The fish start inactive. Program's Shown treats them as hidden, and look's effect and
        // collider checks skip them.
        road.fish1.SetActive(false);
        road.fish2 = Make("fish2", road.transform, typeof(SpriteRenderer));
        road.fish2.SetActive(false);
    }

    // A road layer: top and bottom caps and a stretched center.
    static Transform Strips(string name, Transform parent)
    {
        Transform strips = Make(name, parent).transform;
        Make("top", strips, typeof(SpriteRenderer));
        Make("center", strips, typeof(SpriteRenderer));
        Make("bottom", strips, typeof(SpriteRenderer));
        return strips;
    }

    // A road edge: its "normal" and "rainbow" fill images.
    static RectTransform Edge(string name, Transform parent)
    {
        RectTransform edge = Ui<RectTransform>(name, parent);
        Ui<Image>("normal", edge);
        Ui<Image>("rainbow", edge);
        return edge;
    }

    // A settings switch: a Button with "on" and "off" images.
    static void Switch<T>(string name, Transform parent) where T : Component
    {
        T button = Ui<T>(name, parent, typeof(Button));
        Ui<Image>("on", button.transform);
        Ui<Image>("off", button.transform);
    }

    // A menu button: a Button whose child 0 is its tinted, scaled image.
    static void Online<T>(string name) where T : OnlineButton<T>
    {
        T button = Ui<T>(name, null, typeof(Button));
        button.onColor = Color.white;
        button.offColor = new Color(1, 1, 1, 0.5f);
        Ui<Image>("icon", button.transform);
    }

    static Button LabelButton(string name, Transform parent, string label)
    {
        Button button = Ui<Button>(name, parent);
        button.gameObject.AddComponent<Text>().text = label;
        return button;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Ui<Text>(name, parent);
        label.text = text;
        return label;
    }

    static void Hide(CanvasGroup group)
    {
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // The listed components are added as the object is created.
        GameObject go = new GameObject(name, components);
        if (parent != null)
        {
            // Passing false keeps the local position at zero, so a child sits at its parent's
            // origin. For example, the chase car's collider sits at -250.
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    // The object's T, added after the other components unless one of them is a T.
    static T Make<T>(string name, Transform parent, params Type[] components) where T : Component
    {
        GameObject go = Make(name, parent, components);
        T component = go.GetComponent<T>();
        // Ui<RectTransform> finds the RectTransform already in the list and adds no second one.
        // Ui<CanvasGroup>("background", …, typeof(Button)) adds the CanvasGroup after the Button.
        return component != null ? component : go.AddComponent<T>();
    }

    // A UI object: the same with a RectTransform.
    static T Ui<T>(string name, Transform parent, params Type[] components) where T : Component
    {
        // RectTransform goes first in the list, ahead of the caller's components.
        return Make<T>(name, parent, [typeof(RectTransform), .. components]);
    }
}
