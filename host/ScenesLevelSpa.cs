// Level 5, Level_Spa: what SpaPageManager, SpaPageViewController, SpaPageUIController and SpaPageStoryController read, and the
// wiring their inspector would hold. World: 100 px a unit, the girl in the middle; the UI bar on the left edge of the Canvas.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the story and the hidden game view under one "Level" root, then the UI and the
    /// next-app panel, and hands all three controllers to the page manager.
    /// </summary>
    static void Level_Spa()
    {
        Transform canvas = LevelCommon();
        SpaPageManager page = LevelPage<SpaPageManager>();
        // The preload list joins two textures and four sprites from StreamingAssets.
        page.preLoadTextures = MapAssets(StreamingTextures("Level_Spa/Girl.png", "Level_Spa/Anim1.png"), MapStreamingSprites(
            "Level_Spa/bg.jpg", "Level_Spa/ClothOnFloor.png", "Level_Spa/Hairband.png", "Level_Spa/Bag.png"));
        page.m_Anim1Mat = new Material(Shader.Find("Unlit/Transparent"));
        page.bgMusic = Resources.Load<AudioClip>("Level_Spa/bgm");
        page.m_NextAppBgm = Resources.Load<AudioClip>("Level_Spa/nextappbgm");

        // the stories: an animation and a skip button; the view of the game is shown when the story ends
        Transform level = Obj("Level").transform;
        // "Level" is the only root made here besides the shared ones, so Build's activation shows
        // the story, while the view stays off because it deactivates itself.
        SpaPageStoryController story = Obj("Story", level).AddComponent<SpaPageStoryController>();
        story.m_StoryAnim = Obj("StoryAnim", story.transform).AddComponent<Animator>();
        story.m_StoryAnim.gameObject.SetActive(false);
        story.m_Bgm = Resources.Load<AudioClip>("Level_Spa/storybgm");
        story.m_ChangeBgm = Resources.Load<AudioClip>("Level_Spa/changebgm");
        Image skip = Ui<Image>("BtnSkip", canvas, 480, -330);
        Touch(skip, story, "OnClickSkip");
        // The skip button is both scaled to zero and inactive. It only appears when the story
        // controller, which holds it as btnSkip, shows it.
        skip.transform.localScale = Vector3.zero;
        skip.gameObject.SetActive(false);
        story.btnSkip = skip.transform;
        page.storyController = story;

        SpaPageViewController view = Obj("View", level).AddComponent<SpaPageViewController>();
        // The view is switched off before Build activates "Level", so its components do not Awake
        // with the scene.
        view.gameObject.SetActive(false);
        page.viewController = SpaView(view);
        // SpaUi must run after SpaView. It reads m_Girl, m_BagRoot and the Tear, Water, Blood and
        // Face objects that SpaView makes under the girl.
        page.uiController = SpaUi(canvas, view);

        // the next-app story, over everything at the end
        page.nextStory = Ui<RectTransform>("NextStory", canvas);
        Image nextBg = Ui<Image>("Bg", page.nextStory);
        nextBg.color = new Color(0, 0, 0, 0);
        ((RectTransform)nextBg.transform).sizeDelta = new Vector2(1136, 768);
        Ui<Text>("Text", page.nextStory);
        page.nextStory.gameObject.SetActive(false);
    }

    // a spot the tools are dragged onto: a sprite with its box
    static BoxCollider2D SpaZone(string name, Transform parent, float x, float y, float w, float h)
    {
        // Returns the collider, not the sprite, so the result can be passed straight to Tool as a
        // target.
        return Box(Sprite(name, parent, x, y), w, h);
    }

    static SpaPageViewController SpaView(SpaPageViewController view)
    {
        view.m_Container = Obj("Container", view.transform).transform;
        view.bg = Sprite("Bg", view.m_Container);
        view.m_GirlMat = new Material(Shader.Find("Unlit/Transparent"));

        // the girl comes in from the right; her animation's slots are switched on and off by the steps
        view.m_Girl = Obj("Girl", view.m_Container).transform;
        // x 8 is past the view's right edge, which is 5.68 units from the middle (11.36 / 2), so
        // the girl starts out of sight.
        view.m_Girl.localPosition = new Vector3(8, 0, 0);
        Transform slots = Obj("slots", Obj("AnimRoot", view.m_Girl).AddComponent<Animator>().transform).transform;
        foreach (string slot in new[] { "skirt1", "skirt2", "shirt", "red", "luanfa", "shoes" })
            Sprite(slot, Obj(slot, slots).transform);
        // Tear1 and Tear2 sit at x -0.25 and 0.25, y 1.55. SpaUi finds these zones by name, so
        // renaming one breaks its tool's lookup.
        foreach (string tear in new[] { "Tear1", "Tear2" }) SpaZone(tear, view.m_Girl, tear == "Tear1" ? -0.25f : 0.25f, 1.55f, 0.3f, 0.3f);
        foreach (string drop in new[] { "Water1", "Water2" }) SpaZone(drop, view.m_Girl, drop == "Water1" ? -0.8f : 0.8f, 0.3f, 0.3f, 0.3f);
        foreach (string spot in new[] { "Blood1", "Blood2" }) SpaZone(spot, view.m_Girl, spot == "Blood1" ? -0.3f : 0.3f, -1.6f, 0.3f, 0.3f);
        view.m_Hairband = Sprite("Hairband", view.m_Girl, 0, 2.3f).transform;
        view.m_Hairband.gameObject.SetActive(false);
        view.m_ClothOnFloor = Sprite("ClothOnFloor", view.m_Container, -1.8f, -3f).transform;
        view.m_ClothOnFloor.gameObject.SetActive(false);

        // the bag: shown by the bag tool, then the four things on the floor go into it
        view.m_BagRoot = Obj("BagRoot", view.m_Container).transform;
        view.m_BagRoot.localPosition = new Vector3(3, -1.6f, 0);
        view.m_BagRoot.gameObject.SetActive(false);
        view.m_Bag = Sprite("Bag", view.m_BagRoot).transform;
        view.m_Bag.gameObject.SetActive(false);
        // The four sprites run left to right: i = 1..4 gives x -0.45, -0.15, 0.15, 0.45, all at y
        // 0.3.
        for (int i = 1; i <= 4; i++) Sprite("InBagPart" + i, view.m_Bag, -0.45f + 0.3f * (i - 1), 0.3f).gameObject.SetActive(false);
        // The bag's collider is the only target of the four floor items.
        view.m_BagCollider = SpaZone("BagCollider", view.m_Bag, 0, 0, 1.2f, 1).transform;
        view.m_DragObject = new Transform[4];
        // Floor x positions of Item1..Item4, all at y -3.1.
        float[] floor = { -2.6f, -1.6f, 1.6f, 4.6f };
        for (int i = 0; i < 4; i++)
        {
            SpriteRenderer item = Sprite("Item" + (i + 1), view.m_Container, floor[i], -3.1f);
            Box(item, 0.5f, 0.5f);
            // Dragging is off until the code that shows the bag enables it.
            item.gameObject.AddComponent<SpriteDrag>().enabled = false;
            SpriteCollisionTriggerTool tool = item.gameObject.AddComponent<SpriteCollisionTriggerTool>();
            tool.cols = new Collider2D[] { view.m_BagCollider.GetComponent<Collider2D>() };
            // sendHoverOnce is set so the bag-hover event fires just once for each item.
            tool.sendHoverOnce = true;
            tool.onHover.AddPersistentCall(view, "OnHoverBag", tool);
            // The hover tool starts disabled along with the drag.
            tool.enabled = false;
            view.m_DragObject[i] = item.transform;
        }
        // Pairs each sprite renderer with the sprite path it shows. The paths are the same as the
        // sprite paths in the preload list.
        view.m_SpriteRenddererList = new[]
        {
            new SpriteRendererInfo { m_SpriteRenderer = view.m_ClothOnFloor.GetComponent<SpriteRenderer>(), m_ImageName = "Level_Spa/ClothOnFloor.png" },
            new SpriteRendererInfo { m_SpriteRenderer = view.m_Hairband.GetComponent<SpriteRenderer>(), m_ImageName = "Level_Spa/Hairband.png" },
            new SpriteRendererInfo { m_SpriteRenderer = view.m_Bag.GetComponent<SpriteRenderer>(), m_ImageName = "Level_Spa/Bag.png" },
        };

        // foam on the face: the cheeks at first, the whole face once the hairband holds the hair back
        Transform face = Obj("Face", view.m_Girl).transform;
        face.localPosition = new Vector3(0, 1.5f, 0);
        view.m_FullFaceCheckData = new ScribbleCheckData { gridSize = new Vector2(30, 30) };
        // Five check points across the face, i = -2..2 gives x -0.4, -0.2, 0, 0.2, 0.4.
        for (int i = -2; i <= 2; i++) view.m_FullFaceCheckData.checkPoints.Add(new Vector2(i * 0.2f, 0));
        return view;
    }

    static SpaPageUIController SpaUi(Transform canvas, SpaPageViewController view)
    {
        SpaPageUIController ui = Ui<SpaPageUIController>("UI", canvas);
        // The anchors sit at the Canvas edges: top y 384 is half of 768, left and right x ±568 are
        // half of 1136.
        Transform top = Ui<RectTransform>("Top", ui.transform, 0, 384).transform;
        Transform left = Ui<RectTransform>("Left", ui.transform, -568, 0).transform;
        Transform right = Ui<RectTransform>("Right", ui.transform, 568, 0).transform;
        ui.btnHome = Ui<RectTransform>("BtnHome", top, -500, 100);
        Touch(ui.btnHome, ui.btnHome.gameObject.AddComponent<CommUIButtonController>(), "OnClickHomeButton");
        ui.btnStore = Ui<RectTransform>("BtnStore", top, 500, 100);
        Touch(ui.btnStore, ui.btnStore.gameObject.AddComponent<CommUIButtonController>(), "OnClickStore");
        ui.btnMoregame = Ui<RectTransform>("BtnMoregame", top, -380, 100);
        ui.btnProgress = Ui<RectTransform>("BtnProgress", right, 100, 200);
        ui.btnProgress.gameObject.AddComponent<Image>();
        Touch(ui.btnProgress, ui, "ShowChecklistPopup", ui.btnProgress);
        Image notebook = Ui<Image>("BtnNotebook", right, -88, 80);
        Touch(notebook, ui, "ShowNotebookPopup", notebook.transform);
        // The hand tip and the white flash are children of the Canvas, not of the UI object.
        ui.handTip = Ui<RectTransform>("HandTip", canvas);
        Ui<Image>("Image", ui.handTip);
        ui.handTip.gameObject.SetActive(false);
        ui.m_WhiteMask = Ui<Image>("WhiteMask", canvas);
        ui.m_WhiteMask.rectTransform.sizeDelta = new Vector2(1136, 768);
        ui.m_WhiteMask.gameObject.SetActive(false);
        // FristBar1 has no children.
        ui.m_FristBar1 = Ui<RectTransform>("FristBar1", left, -90, 0);

        // the first bar: six tools slide in (children 1-6), the others wait beside them
        RectTransform bar = ui.m_FristBar2 = Ui<RectTransform>("FristBar2", left, -90, 0);
        Ui<Image>("Bg", bar);
        Transform girl = view.m_Girl;
        // SpaZone's collider is the Clothes tool's target. The zone sits on the girl, 0.1 units
        // above her origin.
        Tool<CollisionTriggerTool>("Clothes", bar, 0, 300, view, "OnHoverClothes", SpaZone("ClothesZone", girl, 0, 0.1f, 0.8f, 0.8f));
        // Find looks only at the girl's direct children by name, so these must match the names
        // made in SpaView.
        CollisionTriggerTool tissue = Tool<CollisionTriggerTool>("Tissue", bar, 0, 190, view, "OnHoverTear", girl.Find("Tear1"), girl.Find("Tear2"));
        tissue.onToolStart.AddPersistentCall(ui, "Tool1ShowAnim", tissue.GetComponent<UGUIDrag>());
        // Fully transparent at first. It becomes both the drag target and the trigger point below.
        Image sheet = Ui<Image>("Target", tissue.transform);   // the sheet pulled out of the box, shown while dragged
        sheet.color = new Color(1, 1, 1, 0);
        tissue.GetComponent<UGUIDrag>().dragTarget = tissue.GetComponent<UGUIDrag>().triggerPos = sheet.transform;
        Ui<Image>("Image", Ui<RectTransform>("Paper", tissue.transform, 0, 17.4f));
        Tool<CollisionTriggerTool>("Towel", bar, 0, 80, view, "OnHoverWater", girl.Find("Water1"), girl.Find("Water2"));
        Tool<CollisionTriggerTool>("Shoes", bar, 0, -30, view, "OnTool4Hover", SpaZone("FeetZone", girl, 0, -2.9f, 1, 0.5f));
        CollisionTriggerTool puff = Tool<CollisionTriggerTool>("Puff", bar, 0, -140, view, "OnHoverBlood", girl.Find("Blood1"), girl.Find("Blood2"));
        Obj("Particle", puff.transform).AddComponent<ParticleSystem>();
        Tool<CollisionTriggerTool>("Hairband", bar, 0, -250, view, "OnTool1Hover", SpaZone("HairZone", girl, 0, 2.3f, 1, 0.4f));
        // The bag zone lives under m_BagRoot, which stays inactive until the bag tool's step shows
        // it.
        Tool<CollisionTriggerTool>("BagTool", bar, 110, 300, view, "OnTool5Hover", SpaZone("BagZone", view.m_BagRoot, 0, 0, 1.2f, 1));

        // the foam bottle, and the shower (Tool6) that takes its place once the face is foamed
        FoamTool foam = view.foamTool = Tool<FoamTool>("Foam", bar, 110, 190);
        foam.checkData = new ScribbleCheckData { gridSize = new Vector2(30, 30) };
        // Two check points, at x -0.4 and 0.4.
        foreach (float x in new[] { -0.4f, 0.4f }) foam.checkData.checkPoints.Add(new Vector2(x, 0));
        foam.foamPrefab = Sprite("Foam", Obj("Prefabs", view.transform).transform).transform;
        // Deactivates the "Prefabs" parent, so the foam template is never drawn itself.
        foam.foamPrefab.parent.gameObject.SetActive(false);
        // Foam is added under the girl's Face object, 1.5 units above her origin.
        foam.foamAddContainer = girl.Find("Face");
        // When the foam is complete, the view's OnTool5Complete receives the foam tool.
        foam.onAddComplete.AddPersistentCall(view, "OnTool5Complete", foam);
        foam.onToolStart.AddPersistentCall(ui, "Tool2ShowAnim", foam.GetComponent<UGUIDrag>());
        Ui<RectTransform>("Gai", foam.transform, 0, 17);
        FoamCleanTool shower = Tool<FoamCleanTool>("Tool6", bar, 110, 190);
        // The shower cleans the foam that this FoamTool laid down.
        shower.foamTools = new[] { foam };
        // The trigger radius is 0.5.
        shower.GetComponent<UGUIDrag>().triggerRadius = 0.5f;
        // When cleaning is complete, the view's OnTool6Complete receives the shower.
        shower.onCleanComplete.AddPersistentCall(view, "OnTool6Complete", shower);
        shower.onToolStart.AddPersistentCall(ui, "Tool6ShowAnim", shower.GetComponent<UGUIDrag>());
        Ui<Image>("Image", shower.transform).gameObject.SetActive(false);
        shower.gameObject.SetActive(false);
        return ui;
    }
}
