// Level 2, Level_Makeup: what MakeupPageManager, MakeupGameViewController, MakeupUIController and the scene popup
// MakeupLisptickPopupController read, and the wiring their inspector holds. The girl stands at world (0, 0); her zones are world boxes.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the makeup level in a fixed order: the shared level parts and Canvas first, then the
    /// page manager, the game view and its world zones, the UI bars and buttons, and last the
    /// lipstick popup. The zones must exist before the tools that take them as targets, and the
    /// popup before the right-edge button that opens it.
    /// </summary>
    static void Level_Makeup()
    {
        Transform canvas = LevelCommon();
        MakeupPageManager page = LevelPage<MakeupPageManager>();
        page.preLoadTextures = MapAssets(MapStreamingSprites("Level_Makeup/bg.jpg"), StreamingTextures("Level_Makeup/lv2body_tex.png"));
        page.storyViewController = Obj("StoryView").AddComponent<MakeupStoryViewController>();

        // the game view, shown by StartMakeup
        GameObject viewGo = Obj("GameView");
        s_Roots.Remove(viewGo);
        MakeupGameViewController view = viewGo.AddComponent<MakeupGameViewController>();
        page.gameViewController = view;
        view.preLoadTextures = MapAssets(StreamingTextures("Level_Makeup/eyeshadowpopup/eyeshadow_1.png", "Level_Makeup/mouthpopup/mouscecolor.png"),
            MapStreamingSprites("Level_Makeup/mouthpopup/mousecolorshadow.png"));
        view.m_Bg = Obj("Bg", view.transform).AddComponent<SpriteRenderer>();
        view.bgm = Resources.Load<AudioClip>("Level_Makeup/bgm");
        view.m_GirlAnimMat = new Material(Shader.Find("Unlit/Transparent"));
        view.m_RopeLineRander = Obj("Rope", view.transform).AddComponent<LineRenderer>();
        view.m_MainRole = Obj("MainRole", view.transform).transform;
        Obj("AnimRoot", view.m_MainRole).AddComponent<Animator>();
        Transform slots = Obj("slots", view.m_MainRole).transform;
        foreach (string slot in new[] { "CustomHair/Fronthair/fronthair1", "CustomHair/Fronthair/fronthair2", "CustomHair/Backhair/backhair1",
            "CustomHair/Backhair/backhair2", "fronthair/fronthair", "backhair/backhair", "shiny" })
        {
            // Walks each slash path from slots, reusing a child Find already returns and creating
            // only the missing ones. So fronthair1 and fronthair2 share one CustomHair/Fronthair
            // chain rather than getting two.
            Transform t = slots;
            foreach (string part in slot.Split('/')) t = t.Find(part) ?? Obj(part, t).transform;
            t.gameObject.AddComponent<SpriteRenderer>();
            // Only the leaf of each path is switched, and only fronthair1 and backhair1 end in
            // "1". The other leaves start hidden (fronthair2, backhair2, fronthair/fronthair,
            // backhair/backhair, shiny), while the intermediate nodes stay active.
            t.gameObject.SetActive(slot.EndsWith("1"));
        }
        // The paired parts mirror each other at x ±0.3 in the girl's local space.
        view.m_LeftEyeShadow = Sprite("LeftEyeShadow", view.m_MainRole, -0.3f, 1.3f);
        view.m_RightEyeShadow = Sprite("RightEyeShadow", view.m_MainRole, 0.3f, 1.3f);
        view.leftSticker = Sprite("LeftSticker", view.m_MainRole, -0.3f, 1.1f);
        view.rightSticker = Sprite("RightSticker", view.m_MainRole, 0.3f, 1.1f);
        view.m_Eyelash = Sprite("Eyelash", view.m_MainRole, 0, 1.2f);
        view.m_Mouth = Sprite("Mouth", view.m_MainRole, 0, 0.2f);
        view.m_Hairpin = Sprite("Hairpin", view.m_MainRole, -0.8f, 2.2f);
        // The renderer is disabled rather than the object, so the hairpin keeps its place and
        // stays findable while unseen.
        view.m_Hairpin.enabled = false;
        view.eyeContainer = Obj("EyeContainer", view.m_MainRole).transform;
        view.m_Blusher = Sprite("Blusher", view.m_MainRole, 0, 0.6f);
        // Eight blusher points: P1 to P4 on the left cheek (x -0.5), P5 to P8 on the right (x
        // 0.5). Odd numbers move 0.1 right, and y is (i % 4) * 0.05; e.g. P1 is (-0.4, 0.05), P4
        // (-0.5, 0) and P5 (0.6, 0.05).
        for (int i = 1; i <= 8; i++)
            Obj("P" + i, view.m_Blusher.transform).transform.localPosition = new Vector3((i <= 4 ? -0.5f : 0.5f) + (i % 2) * 0.1f, (i % 4) * 0.05f, 0);
        view.m_SmokeColor = new[] { new Color(1, 0.5f, 0.6f), new Color(1, 0.3f, 0.3f), new Color(0.8f, 0.4f, 1) };

        // the zones the tools are dropped on (waypoints round the zone where a handler walks the tool through them)
        BoxCollider2D hair = MakeupZone("HairZone", view.m_MainRole, 0, 2.5f, 3, 1.5f, 0);
        // The last argument is the waypoint count: 4 for eyeshadow, face and mouth, 8 for eyelash,
        // and none for hair, cheek, hairpin and bag.
        BoxCollider2D eyeshadow = MakeupZone("EyeshadowZone", view.m_MainRole, 0, 1.3f, 1.4f, 0.4f, 4);
        BoxCollider2D eyelash = MakeupZone("EyelashZone", view.m_MainRole, 0, 1.2f, 1.4f, 0.3f, 8);
        BoxCollider2D face = MakeupZone("FaceZone", view.m_MainRole, 0, 0.8f, 1.6f, 0.5f, 4);
        BoxCollider2D cheek = MakeupZone("CheekZone", view.m_MainRole, 0, 0.6f, 1.4f, 0.3f, 0);
        BoxCollider2D mouth = MakeupZone("MouthZone", view.m_MainRole, 0, 0.2f, 0.6f, 0.3f, 4);
        BoxCollider2D hairpin = MakeupZone("HairpinZone", view.m_MainRole, -0.8f, 2.2f, 0.4f, 0.4f, 0);
        BoxCollider2D hand = MakeupZone("BagZone", view.m_MainRole, 1.2f, -1.5f, 0.6f, 0.6f, 0);

        // the UI: the bars at the left edge, the buttons at the top and right edges (anchors as parents)
        MakeupUIController ui = Ui<MakeupUIController>("UI", canvas);
        page.uiController = ui;
        Transform left = Ui<RectTransform>("Left", ui.transform, -568, 0);
        Transform top = Ui<RectTransform>("Top", ui.transform, 0, 384);
        Transform right = Ui<RectTransform>("Right", ui.transform, 568, 0);
        ui.firstBar = Ui<RectTransform>("FirstBar", left, -90, 0);
        Ui<Image>("Bg", ui.firstBar);
        // The first-bar tools step down 70 units a slot from y 300. Each is paired with the zone
        // it reacts to and the view handler it calls on hover.
        CollisionTriggerTool drier = Tool<CollisionTriggerTool>("Tool1", ui.firstBar, 0, 300, view, "OnDrierHover", hair);
        // The drier also reports the start and end of its drag to the view, besides its hover.
        drier.onToolStart.AddPersistentCall(view, "OnDrierStartDrag", drier.GetComponent<UGUIDrag>());
        drier.onToolEnd.AddPersistentCall(view, "OnDrierEndDrag", drier.GetComponent<UGUIDrag>());
        drier.gameObject.AddComponent<ParticleSystem>();  // its wind
        Tool<CollisionTriggerTool>("Tool2", ui.firstBar, 0, 230, view, "OnHoverEyeshadowZone", eyeshadow);
        Tool<CollisionTriggerTool>("Tool3", ui.firstBar, 0, 160, view, "OnHoverEyelashZone", eyelash);
        view.m_BlusherBoxEmptyTool = Tool<CollisionTriggerTool>("Tool4", ui.firstBar, 0, 90, view, "OnTool4Hover", cheek).gameObject;
        Tool<CollisionTriggerTool>("Tool5", ui.firstBar, 0, 20, view, "OnTool5Hover", hairpin);
        // Tool6 takes the same slot (y 90) and the same cheek zone as Tool4. It starts inactive,
        // and the view holds both objects so it can show one in place of the other.
        view.m_BlusherBoxFullTool = Tool<CollisionTriggerTool>("Tool6", ui.firstBar, 0, 90, view, "OnTool6Hover", cheek).gameObject;
        Obj("Smoke", view.m_BlusherBoxFullTool.transform).AddComponent<ParticleSystem>();
        view.m_BlusherBoxFullTool.SetActive(false);
        Tool<CollisionTriggerTool>("Tool7", ui.firstBar, 0, -50, view, "OnHoverMouthZone", mouth);
        Tool<CollisionTriggerTool>("Tool8", ui.firstBar, 0, -120, view, "OnHoverBagZone", hand);
        Tool<CollisionTriggerTool>("Tool9", ui.firstBar, 0, -190, view, "OnHoverFaceshadowZone", face);

        ui.secondBar = Ui<RectTransform>("SecondBar", left, -120, 0);
        Transform content = ui.secondBar;
        // Each pass parents the next part to the one before, so the chain is
        // SecondBar/ScrollBar/Viewport/Content.
        foreach (string part in new[] { "ScrollBar", "Viewport", "Content" }) content = Ui<RectTransform>(part, content);
        Btn("BtnBack", ui.secondBar, 0, 330, ui, "HideSecondBar");
        ui.colorHairIcons = Ui<RectTransform>("ColorHairIcons", ui.transform);
        // With no icon names given, each bar gets Icon1 to Icon3, which call the handler with 1, 2
        // or 3.
        ui.blusherIcons = MakeupIcons(ui.transform, "BlusherIcons", view, "ChangeBlusher");
        ui.m_ColorMouthIcons = MakeupIcons(ui.transform, "ColorMouthIcons", view, "ChangeMouthColor");
        ui.m_EyelashIcons = MakeupIcons(ui.transform, "EyelashIcons", view, "ChangeEyelash");
        ui.handTip = Ui<RectTransform>("HandTip", ui.transform);
        Ui<Image>("Hand", ui.handTip);
        ui.handTip.gameObject.SetActive(false);

        ui.btnHome = Ui<RectTransform>("BtnHome", top, -500, 100);
        Touch(ui.btnHome, ui.btnHome.gameObject.AddComponent<CommUIButtonController>(), "OnClickMapButton");
        ui.btnStore = Ui<RectTransform>("BtnStore", top, -380, 100);
        Touch(ui.btnStore, ui.btnStore.gameObject.AddComponent<CommUIButtonController>(), "OnClickStore");
        ui.btnMoregame = Ui<RectTransform>("BtnMoregame", top, -260, 100);
        // Opener's result is used through its transform, which is cast so the progress button can
        // be stored as a RectTransform.
        ui.btnProgress = (RectTransform)Opener("BtnProgress", right, 100, 300, ui, "ShowProgressPopup").transform;
        Opener("BtnHat", right, -88, 200, ui, "ShowHatPopup");
        Opener("BtnBag", right, -88, 100, ui, "ShowBagPopup");
        Opener("BtnBlusher", right, -88, 0, ui, "ShowBlusgerPopup");

        // the lipstick popup: a scene object, shown by its button
        MakeupLisptickPopupController lips = Ui<MakeupLisptickPopupController>("MakeupLisptickPopup", canvas);
        lips.preLoadTextures = MapStreamingSprites("Level_Makeup/mouthpopup/mousewindow.png");
        lips.mask = Ui<Image>("Mask", lips.transform);
        lips.container = Ui<RectTransform>("Container", lips.transform);
        lips.head = Ui<Image>("Head", lips.container);
        lips.mouthContainer = Ui<RectTransform>("MouthContainer", lips.container);
        // With scale 100, a child at local (1, 0) sits 100 canvas units from the container's
        // centre, so the mouth parts below are laid out in world-sized units.
        lips.mouthContainer.localScale = new Vector3(100, 100, 1);  // world units inside
        Obj("Diamods", lips.mouthContainer);
        GameObject lipsArea = Obj("Lips", lips.mouthContainer);
        lipsArea.layer = LayerMask.NameToLayer("UI");
        lipsArea.AddComponent<BoxCollider2D>().size = new Vector2(3, 1.5f);
        lips.lisptickPaint = Obj("LipstickPaint", lips.mouthContainer).AddComponent<RenderTexturePainter>();
        lips.lisptickPaint.penTex = Resources.Load<Texture2D>("Level_Makeup/mouthpopup/pen");
        lips.lisptickPaint.brushScale = 0.5f;
        lips.mouthlight = Obj("MouthLight", lips.mouthContainer).AddComponent<SpriteRenderer>();
        lips.mouthlight.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        lips.sticker = Obj("Sticker", lips.mouthContainer).AddComponent<SpriteRenderer>();
        lips.secondContent = Ui<RectTransform>("SecondContent", lips.container, 0, -300);
        // These bars use named icons: each icon object takes the name (e.g. Color_-1) and passes
        // its own GameObject to the handler, not a number.
        lips.lisptickIcon = MakeupIcons(lips.transform, "LipstickIcons", lips, "ChangeLipstickColor", "Color_-1", "Color_3");
        lips.stickercolorIcons = MakeupIcons(lips.transform, "StickerIcons", lips, "ChangeMouthSticker", "Sticker_1", "Sticker_2");
        lips.tiezhiIcons = MakeupIcons(lips.transform, "DiamondIcons", lips, "AddDiamod", "Diamond_1", "Diamond_2");
        // Each button hands its own icon bar to ShowSecondBar, so one handler serves all three
        // bars.
        Btn("BtnLipstick", lips.container, -450, 200, lips, "ShowSecondBar", lips.lisptickIcon);
        Btn("BtnSticker", lips.container, -450, 100, lips, "ShowSecondBar", lips.stickercolorIcons);
        Btn("BtnDiamond", lips.container, -450, 0, lips, "ShowSecondBar", lips.tiezhiIcons);
        Btn("BtnClose", lips.container, 450, 300, lips, "Close");
        // The popup starts hidden. The right-edge BtnLipstick opens it by calling SetActive on the
        // popup's GameObject with the stored argument true.
        lips.gameObject.SetActive(false);
        Btn("BtnLipstick", right, -88, -100, lips.gameObject, "SetActive", true);
    }

    /// <summary>A world box the tools are dropped on, with the waypoints round it that a handler walks the tool through.</summary>
    static BoxCollider2D MakeupZone(string name, Transform parent, float x, float y, float w, float h, int points)
    {
        BoxCollider2D box = Box(name, parent, x, y, w, h);
        // With points 0 the loop never runs, so there is no division by zero.
        for (int i = 0; i < points; i++)
            Obj("P" + (i + 1), box.transform).transform.localPosition =
                new Vector3(w * 0.4f * (float)Math.Cos(i * 2 * Math.PI / points), h * 0.4f * (float)Math.Sin(i * 2 * Math.PI / points), 0);
        return box;
    }

    /// <summary>An icon bar (inactive): icons 1-3 call the handler with their number, or named icons with themselves.</summary>
    static RectTransform MakeupIcons(Transform parent, string name, UnityEngine.Object target, string method, params string[] icons)
    {
        RectTransform bar = Ui<RectTransform>(name, parent);
        // Every bar is 120 × 400. Icons stack from y 150 downward in steps of 100, so three icons
        // fill 150, 50 and -50.
        bar.sizeDelta = new Vector2(120, 400);
        // An empty params list means the numbered default, so the single-character names "1" to
        // "3" take the numeric branch below.
        if (icons.Length == 0) icons = new[] { "1", "2", "3" };
        for (int i = 0; i < icons.Length; i++)
        {
            // Names one character long become "Icon" plus that character; longer names are used as
            // they are.
            ToolIconButton icon = Ui<ToolIconButton>(icons[i].Length > 1 ? icons[i] : "Icon" + icons[i], bar, 0, 150 - 100 * i);
            icon.gameObject.AddComponent<Image>();
            // A one-character name is parsed as an int and passed as the argument, and int.Parse
            // throws if that character is not a digit. Longer names pass the icon's GameObject
            // instead.
            icon.gameObject.AddComponent<Button>().onClick.AddPersistentCall(target, method, icons[i].Length > 1 ? (object)icon.gameObject : int.Parse(icons[i]));
            // The picture path joins the bar name and icon name, e.g.
            // Level_Makeup/icons/BlusherIcons_1.
            Ui<Image>("Icon", icon.transform).sprite = Resources.Load<Sprite>("Level_Makeup/icons/" + name + "_" + icons[i]);
        }
        // The bar is built active so its children are laid out, then hidden until a handler shows
        // it.
        bar.gameObject.SetActive(false);
        return bar;
    }
}
