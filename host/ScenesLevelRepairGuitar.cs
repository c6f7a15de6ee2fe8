// Level 1, the guitar repair: what RepairGuitarPageManager, its UI, view and story controllers, the two Guitar objects and the tools read.
// The guitar stands at world (1.5, 0); the tool bars slide in at the screen's left edge, the top buttons from above, the progress
// button from the right (each bar and button is placed from a parent at its anchor, as its anchoredPosition is set from there).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Level_RepairGuitar()
    {
        Transform canvas = LevelCommon();
        RepairGuitarPageManager page = LevelPage<RepairGuitarPageManager>();
        page.preLoadTextures = MapAssets(MapStreamingSprites(System.Array.ConvertAll(new[] { "bg.jpg", "Sling_broken1.png",
            "Sling_broken2.png", "GuitarBody.png", "Guitar_broken.png", "crack1.png", "crack2.png", "crack3.png", "Guitar_unbroken.png",
            "Wire.png", "Glue.png", "Sling.png" }, n => "Level_RepairGuitar/" + n)),
            StreamingTextures("Level_RepairGuitar/LevelAnim1.png", "Level_RepairGuitar/GuitarPaintPopup/Shadow.png"));
        page.m_Anim1Mat = new Material(Shader.Find("Unlit/Transparent"));
        page.bgMusic = Resources.Load<AudioClip>("Level_RepairGuitar/bgm");

        // the view (shown when the story ends): the guitar, the screenshot guitar on its own layer, and the tools' targets
        RepairGuitarViewController view = Obj("GameView").AddComponent<RepairGuitarViewController>();
        s_Roots.Remove(view.gameObject);  // stays inactive until the story starts the game
        view.bg = Obj("Bg", view.transform).AddComponent<SpriteRenderer>();
        view.m_Guitar = GuitarObj("Guitar", view.transform, 0);
        view.m_CustomPaintSR = view.m_Guitar.m_CustomPaint;
        view.m_ScreenShotGuitar = GuitarObj("ScreenShotGuitar", view.transform, LayerMask.NameToLayer("ScreenShotGuitarLayer"));
        Guitar g = view.m_Guitar;
        Collider2D neck = Target("Neck", g.transform, 0, 1.2f, 0);
        Collider2D[] cracks = new Collider2D[3];
        SpriteRenderer[] crackSprites = { g.m_Crack1, g.m_Crack2, g.m_Crack3 };
        for (int i = 0; i < 3; i++)
        {
            cracks[i] = Target("Crack" + (i + 1) + "Collider", g.transform, crackSprites[i].transform.localPosition.x, crackSprites[i].transform.localPosition.y, 4);
            cracks[i].gameObject.AddComponent<ColliderLink>().m_LinkObject = crackSprites[i].transform;
        }
        Collider2D sling = Target("SlingCollider", g.transform, -0.9f, 0.2f, 5);
        Collider2D paint = Target("PaintCollider", g.transform, 0, -1f, 0);
        Collider2D paster = Target("PasterCollider", g.transform, 0.3f, -1.6f, 0);
        Collider2D wire = Target("WireCollider", g.transform, 0, 0.4f, 0);

        // the story: background, the begin animation and its skip button
        RepairGuitarStoryController story = Obj("Story").AddComponent<RepairGuitarStoryController>();
        story.m_Bg = Obj("Bg", story.transform).AddComponent<SpriteRenderer>();
        story.m_BeginAnimator = Obj("BeginAnim", story.transform).AddComponent<Animator>();
        story.m_Bgm = Resources.Load<AudioClip>("Level_RepairGuitar/bgm_story");
        Image skip = Ui<Image>("BtnSkip", canvas, 480, -300);
        skip.gameObject.AddComponent<Button>().onClick.AddPersistentCall(story, "OnClickSkip");
        skip.transform.localScale = Vector3.zero;
        skip.gameObject.SetActive(false);
        story.btnSkip = skip.transform;

        // the UI: first bar with the glue, second bar with tools 1-5, the paster bar, the top buttons and the white flash
        RepairGuitarUIController ui = Ui<RepairGuitarUIController>("UI", canvas);
        Transform left = Ui<RectTransform>("Left", ui.transform, -568, 0);
        ui.m_FristBar1 = Ui<RectTransform>("FirstBar1", left, -90, 0);
        Ui<Image>("Bg", ui.m_FristBar1);
        Tool<CollisionTriggerTool>("Glue", ui.m_FristBar1, 0, 100, view, "OnHoverCrashedGuitar", neck);
        ui.m_FristBar2 = Ui<RectTransform>("FirstBar2", left, -90, 0);
        Ui<Image>("Bg", ui.m_FristBar2);
        Tool<CollisionTriggerTool>("Tool1", ui.m_FristBar2, 0, 240, view, "OnTool1Hover", cracks);
        Tool<CollisionTriggerTool>("Tool2", ui.m_FristBar2, 0, 120, view, "OnTool2Hover", sling);
        Ui<ParticleSystem>("Spray", Tool<CollisionTriggerTool>("Tool3", ui.m_FristBar2, 0, 0, view, "OnTool3Hover", paint).transform);
        Tool<CollisionTriggerTool>("Tool4", ui.m_FristBar2, 0, -120, view, "OnTool4Hover", paster);
        Tool<CollisionTriggerTool>("Tool5", ui.m_FristBar2, 0, -240, view, "OnTool5Hover", wire);
        ui.m_SecondBar = Ui<RectTransform>("SecondBar", left, -120, 0);
        Ui<RectTransform>("Content", Ui<RectTransform>("Viewport", Ui<RectTransform>("ScrollBar", ui.m_SecondBar)));
        Btn("BtnClose", ui.m_SecondBar, 0, 330, ui, "HideSecondBar", true);
        ui.m_SecondBar.gameObject.SetActive(false);
        ui.m_PasterIcons = Ui<RectTransform>("PasterIcons", ui.transform, 2000, 2000);
        ui.m_PasterIcons.sizeDelta = new Vector2(120, 500);
        for (int i = 0; i < 4; i++)
        {
            Image icon = Ui<Image>("Item_" + i, ui.m_PasterIcons, 0, 180 - 120 * i);
            icon.gameObject.AddComponent<ToolIconButton>();
            icon.gameObject.AddComponent<Button>().onClick.AddPersistentCall(view, "AddPaster", icon.gameObject);
            Ui<Image>("Icon", icon.transform).sprite = Resources.Load<Sprite>("Level_RepairGuitar/Paster/paster" + i);
        }
        view.m_DefaultPaster = ui.m_PasterIcons.GetChild(0).gameObject;
        ui.m_PasterIcons.gameObject.SetActive(false);
        Transform top = Ui<RectTransform>("Top", ui.transform, 0, 384);
        ui.btnHome = Ui<RectTransform>("BtnHome", top, -480, 100);
        Touch(ui.btnHome, ui.btnHome.gameObject.AddComponent<CommUIButtonController>(), "OnClickMapButton");
        ui.btnStore = Ui<RectTransform>("BtnStore", top, -360, 100);
        Touch(ui.btnStore, ui.btnStore.gameObject.AddComponent<CommUIButtonController>(), "OnClickStore");
        ui.btnMoregame = Ui<RectTransform>("BtnMoregame", top, -240, 100);
        ui.btnProgress = Ui<RectTransform>("BtnProgress", Ui<RectTransform>("Right", ui.transform, 568, 0), 100, 250);
        Touch(ui.btnProgress, ui, "ShowChecklistPopup", ui.btnProgress);
        ui.m_WhiteMask = Ui<Image>("WhiteMask", ui.transform);
        ui.m_WhiteMask.gameObject.SetActive(false);

        page.uiController = ui;
        page.viewController = view;
        page.storyController = story;
    }

    /// <summary>A guitar: neck, body, cracks (each with its glue), glue, strap (whole and broken), wire, custom paint, pasters. The
    /// screenshot guitar (layer given) has its camera and the corners of its shot instead of the cracks, glue and strap.</summary>
    static Guitar GuitarObj(string name, Transform parent, int layer)
    {
        Guitar g = Obj(name, parent).AddComponent<Guitar>();
        g.transform.localPosition = new Vector3(1.5f, 0, 0);
        SpriteRenderer Part(string part, float x, float y)
        {
            SpriteRenderer sr = Obj(part, g.transform).AddComponent<SpriteRenderer>();
            sr.transform.localPosition = new Vector3(x, y, 0);
            sr.gameObject.layer = layer;
            return sr;
        }
        g.m_GuitarShank = Part("Shank", 0, 1.5f);
        g.m_GuitarBoday = Part("Body", 0, -1f);
        g.m_Wire = Part("Wire", 0, 0.4f);
        g.m_CustomPaint = Part("CustomPaint", 0, -1f);
        g.m_PasterContainer = Part("Pasters", 0.3f, -1.6f).transform;
        g.m_PasterSpriteMat = new Material(Shader.Find("Sprites/Default"));
        if (layer != 0)
        {
            g.m_ScreenShotCamera = Obj("ShotCamera", g.transform).AddComponent<Camera>();
            g.m_ScreenShotCamera.gameObject.SetActive(false);
            g.m_Rect = Obj("Rect", g.transform).transform;
            Obj("TopLeft", g.m_Rect).transform.localPosition = new Vector3(-2, 3, 0);
            Obj("BottomRight", g.m_Rect).transform.localPosition = new Vector3(2, -3, 0);
            return g;
        }
        g.m_Crack1 = Part("Crack1", -0.5f, -1f);
        g.m_Crack2 = Part("Crack2", 0.4f, -0.6f);
        g.m_Crack3 = Part("Crack3", 0, -1.8f);
        foreach (SpriteRenderer crack in new[] { g.m_Crack1, g.m_Crack2, g.m_Crack3 })
            Obj("Glue", crack.transform).AddComponent<SpriteRenderer>().gameObject.SetActive(false);
        g.m_Glue = Part("Glue", 0, 1.2f);
        g.m_Glue.gameObject.SetActive(false);
        g.m_Sling = Part("Sling", -0.9f, 0.2f);
        g.m_Sling_Broken1 = Part("SlingBroken1", -0.9f, 0.8f);
        g.m_Sling_Broken2 = Part("SlingBroken2", -0.9f, -0.4f);
        return g;
    }

    /// <summary>A tool's target: a box collider on the guitar, with the points P1..Pn its tool moves along.</summary>
    static Collider2D Target(string name, Transform guitar, float x, float y, int points)
    {
        BoxCollider2D box = Box(name, guitar, x, y, 0.6f, 0.6f);
        for (int i = 1; i <= points; i++) Obj("P" + i, box.transform).transform.localPosition = new Vector3(0.1f * i - 0.3f, 0.25f - 0.1f * i, 0);
        return box;
    }
}
