/*
 * Plays the party level through the host's real scenes. ToStage opens the map up to level 4, walks
 * from the home page into the level, pays past its lock with the IAP plugin's payAll, and taps the
 * remote to reach the lit stage. Each test then drives one or all of the five decoration steps
 * with drag, click and mouse commands. It checks the STEP flags on PartyDecoaManager.Instance and
 * the sprites, animations and objects on the stage. The full test first saves a small guitar
 * image, whose size and rotation it later finds on the end story's guitar slot.
 */
using System.Linq;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 4, the party, played from the Map page through the host; past its scene lock only because the test pays, as the store tests do.</summary>
public class PartyTests
{
    /// <summary>
    /// Path prefixes: Tool is completed with a first-bar tool number, Icons with an icon group and
    /// item, and Stage with a child of the second scene.
    /// </summary>
    const string Tool = "/Canvas/UI/Left/FirstBar/Tool", Icons = "/Canvas/UI/Left/SecondBar/ScrollBar/Viewport/Content/", Stage = "/View/Container/Scene2/";

    /// <summary>
    /// Available only after the level has loaded, so each test reads it only after ToStage.
    /// </summary>
    static PartyDecoaManager Page { get { return PartyDecoaManager.Instance; } }

    static T Get<T>(string path) { return GameHost.Find(path).GetComponent<T>(); }

    /// <summary>Home -> the Map (three levels done) -> level 4 -> paid at its lock -> storyboard -> the remote tapped: the lit stage.</summary>
    static Run ToStage(Run run)
    {
        // Set first, so the Map shown afterwards already has road L4 open to the tap.
        UnlockManager.instance.SetMapLevel(4);
        run.ToHome().Do("click /Canvas/BtnPlay", "wait 3", "click /Canvas/BtnSkip", "wait 2", "click /Canvas/BtnSkip", "wait 2",
            "click /Canvas/BtnSkip", "wait 3", "tap /Map/Container/Roads/L4", "wait 6");
        // Turned on between the level tap and the click on the popup's all-levels button, so that
        // purchase goes through.
        PluginManager.Instance.iapPlugin.payAll = true;
        // The look command records where the remote is shown, and the full test checks that record
        // with Saw. Returns the run it was given, so tests can chain it or wrap it in using.
        return run.Do("click /Canvas/MiniIapPopup(Clone)/Container/MiniLvOrDecoa/BtnAllLevel", "wait 10", "look /View/Container/Scene1/Remote",
            "click /View/Container/Scene1/Remote", "wait 4");
    }

    /// <summary>Drags each part of a puzzle popup (Parts/PartN) onto its place (TopPartPoints/PartN).</summary>
    static void Puzzle(Run run, string root, int parts)
    {
        // Places part i on point i for i from 1 to parts. Calling it again with a larger count
        // repeats the drags that were already done.
        for (int i = 1; i <= parts; i++) run.Do("drag " + root + "Parts/Part" + i + " to " + root + "TopPartPoints/Part" + i);
    }

    /// <summary>A first-bar tool dropped on its place, an icon of the second bar picked, the bar closed.</summary>
    static void Decorate(Run run, int tool, string target, string icon)
    {
        // The target is a path under /View/Container. After the drop, the second bar's icon is
        // clicked and the bar is closed.
        run.Do("drag " + Tool + tool + " to /View/Container/" + target, "wait 3", "click " + Icons + icon, "wait 1", "click /Canvas/UI/Left/SecondBar/BtnClose", "wait 3");
    }

