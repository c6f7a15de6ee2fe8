// Level 2, Level_Makeup: what MakeupPageManager, MakeupGameViewController, MakeupUIController and the scene popup
// MakeupLisptickPopupController read, and the wiring their inspector holds. The girl stands at world (0, 0); her zones are world boxes.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Level_Makeup()
    {
        Transform canvas = LevelCommon();
        MakeupPageManager page = Obj("MakeupPageManager").AddComponent<MakeupPageManager>();
        page.preLoadTextures = MapAssets(MapStreamingSprites("Level_Makeup/bg.jpg"), StreamingTextures("Level_Makeup/lv2body_tex.png"));
        page.levelfinishParticle = Obj("LevelfinishParticle").AddComponent<ParticleSystem>();
        page.togetherParticle = Obj("TogetherParticle").AddComponent<ParticleSystem>();
        page.quanpingParticle = Obj("QuanpingParticle").AddComponent<ParticleSystem>();
        page.quanpingsmallParticle = Obj("QuanpingsmallParticle").AddComponent<ParticleSystem>();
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
            Transform t = slots;
            foreach (string part in slot.Split('/')) t = t.Find(part) ?? Obj(part, t).transform;
            t.gameObject.AddComponent<SpriteRenderer>();
            t.gameObject.SetActive(slot.EndsWith("1"));
        }
        view.m_LeftEyeShadow = MakeupSprite("LeftEyeShadow", view.m_MainRole, -0.3f, 1.3f);
        view.m_RightEyeShadow = MakeupSprite("RightEyeShadow", view.m_MainRole, 0.3f, 1.3f);
        view.leftSticker = MakeupSprite("LeftSticker", view.m_MainRole, -0.3f, 1.1f);
        view.rightSticker = MakeupSprite("RightSticker", view.m_MainRole, 0.3f, 1.1f);
        view.m_Eyelash = MakeupSprite("Eyelash", view.m_MainRole, 0, 1.2f);
        view.m_Mouth = MakeupSprite("Mouth", view.m_MainRole, 0, 0.2f);
        view.m_Hairpin = MakeupSprite("Hairpin", view.m_MainRole, -0.8f, 2.2f);
        view.m_Hairpin.enabled = false;
        view.eyeContainer = Obj("EyeContainer", view.m_MainRole).transform;
        view.m_Blusher = MakeupSprite("Blusher", view.m_MainRole, 0, 0.6f);
        for (int i = 1; i <= 8; i++)
            Obj("P" + i, view.m_Blusher.transform).transform.localPosition = new Vector3((i <= 4 ? -0.5f : 0.5f) + (i % 2) * 0.1f, (i % 4) * 0.05f, 0);
        view.m_SmokeColor = new[] { new Color(1, 0.5f, 0.6f), new Color(1, 0.3f, 0.3f), new Color(0.8f, 0.4f, 1) };

        // the zones the tools are dropped on (waypoints round the zone where a handler walks the tool through them)
        BoxCollider2D hair = MakeupZone("HairZone", view.m_MainRole, 0, 2.5f, 3, 1.5f, 0);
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
        CollisionTriggerTool drier = MakeupTool(ui.firstBar, "Tool1", 300, hair, view, "OnDrierHover");
        drier.onToolStart.AddPersistentCall(view, "OnDrierStartDrag", drier.GetComponent<UGUIDrag>());
        drier.onToolEnd.AddPersistentCall(view, "OnDrierEndDrag", drier.GetComponent<UGUIDrag>());
        drier.gameObject.AddComponent<ParticleSystem>();  // its wind
        MakeupTool(ui.firstBar, "Tool2", 230, eyeshadow, view, "OnHoverEyeshadowZone");
        MakeupTool(ui.firstBar, "Tool3", 160, eyelash, view, "OnHoverEyelashZone");
        view.m_BlusherBoxEmptyTool = MakeupTool(ui.firstBar, "Tool4", 90, cheek, view, "OnTool4Hover").gameObject;
        MakeupTool(ui.firstBar, "Tool5", 20, hairpin, view, "OnTool5Hover");
        view.m_BlusherBoxFullTool = MakeupTool(ui.firstBar, "Tool6", 90, cheek, view, "OnTool6Hover").gameObject;
        Obj("Smoke", view.m_BlusherBoxFullTool.transform).AddComponent<ParticleSystem>();
        view.m_BlusherBoxFullTool.SetActive(false);
        MakeupTool(ui.firstBar, "Tool7", -50, mouth, view, "OnHoverMouthZone");
        MakeupTool(ui.firstBar, "Tool8", -120, hand, view, "OnHoverBagZone");
        MakeupTool(ui.firstBar, "Tool9", -190, face, view, "OnHoverFaceshadowZone");

        ui.secondBar = Ui<RectTransform>("SecondBar", left, -120, 0);
        Transform content = ui.secondBar;
        foreach (string part in new[] { "ScrollBar", "Viewport", "Content" }) content = Ui<RectTransform>(part, content);
        MakeupButton(ui.secondBar, "BtnBack", 0, 330, ui, "HideSecondBar");
        ui.colorHairIcons = Ui<RectTransform>("ColorHairIcons", ui.transform);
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
        ui.btnMoregame = Ui<RectTransform>("BtnMoregame", top, -500, 100);
        ui.btnProgress = (RectTransform)MakeupButton(right, "BtnProgress", 100, 300, ui, "ShowProgressPopup", null, true).transform;
        MakeupButton(right, "BtnHat", -88, 200, ui, "ShowHatPopup", null, true);
        MakeupButton(right, "BtnBag", -88, 100, ui, "ShowBagPopup", null, true);
        MakeupButton(right, "BtnBlusher", -88, 0, ui, "ShowBlusgerPopup", null, true);

        // the lipstick popup: a scene object, shown by its button
        MakeupLisptickPopupController lips = Ui<MakeupLisptickPopupController>("MakeupLisptickPopup", canvas);
        lips.preLoadTextures = MapStreamingSprites("Level_Makeup/mouthpopup/mousewindow.png");
        lips.mask = Ui<Image>("Mask", lips.transform);
        lips.container = Ui<RectTransform>("Container", lips.transform);
        lips.head = Ui<Image>("Head", lips.container);
        lips.mouthContainer = Ui<RectTransform>("MouthContainer", lips.container);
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
        lips.lisptickIcon = MakeupIcons(lips.transform, "LipstickIcons", lips, "ChangeLipstickColor", "Color_-1", "Color_3");
        lips.stickercolorIcons = MakeupIcons(lips.transform, "StickerIcons", lips, "ChangeMouthSticker", "Sticker_1", "Sticker_2");
        lips.tiezhiIcons = MakeupIcons(lips.transform, "DiamondIcons", lips, "AddDiamod", "Diamond_1", "Diamond_2");
        MakeupButton(lips.container, "BtnLipstick", -450, 200, lips, "ShowSecondBar", lips.lisptickIcon);
        MakeupButton(lips.container, "BtnSticker", -450, 100, lips, "ShowSecondBar", lips.stickercolorIcons);
        MakeupButton(lips.container, "BtnDiamond", -450, 0, lips, "ShowSecondBar", lips.tiezhiIcons);
        MakeupButton(lips.container, "BtnClose", 450, 300, lips, "Close");
        lips.gameObject.SetActive(false);
        Button open = MakeupButton(right, "BtnLipstick", -88, -100, null, null);
        open.onClick.AddPersistentCall(lips.gameObject, "SetActive", true);
    }

    static SpriteRenderer MakeupSprite(string name, Transform parent, float x, float y)
    {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go.AddComponent<SpriteRenderer>();
    }

    /// <summary>A world box the tools are dropped on, with the waypoints round it that a handler walks the tool through.</summary>
    static BoxCollider2D MakeupZone(string name, Transform parent, float x, float y, float w, float h, int points)
    {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        for (int i = 0; i < points; i++)
            Obj("P" + (i + 1), go.transform).transform.localPosition =
                new Vector3(w * 0.4f * (float)Math.Cos(i * 2 * Math.PI / points), h * 0.4f * (float)Math.Sin(i * 2 * Math.PI / points), 0);
        return box;
    }

    /// <summary>A toolbar tool dropped on a zone, its hover event wired to the view's handler with the tool as argument.</summary>
    static CollisionTriggerTool MakeupTool(Transform bar, string name, float y, Collider2D zone, UnityEngine.Object view, string onHover)
    {
        Image image = Ui<Image>(name, bar, 0, y);
        image.gameObject.AddComponent<UGUIDrag>();
        CollisionTriggerTool tool = image.gameObject.AddComponent<CollisionTriggerTool>();
        tool.tool_default_Image = image;
        tool.colliders = new[] { zone };
        tool.onHoverCollisionsEvt.AddPersistentCall(view, onHover, tool);
        return tool;
    }

    /// <summary>A button calling the method with the argument, or with its own Transform (the Show...Popup openers).</summary>
    static Button MakeupButton(Transform parent, string name, float x, float y, UnityEngine.Object target, string method, object arg = null, bool self = false)
    {
        Button button = Ui<Button>(name, parent, x, y);
        button.gameObject.AddComponent<Image>();
        if (target != null) button.onClick.AddPersistentCall(target, method, self ? button.transform : arg);
        return button;
    }

    /// <summary>An icon bar (inactive): icons 1-3 call the handler with their number, or named icons with themselves.</summary>
    static RectTransform MakeupIcons(Transform parent, string name, UnityEngine.Object target, string method, params string[] icons)
    {
        RectTransform bar = Ui<RectTransform>(name, parent);
        bar.sizeDelta = new Vector2(120, 400);
        if (icons.Length == 0) icons = new[] { "1", "2", "3" };
        for (int i = 0; i < icons.Length; i++)
        {
            ToolIconButton icon = Ui<ToolIconButton>(icons[i].Length > 1 ? icons[i] : "Icon" + icons[i], bar, 0, 150 - 100 * i);  // before its Button
            icon.gameObject.AddComponent<Image>();
            icon.gameObject.AddComponent<Button>().onClick.AddPersistentCall(target, method, icons[i].Length > 1 ? (object)icon.gameObject : int.Parse(icons[i]));
            Ui<Image>("Icon", icon.transform).sprite = Resources.Load<Sprite>("Level_Makeup/icons/" + name + "_" + icons[i]);
        }
        bar.gameObject.SetActive(false);
        return bar;
    }
}
