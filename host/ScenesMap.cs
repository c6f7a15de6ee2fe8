// The Story page and the Map page scenes: what StoryPageManager, MapPageManager, MapPageViewController and MapUIController read.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Wraps each path in an Asset marked as a StreamingAssets sprite. Array.ConvertAll returns a
    /// new array of the same length and order.
    /// </summary>
    static BasePageManager.Asset[] MapStreamingSprites(params string[] paths)
    {
        return Array.ConvertAll(paths, p => new BasePageManager.Asset
        {
            folder = BasePageManager.AssetPath.StreamingAssets,
            type = BasePageManager.AssetType.Sprite,
            path = p
        });
    }

    /// <summary>
    /// Returns a new array with a's entries first, then b's. Neither input is changed. This keeps
    /// streaming textures ahead of sprites in a preload list.
    /// </summary>
    static BasePageManager.Asset[] MapAssets(BasePageManager.Asset[] a, BasePageManager.Asset[] b)
    {
        BasePageManager.Asset[] all = new BasePageManager.Asset[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }

    static void StoryPage()
    {
        Transform canvas = Common();
        StoryPageManager story = Obj("StoryPageManager").AddComponent<StoryPageManager>();
        // The preload list ends up with six entries: the three page textures, then the three
        // background sprites.
        story.preLoadTextures = MapAssets(StreamingTextures("StoryPage/Page1.png", "StoryPage/Page2.png", "StoryPage/Page3.png"),
            MapStreamingSprites("StoryPage/Bg1.jpg", "StoryPage/Bg2.jpg", "StoryPage/Bg3.jpg"));
        story.m_Bg = Obj("Bg").AddComponent<SpriteRenderer>();
        story.gameView = Obj("GameView").transform;
        story.page1 = Obj("Page1", story.gameView).AddComponent<Animator>();
        story.page2 = Obj("Page2", story.gameView).AddComponent<Animator>();
        story.page3 = Obj("Page3", story.gameView).AddComponent<Animator>();
        // All three pages start at zero scale, so none is visible until something scales it up.
        foreach (Animator page in new[] { story.page1, story.page2, story.page3 }) page.transform.localScale = Vector3.zero;
        // Each page gets its own material instance, so changing one page's material leaves the
        // other two alone.
        story.m_Page1AnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        story.m_Page2AnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        story.m_Page3AnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        story.txtTop = Ui<RawImage>("TxtTop", canvas, 0, 300);
        story.m_TextInfo = Ui<Text>("TextInfo", canvas, 0, -300);
        story.m_Mask = Ui<Image>("Mask", canvas);
        // Alpha 1 makes the mask fully opaque black.
        story.m_Mask.color = new Color(0, 0, 0, 1);
        story.txtInfo = Ui<Text>("TxtInfo", canvas);
        // TxtInfo starts hidden; only txtTop and TextInfo show text at first.
        story.txtInfo.gameObject.SetActive(false);
        story.btnSkip = Ui<Image>("BtnSkip", canvas, 480, -300);
        // The handler is named by a string, so renaming OnClickSkip on StoryPageManager means
        // changing this string too.
        Touch(story.btnSkip, story, "OnClickSkip");
    }

    static void MapPage()
    {
        Transform canvas = Common();
        MapPageManager map = Obj("MapPageManager").AddComponent<MapPageManager>();
        // The preload list has five streaming textures (four actors and the pool), followed by one
        // background sprite.
        map.preLoadTextures = MapAssets(StreamingTextures("MapPage/Actor1Animation.png", "MapPage/Actor2Animation.png",
            "MapPage/Actor3Animation.png", "MapPage/Actor4Animation.png", "MapPage/Pool.png"), MapStreamingSprites("MapPage/bg.jpg"));
        map.togetherParticle = Obj("TogetherParticle").AddComponent<ParticleSystem>();

        // the road: level nodes L1..L5 (collider off until unlocked, child 0 the particle anchor) and the sign on the current one
        MapPageViewController view = Obj("Map").AddComponent<MapPageViewController>();
        view.gameObject.AddComponent<SpriteLayerInputManager>();
        view.container = Obj("Container", view.transform).transform;
        view.bg = Obj("Bg", view.container).AddComponent<SpriteRenderer>();
        view.animsContainer = Obj("Anims", view.container).transform;
        view.roadLvs = Obj("Roads", view.container).transform;
        // The four road-state sprites come from Resources, not StreamingAssets. Resources.Load
        // returns null for a missing path.
        view.mapStatusGray = Resources.Load<Sprite>("MapPage/road_gray");
        view.mapStatusUnlocked = Resources.Load<Sprite>("MapPage/road_unlocked");
        view.mapStatusCurrent = Resources.Load<Sprite>("MapPage/road_current");
        view.mapStatusClick = Resources.Load<Sprite>("MapPage/road_click");
        // There is one (x, y) local position per road node. Row i places node L(i+1); for example,
        // row 0 puts L1 at (-4, -1.5) under Roads.
        float[,] places = { { -4f, -1.5f }, { -2f, -0.5f }, { 0f, -1.5f }, { 2f, -0.5f }, { 4f, 0.5f } };
        for (int i = 0; i < 5; i++)
        {
            GameObject road = Obj("L" + (i + 1), view.roadLvs);
            road.transform.localPosition = new Vector3(places[i, 0], places[i, 1], 0);
            road.AddComponent<SpriteRenderer>().sprite = view.mapStatusGray;
            road.AddComponent<BoxCollider2D>().enabled = false;
            // The anchor sits 0.3 units above the centre of its node.
            Obj("Anchor", road.transform).transform.localPosition = new Vector3(0, 0.3f, 0);
        }
        view.sign = Obj("Sign", view.container).transform;
        view.sign.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("MapPage/sign");
        view.m_Actor1AnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        view.m_Actor2AnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        view.m_Actor3AnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        view.m_Actor4AnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        view.m_PoolAnimationMat = new Material(Shader.Find("Unlit/Transparent"));
        map.viewController = view;

        // the buttons slide in from outside the screen
        MapUIController ui = Ui<MapUIController>("UI", canvas);
        ui.btnHome = Ui<RectTransform>("BtnHome", ui.transform, -500, 100);
        // The CommUIButtonController is added to the button itself. The handler string must match
        // a method on that component.
        Touch(ui.btnHome, ui.btnHome.gameObject.AddComponent<CommUIButtonController>(), "OnClickHomeButton");
        ui.btnMoregame = Ui<RectTransform>("BtnMoregame", ui.transform, -380, 100);
        ui.btnSound = Ui<Toggle>("BtnSound", ui.transform, 500, 100);
        // The sound toggle starts off.
        ui.btnSound.isOn = false;
        ui.btnStore = Ui<RectTransform>("BtnStore", ui.transform, -100, 300);
        Touch(ui.btnStore, ui.btnStore.gameObject.AddComponent<CommUIButtonController>(), "OnClickStore");
        map.uiController = ui;
    }
}