    [Fact]
    public void FromTheMapTheFiveStepsPlayTheEndStoryWithTheSavedGuitarAndUnlockLevelFive()
    {
        using (Run run = new Run())
        {
            // A 3x2 red image saved under the name the end story reads; its size is checked on the
            // guitar slot at the end.
            Texture2D guitar = new Texture2D(3, 2);
            guitar.SetPixels(Enumerable.Repeat(new Color(1, 0, 0, 1), 6).ToArray());
            SaveToPng.SaveTextureToPNG(guitar, "Guitar_For_Show");  // as level 1 leaves it
            ToStage(run);
            run.Saw("[sound] StoryBoard/lv4story");
            run.Saw("[look] /View/Container/Scene1/Remote: shown at (679.00, -31.00)");  // slid in after the storyboard
            // Scene1 is gone once the stage is lit.
            Assert.Null(GameObject.Find("/View/Container/Scene1"));

            // Step 1: the first tool on the background with light icon 1, which switches the
            // background to bg2.
            Decorate(run, 1, "Bg", "LightIcons/Item_1");
            Assert.Equal("Level_Party/bg2.jpg", Get<SpriteRenderer>("/View/Container/Bg").sprite.texture.name);
            Assert.True(Page.STEP_1);

            // Step 2 goes through the light popup: style 2 is chosen and its five parts are
            // placed.
            run.Do("drag " + Tool + "2 to " + Stage + "LightSpot", "wait 4", "click /Canvas/DecoaLightPopup(Clone)/Container/SelectStyle/Style2", "wait 5");
            Puzzle(run, "/Canvas/DecoaLightPopup(Clone)/Container/SelectedRoot/Select2/", 5);
            run.Do("wait 8");
            Assert.True(Page.STEP_2);
            Assert.Equal("Level_Party/decoalight/light2_shine.png", GameHost.Find(Stage + "DecorateLight").GetComponent<SpriteFrameAnim>().m_FramesPath[1]);

            Decorate(run, 3, "Scene2/Balloons", "BalloonIcons/Item_2");
            Decorate(run, 4, "Scene2/Drum", "DrumIcons/Item_1");
            Assert.Equal("drum_1", Page.storyController.m_StorySkAnimator.skeleton.FindSlot("drum_0").Attachment.Name);
            // After the balloons and the drum, steps 3 and 4 are set and step 5 is not yet.
            Assert.True(Page.STEP_3 && Page.STEP_4 && !Page.STEP_5);
            Decorate(run, 5, "Scene2/GrainSpot", "GrainIcons/Item_2");
            // The grain tool with icon 2 sets the particle renderer's material to Grain2.
            Assert.Equal("Grain2", GameHost.Find(Stage + "Grain1/ParticleSystem").GetComponent<ParticleSystemRenderer>().material.name);

            // With all five steps done, the end story plays; the four spine animations below are
            // seen within this wait.
            run.Do("wait 90");
            foreach (string anim in new[] { "1-star", "2-play_slow (loop)", "3-play_fast (loop)", "4-finish" }) run.Saw("[spine] Vanessa: " + anim);
            var shown = (RegionAttachment)Page.storyController.m_StorySkAnimator.skeleton.FindSlot("guitar").Attachment;
            Texture tex = ((Material)((AtlasRegion)shown.RendererObject).page.rendererObject).mainTexture;
            // The guitar slot's region texture is the saved 3x2 image, shown at a rotation of
            // -35.5.
            Assert.Equal((3, 2, -35.5f), (tex.width, tex.height, shown.Rotation));
            // Opening the first present returns to the Map, where level 5 is unlocked and its road
            // collider is enabled.
            run.Do("click /Canvas/PresentPopup(Clone)/Container/box1", "wait 8");
            run.Saw("[scene] MapPage loaded");
            Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
            Assert.True(GameHost.Find("/Map/Container/Roads/L5").GetComponent<Collider2D>().enabled);
        }
    }

    [Fact]
    public void LightPopupClosedUnfinishedSetsNothing_AStyleWithAllItsPartsPlacedLightsTheStage()
    {
        using (Run run = ToStage(new Run()))
        {
            const string popup = "/Canvas/DecoaLightPopup(Clone)/Container/";
            // Opened and closed without choosing a style: the popup is gone, step 2 stays off and
            // the stage light stays hidden.
            run.Do("click /Canvas/UI/Right/BtnDecoaLight", "wait 3", "click " + popup + "BtnClose", "wait 3");
            Assert.Null(GameObject.Find("/Canvas/DecoaLightPopup(Clone)"));
            Assert.False(Page.STEP_2 || GameHost.Find("/View/Container/Scene2").transform.Find("DecorateLight").gameObject.activeSelf);
            run.Do("click /Canvas/UI/Right/BtnDecoaLight", "wait 3", "click " + popup + "SelectStyle/Style1", "wait 5");
            Puzzle(run, popup + "SelectedRoot/Select1/", 5);
            run.Do("wait 3");
            // Style 1 has six parts, so five placed read 5/6.
            Assert.Equal("5/6", Get<Text>(popup + "Progress").text);
            // Repeats the drags for parts 1..5 and adds part 6.
            Puzzle(run, popup + "SelectedRoot/Select1/", 6);
            run.Do("wait 8");
            Assert.True(Page.STEP_2);
            // Style 1 lights the stage with its own two shine frames.
            Assert.Equal(new[] { "Level_Party/decoalight/light1_shine_1.png", "Level_Party/decoalight/light1_shine_2.png" },
                GameHost.Find(Stage + "DecorateLight").GetComponent<SpriteFrameAnim>().m_FramesPath);
        }
    }

    [Fact]
    public void BasketPopupWithItsFivePartsPlacedBringsTheFoodAndSetsStepThree()
    {
        using (Run run = ToStage(new Run()))
        {
            run.Do("click /Canvas/UI/Right/BtnBasket", "wait 6");
            Puzzle(run, "/Canvas/BasketPopup(Clone)/Container/GameRoot/", 5);
            run.Do("wait 3");
            Assert.Equal("5/5", Get<Text>("/Canvas/BasketPopup(Clone)/Container/Progress").text);
            // The count reads 5/5 at 3 s, but step 3 is set only after the further wait.
            Assert.False(Page.STEP_3);
            run.Do("wait 5");
            Assert.True(Page.STEP_3);
            run.Saw("[anim] Basket: FoodFadeIn");

            // a broom hover with no leaf under it sweeps nothing and leaves the broom free for the next leaf
            BoxCollider2D leaf = new GameObject("Leaf").AddComponent<BoxCollider2D>();
            // Built inactive while its collider list and hover listener are set.
            GameObject broom = new GameObject("Broom");
            broom.SetActive(false);
            broom.AddComponent<ParticleSystem>();
            SpriteCollisionTriggerTool tool = broom.AddComponent<SpriteCollisionTriggerTool>();
            tool.cols = new Collider2D[] { leaf };
            tool.onHover.AddListener(() => Page.viewController.OnBesomHover(tool));
            Page.viewController.OnBesomHover(tool);
            run.Do("wait 0.1");
            // A hover message over the leaf goes to the broom's tool, and the leaf's collider is
            // switched off.
            broom.SendMessage("OnToolHover", new Collider2D[] { leaf });
            Assert.False(leaf.enabled);
        }
    }

