// Level 4, the party (stage decoration): what PartyDecoaManager and its UI, view and story controllers read, the first bar's tools wired
// to the view, the second bar's icon bars, the popup openers on buttons, and the floor paint popup (a scene popup, built inactive).
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // a bar of icons (ToolIconButton + Button), icon i calls method(i + first) or, with first < 0, method(the icon)
    static RectTransform PartyIcons(string name, Transform parent, int count, Object target, string method, int first = 0)
    {
        RectTransform bar = Ui<RectTransform>(name, parent);
        bar.sizeDelta = new Vector2(150, 400);
        for (int i = 0; i < count; i++)
        {
            // With first = 1 and count = 3, the handler gets 1, 2 and 3; with the default 0, it
            // gets 0, 1 and 2.
            Button b = Btn("Item_" + i, bar, 0, 150 - 100 * i, target, method, i + first);
            // With a negative first, the int argument i + first is overwritten by the button
            // object, so any negative value works the same.
            if (first < 0) b.onClick.m_PersistentCalls[0].argument = b.gameObject;
            b.gameObject.AddComponent<ToolIconButton>();
        }
        return bar;
    }

    static ParticleSystem PartyParticle(Transform parent) { return Obj("Particle", parent).AddComponent<ParticleSystem>(); }

    static void Level_Party()
    {
        Transform canvas = LevelCommon();
        PartyDecoaManager page = LevelPage<PartyDecoaManager>();
        page.preLoadTextures = MapStreamingSprites("Level_Party/bg0.jpg", "Level_Party/remote.png");

        // the view: the dark stage with the remote control (scene 1), then the lit stage with its decorations (scene 2)
        PartyDecoaViewController view = Obj("View").AddComponent<PartyDecoaViewController>();
        page.viewController = view;
        Transform stage = view.m_Container = Obj("Container", view.transform).transform;
        view.m_Bg = Sprite("Bg", stage);
        // The background's drop target covers 11.36 × 7.68 world units.
        BoxCollider2D bgTarget = Box(view.m_Bg, 11.36f, 7.68f);
        view.m_BgMask = Sprite("BgMask", stage);
        // An 80% black mask over the background makes the dark stage of scene 1.
        view.m_BgMask.color = new Color(0, 0, 0, 0.8f);
        view.m_LightL = Obj("LightL", stage).transform;
        view.m_LightR = Obj("LightR", stage).transform;
        // The chained assignment gives both light sprites the same fully transparent colour.
        Sprite("Sprite", view.m_LightL, -3, 2).color = Sprite("Sprite", view.m_LightR, 3, 2).color = new Color(1, 1, 1, 0);
        view.m_Scene1 = Obj("Scene1", stage).transform;
        SpriteRenderer remote = Sprite("Remote", view.m_Scene1, 1.11f, -8);
        view.m_RemoteConttrol = remote.transform;
        Box(remote, 2, 2);
        remote.gameObject.AddComponent<Button>().onClick.AddPersistentCall(view, "OnClickRemoteControl");
        Transform scene2 = view.m_Scene2 = Obj("Scene2", stage).transform;
        // Scene 2 starts hidden, behind the remote of scene 1.
        scene2.gameObject.SetActive(false);
        BoxCollider2D lightTarget = Box("LightSpot", scene2, 0, 2.5f, 4, 2);
        view.m_Decorate1 = Obj("Balloons", scene2).transform;
        view.m_Decorate2 = Obj("Drum", scene2).transform;
        view.m_Decorate1.localPosition = new Vector3(-3.5f, 0.5f, 0);
        view.m_Decorate2.localPosition = new Vector3(0, -2, 0);
        foreach (Transform d in new[] { view.m_Decorate1, view.m_Decorate2 }) PartyParticle(Sprite("Sprite", d).transform);
        SpriteRenderer light = Sprite("DecorateLight", scene2);
        light.gameObject.AddComponent<SpriteFrameAnim>().MainSprite = light;
        light.gameObject.SetActive(false);
        view.m_DecorateLight = light.transform;
        BoxCollider2D grainTarget = Box("GrainSpot", scene2, 3.5f, 0.5f, 2, 3);
        view.m_Grains = new Transform[2];
        view.m_GrainMat = new Material[3];
        // There are three grain materials (Grain0–Grain2) but two grain emitters.
        for (int i = 0; i < 3; i++) view.m_GrainMat[i] = new Material(Shader.Find("Particles/Additive")) { name = "Grain" + i };
        for (int i = 0; i < 2; i++)
        {
            view.m_Grains[i] = Obj("Grain" + i, scene2).transform;
            // The emitters sit at x = -3.5 and 3.5 (i·7 - 3.5), both at y = 3.5, and start hidden.
            view.m_Grains[i].localPosition = new Vector3(i * 7 - 3.5f, 3.5f, 0);
            GameObject ps = Obj("ParticleSystem", view.m_Grains[i]);
            ps.AddComponent<ParticleSystem>();
            ps.AddComponent<ParticleSystemRenderer>();
            view.m_Grains[i].gameObject.SetActive(false);
        }
        view.m_Basket = Obj("Basket", scene2).transform;
        view.m_Basket.gameObject.AddComponent<Animator>();
        view.m_Star = Obj("Star", scene2).transform;
        PartyParticle(view.m_Star);
        view.m_Star.gameObject.SetActive(false);
        view.bgColorSprite = Sprite("FloorColor", scene2, 0, -3);
        PartyParticle(view.bgColorSprite.transform);
        view.bgPaintSprite = Sprite("FloorPaint", scene2, 0, -3);
        view.m_DeskMesh = Sprite("DeskMesh", scene2, 0, -3);
        view.m_DeskMesh.gameObject.SetActive(false);

        // the UI: left bars, top buttons, the progress (check list) button and the popup openers on the right
        PartyDecoaUIController ui = Ui<PartyDecoaUIController>("UI", canvas);
        page.uiController = ui;
        Transform left = Ui<RectTransform>("Left", ui.transform, -568).transform;
        Transform top = Ui<RectTransform>("Top", ui.transform, 0, 384).transform;
        Transform right = Ui<RectTransform>("Right", ui.transform, 568).transform;
        ui.btnHome = Ui<RectTransform>("BtnHome", top, -480, 100);
        Touch(ui.btnHome, ui.btnHome.gameObject.AddComponent<CommUIButtonController>(), "OnClickMapButton");
        ui.btnStore = Ui<RectTransform>("BtnStore", top, -360, 100);
        Touch(ui.btnStore, ui.btnStore.gameObject.AddComponent<CommUIButtonController>(), "OnClickStore");
        ui.btnMoregame = Ui<RectTransform>("BtnMoregame", top, -240, 100);
        ui.btnProgress = Ui<RectTransform>("BtnProgress", right, 100, 250);
        Touch(ui.btnProgress, ui, "ShowChecklistPopup", ui.btnProgress);
        ui.m_WhiteMask = Ui<Image>("WhiteMask", ui.transform);
        ui.m_WhiteMask.gameObject.SetActive(false);
        ui.firstBar = Ui<RectTransform>("FirstBar", left, -90);
        Ui<Image>("Bg", ui.firstBar);
        // This order must match Tool1–Tool5: tool i drops on targets[i - 1] and calls
        // OnTool<i>Hover.
        Collider2D[] targets = { bgTarget, lightTarget, Box(view.m_Decorate1, 2, 3), Box(view.m_Decorate2, 2, 3), grainTarget };
        // The tools stack at y = 300 - 100·i: 200, 100, 0, -100, -200.
        for (int i = 1; i <= 5; i++) Tool<CollisionTriggerTool>("Tool" + i, ui.firstBar, 0, 300 - 100 * i, view, "OnTool" + i + "Hover", targets[i - 1]);
        CollisionTriggerTool tool2 = ui.firstBar.Find("Tool2").GetComponent<CollisionTriggerTool>();
        // Start gets the tool itself while end gets its UGUIDrag, so the two handlers take
        // different argument types.
        tool2.onToolStart.AddPersistentCall(view, "OnTool2StartDrag", tool2);
        tool2.onToolEnd.AddPersistentCall(view, "OnTool2EndDrag", tool2.GetComponent<UGUIDrag>());
        ui.secondBar = Ui<RectTransform>("SecondBar", left, -120);
        Ui<RectTransform>("Content", Ui<RectTransform>("Viewport", Ui<RectTransform>("ScrollBar", ui.secondBar).transform).transform);
        Btn("BtnClose", ui.secondBar, 0, 260, ui, "HideSecondBar", true);
        // Light icons pass 1–3, while the balloon, drum and grain icons pass 0–2.
        ui.m_LightIcons = PartyIcons("LightIcons", ui.transform, 3, view, "ChangeBg", 1);
        ui.m_BalloonIcons = PartyIcons("BalloonIcons", ui.transform, 3, view, "ChangeBalloon");
        ui.m_DurmIcons = PartyIcons("DrumIcons", ui.transform, 3, view, "ChangeDrum");
        ui.m_GrainIcons = PartyIcons("GrainIcons", ui.transform, 3, view, "ChangeGrain");
        Opener("BtnDecoaLight", right, -88, 150, ui, "ShowDecoaLightPopup");
        Opener("BtnBasket", right, -88, 50, ui, "ShowBasketPopup");
        // The star button calls the view, not the UI controller.
        Opener("BtnStar", right, -88, -50, view, "LoadStarPath");

        // the end story: the singer's skeleton with the guitar and drum slots, shown when the five steps are done
        PartyDecoaStoryController story = Obj("Story", page.transform).AddComponent<PartyDecoaStoryController>();
        // The story is built hidden and held by the page until it is shown.
        story.gameObject.SetActive(false);
        page.storyController = story;
        story.preLoadTextures = StreamingTextures("Level_Party/endanim1.png", "Level_Party/endanim2.png");
        story.m_EndAnimMat1 = new Material(Shader.Find("Unlit/Transparent"));
        story.m_EndAnimMat2 = new Material(Shader.Find("Unlit/Transparent"));
        story.m_StorySkAnimator = Obj("Vanessa", story.transform).AddComponent<SkeletonAnimation>();
        Skeleton skeleton = story.m_StorySkAnimator.skeleton;
        skeleton.Slots.Add(new Slot("guitar") { attachment = new RegionAttachment("guitar") { Width = 300, Height = 120 } });
        var drums = new Dictionary<string, Attachment>();
        for (int i = 0; i < 3; i++) drums["drum_" + i] = new RegionAttachment("drum_" + i);
        // The skin entry "drum_0" holds all three drum attachments; the slot starts on drum_0.
        skeleton.Skin["drum_0"] = drums;
        skeleton.Slots.Add(new Slot("drum_0") { attachment = drums["drum_0"] });
        Button skip = Btn("BtnSkip", canvas, 480, -300, view, "OnClickSkip");
        // Scale zero hides the skip button while it stays active; the story and the view hold the
        // same transform.
        skip.transform.localScale = Vector3.zero;
        story.btnSkip = view.btnSkip = skip.transform;

        PartyFloorPaint(canvas, right);
    }

    /// <summary>The floor paint popup: pens, stickers, floor colours and desk cloths on a second bar, a painting canvas over the floor.</summary>
    static void PartyFloorPaint(Transform canvas, Transform right)
    {
        FloorPaintPopupController floor = Ui<FloorPaintPopupController>("FloorPaintPopup", canvas);
        floor.mask = Ui<Image>("Mask", floor.transform);
        floor.mask.color = new Color(0, 0, 0, 0.5f);
        Transform box = floor.container = Ui<RectTransform>("Container", floor.transform);
        floor.bg = Ui<Image>("Bg", box);
        floor.bg.gameObject.layer = LayerMask.NameToLayer("UI");
        // The 600 × 400 box matches the paint canvas size and the Rect corners at (±300, ±200).
        Box(floor.bg, 600, 400);
        floor.m_Mesh = Ui<Image>("Mesh", box);
        floor.m_Mesh.gameObject.SetActive(false);
        floor.paintCanvas = Obj("Paint", box).AddComponent<RenderTexturePainter>();
        // A scale of 100 makes one painter unit cover 100 UI pixels, as in the lipstick popup.
        floor.paintCanvas.transform.localScale = new Vector3(100, 100, 1);
        floor.paintCanvas.paintType = RenderTexturePainter.PaintType.DrawLine;
        floor.paintCanvas.canvasWidth = 600;
        floor.paintCanvas.canvasHeight = 400;
        floor.paintCanvas.penTex = Resources.Load<Texture2D>("Level_Party/DeskPaint/pen");
        floor.stickerContainer = Obj("Stickers", box).transform;
        floor.stickerContainer.localScale = new Vector3(100, 100, 1);
        floor.stickerContainer.gameObject.layer = LayerMask.NameToLayer("DropLayer");
        floor.maskMat = new Material(Shader.Find("Sprites/Default"));
        floor.rect = Obj("Rect", box).transform;
        Obj("TopLeft", floor.rect).transform.localPosition = new Vector3(-300, 200, 0);
        Obj("BottomRight", floor.rect).transform.localPosition = new Vector3(300, -200, 0);
        floor.screenShotCamera = Obj("ScreenShotCamera", floor.transform).AddComponent<Camera>();
        floor.screenShotCamera.gameObject.SetActive(false);
        floor.secondContent = Ui<RectTransform>("Content", box, 420);
        // Pen and sticker icons pass themselves (first = -1); desk cloth icons pass 0 and 1.
        floor.penIcons = PartyIcons("PenIcons", floor.transform, 3, floor, "ChangePenColor", -1);
        floor.stickerIcons = PartyIcons("StickerIcons", floor.transform, 2, floor, "AddSticker", -1);
        floor.bgColorIcons = Ui<RectTransform>("BgColorIcons", floor.transform);
        floor.m_DeskMeshIcons = PartyIcons("DeskMeshIcons", floor.transform, 2, floor, "ChangeDeskMesh");
        Color[] colors = { new Color(1, 0, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1) };
        for (int i = 0; i < 3; i++)
        {
            // Pen icon 0 gets no colour swatch; pens 1 and 2 show red and blue. All three floor
            // colour toggles get their own colour.
            if (i > 0) Ui<Image>("Color", floor.penIcons.GetChild(i)).color = colors[i - 1];
            // There are only two sticker icons, so only i = 0 and 1 get one.
            if (i < 2) Ui<Image>("Icon", floor.stickerIcons.GetChild(i));
            Toggle t = Ui<Toggle>("Item_" + i, floor.bgColorIcons, 0, 150 - 100 * i);
            // Floor colour toggles start off, and each passes its own object to ChangeBgColor.
            t.isOn = false;
            t.graphic = Ui<Image>("Check", t.transform);
            Ui<Image>("Color", t.transform).color = colors[i];
            t.onValueChanged.AddPersistentCall(floor, "ChangeBgColor", t.gameObject);
        }
        RectTransform[] bars = { floor.penIcons, floor.stickerIcons, floor.bgColorIcons, floor.m_DeskMeshIcons };
        // Tab0–Tab3 open the bars in this array's order, stacked from y = 150 down to -150.
        for (int i = 0; i < 4; i++) Btn("Tab" + i, box, -420, 150 - 100 * i, floor, "ShowSecondBar", bars[i]);
        Btn("BtnClear", box, 420, 300, floor, "Clear");
        Btn("BtnClose", box, 500, 300, floor, "Close");
        // The popup is built hidden; BtnFloorPaint shows it through SetActive(true).
        floor.gameObject.SetActive(false);
        Btn("BtnFloorPaint", right, -88, -150, floor.gameObject, "SetActive", true);
    }
}