    [Fact]
    public void StarPopupDrawnThroughItsPointsLightsTheStarAndSetsStepFive()
    {
        using (Run run = ToStage(new Run()))
        {
            run.Do("click /Canvas/UI/Right/BtnStar", "wait 4");
            run.Saw("[prefab] StarPath");
            // the star's points on the screen: P1 (568, 584), P2 (368, 444), P3 (448, 224), P4 (688, 224), P5 (768, 444); P1 P3 P5 P2 P4 P1
            run.Do("mouse 568 584 down", "mouse 568 584 down", "mouse 448 224 down", "mouse 768 444 down", "mouse 368 444 down", "mouse 688 224 down");
            // The frames after the first join P1, P3, P5, P2 and P4, which makes four segments and
            // so four LineRenderers. The title stays hidden until the star is closed.
            Assert.Equal(4, GameHost.Find("/View/Container/StarPath(Clone)").GetComponentsInChildren<LineRenderer>().Length);
            Assert.Null(GameObject.Find("/Canvas/StarGamePopup(Clone)/Container/Title"));
            // Returning to P1 and releasing closes the star and brings up the title.
            run.Do("mouse 568 584 down", "mouse 568 584 up", "wait 1");
            Assert.NotNull(GameObject.Find("/Canvas/StarGamePopup(Clone)/Container/Title"));
            run.Do("wait 5");
            // After 5 s the path is gone, step 5 is set and the stage's star is shown.
            Assert.Null(GameObject.Find("/View/Container/StarPath(Clone)"));
            Assert.True(Page.STEP_5 && GameHost.Find(Stage + "Star").activeSelf);
        }
    }

    [Fact]
    public void FloorPaintPaintsKeepsTheStickersOnTheFloorAndTheFloorShowsItsColourDeskAndPicture()
    {
        using (Run run = ToStage(new Run()))
        {
            const string popup = "/Canvas/FloorPaintPopup/Container/";
            run.Do("click /Canvas/UI/Right/BtnFloorPaint", "wait 3", "click " + popup + "Content/PenIcons/Item_1");
            // With pen 1, a stroke along screen y 384 from x 400 to 600. By the (468, 384) to
            // (200, 200) match below, that is paint x 132..332 at row 200.
            run.Do("mouse 400 384 down", "mouse 500 384 down", "mouse 600 384 down", "mouse 600 384 up");
            Texture2D paint = Get<RenderTexturePainter>(popup + "Paint").renderTexture;
            Assert.Equal(new Color(1, 0, 0, 1), paint.GetPixel(200, 200));  // screen (468, 384)
            // (200, 300) is screen (468, 484), off the stroke.
            Assert.Equal(0f, paint.GetPixel(200, 300).a);
            run.Do("click " + popup + "Tab1", "click " + popup + "Content/StickerIcons/Item_0", "click " + popup + "Content/StickerIcons/Item_1");
            // the first sticker dropped on the floor stays; the second, dropped off it, goes
            run.Do("mouse 568 384 down", "mouse 700 300 down", "mouse 700 300 up", "mouse 568 384 down", "mouse 1100 700 down", "mouse 1100 700 up", "wait 1");
            // Only the sticker dropped on the floor is kept.
            Assert.Equal(1, GameHost.Find(popup + "Stickers").transform.childCount);
            run.Do("click " + popup + "Tab2", "click " + popup + "Content/BgColorIcons/Item_1", "click " + popup + "Tab3",
                "click " + popup + "Content/DeskMeshIcons/Item_1", "wait 1", "click " + popup + "BtnClose", "wait 3");
            Assert.Null(GameObject.Find("/Canvas/FloorPaintPopup"));
            // Closing the popup sets step 4 and passes its colour, paint and desk choices to the
            // stage.
            Assert.True(Page.STEP_4);
            Assert.Equal(new Color(0, 0, 1, 1), Get<SpriteRenderer>(Stage + "FloorColor").color);
            // The floor paint sprite is 600x400 pixels.
            Assert.Equal((600, 400), (Get<SpriteRenderer>(Stage + "FloorPaint").sprite.texture.width, Get<SpriteRenderer>(Stage + "FloorPaint").sprite.texture.height));
            Assert.Equal("Level_Party/DeskPaint/Mesh/1.png", Get<SpriteRenderer>(Stage + "DeskMesh").sprite.texture.name);
        }
    }
}
