/*
 * Plays level 1 through the host. ToGame loads the level straight from the home page and skips the
 * story, and when asked it also runs Glue: the neck glue and its five-part puzzle, which bring in
 * the second toolbar. Place builds drag commands that put popup parts on chosen places, so tests
 * can also drop parts on wrong places. The full test reaches the level from the Map and checks
 * each repair's STEP flag, the saved paint, sticker index and guitar image, and the unlock of
 * level 2. The other tests each open one repair popup and read the guitar's sprites or the paint
 * popup's pixels.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Level 1, the guitar repair, as the host builds its scene: the play-through from the Map page, and each repair popup.</summary>
public class RepairGuitarTests
{
    /// <summary>
    /// Bar2 is a drag command prefix completed by a tool number plus " to " and a target. G is the
    /// guitar's path.
    /// </summary>
    const string Bar2 = "drag /Canvas/UI/Left/FirstBar2/Tool", G = "/GameView/Guitar/";

    static RepairGuitarPageManager Page { get { return RepairGuitarPageManager.Instance; } }

    static string Pop(string name) { return "/Canvas/" + name + "(Clone)/Container/"; }

    // drags the popup's parts onto the places of the given parts
    static string[] Place(string popup, int[] parts, params int[] places)
    {
        string root = Pop(popup) + "GameRoot/";
        // parts[i] goes onto places[i], so places must be at least as long as parts.
        // Place("SlingPopup", new[] { 1, 2, 3 }, 2, 2, 3) drops part 1 on place 2.
        return parts.Select((p, i) => "drag " + root + "Parts/Part" + p + " to " + root + "TopPartPoints/Part" + places[i]).ToArray();
    }

    /// <summary>
    /// Each part onto its own place.
    /// </summary>
    static string[] Place(string popup, params int[] parts) { return Place(popup, parts, parts); }

    // the glue on the broken neck, then the puzzle played: the second bar comes in
    static readonly string[] Glue = new[] { "drag /Canvas/UI/Left/FirstBar1/Glue to " + G + "Neck", "wait 6" }
        .Concat(Place("GuitarPuzzlePopup", 1, 2, 3, 4, 5)).Concat(new[] { "wait 9" }).ToArray();

    /// <summary>Home page, then level 1 as the map loads it, its storyboard tapped and the story skipped; with the glue and the puzzle
    /// played too when asked.</summary>
    static Run ToGame(bool glued = true)
    {
        Run run = new Run();
        run.ToHome();
        // Loads the level directly with Loading.Create instead of from the Map; the storyboard is
        // tapped and the story is skipped.
        Loading.Create("Level_RepairGuitar", 1);
        run.Do("wait 4", "click /Canvas/StoryBoardPopup(Clone)/Container/StoryBoard", "wait 3", "click /Canvas/BtnSkip", "wait 3");
        return glued ? run.Do(Glue) : run;
    }

    static Color Pixel(string painter, int x, int y)
    {
        // Reads a pixel of a painter inside the open paint popup.
        return GameHost.Find(Pop("GuitarPaintPopup") + painter).GetComponent<RenderTexturePainter>().renderTexture.GetPixel(x, y);
    }

    [Fact]
    public void FromTheMapTheStoryAndFiveRepairsEndTheLevelWithTheGuitarSavedAndLevelTwoOpen()
    {
        using (Run run = new Run())
        {
            MapTests.ToMap(run).Do("tap /Map/Container/Roads/L1", "wait 16");  // the storyboard closes by itself after its 6 s
            run.Saw("[sound] StoryBoard/lv1story");
            run.Saw("[sound] Level_RepairGuitar/dialogue1");
            Assert.StartsWith("TEEN IDOL is coming", GameHost.Find("/Canvas/Dialog/LeftContentTxt").GetComponent<UnityEngine.UI.Text>().text);
            run.Do("wait 41");
            Assert.StartsWith("Oh no, I don't have an instrument!", GameHost.Find("/Canvas/Dialog/LeftContentTxt").GetComponent<UnityEngine.UI.Text>().text);
            // The same glue and puzzle commands, run after the story's lines.
            run.Do("wait 6").Do(Glue);
            Assert.Equal("Level_RepairGuitar/Guitar_unbroken.png", GameHost.Find(G + "Shank").GetComponent<SpriteRenderer>().sprite.texture.name);

            run.Do(Bar2 + "1 to " + G + "Crack1Collider", "wait 3", Bar2 + "1 to " + G + "Crack2Collider", "wait 3");
            // Two of the three cracks are not enough for step 1.
            Assert.False(Page.STEP_1);
            run.Do(Bar2 + "1 to " + G + "Crack3Collider", "wait 3", Bar2 + "2 to " + G + "SlingCollider", "wait 6")
                .Do(Place("SlingPopup", 1, 2, 3, 4)).Do("wait 5", "click /Canvas/UI/Right/BtnProgress", "wait 3");
            // The checklist shows done steps at scale one; after the cracks and the sling, those
            // are steps 1 and 2.
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2, 3, 4, 5 }.Where(i => GameHost.Find(Pop("RepairGuitarCheckListPopup") + "Step" + i).transform.localScale == Vector3.one));
            run.Do("click " + Pop("RepairGuitarCheckListPopup") + "BtnClose", "wait 2", Bar2 + "3 to " + G + "PaintCollider", "wait 6",
                "mouse 450 300 down", "mouse 600 360 down", "mouse 600 360 up", "click " + Pop("GuitarPaintPopup") + "BtnClose", "wait 3",
                Bar2 + "4 to " + G + "PasterCollider", "wait 3", "click /Canvas/UI/Left/SecondBar/ScrollBar/Viewport/Content/PasterIcons/Item_2",
                "click /Canvas/UI/Left/SecondBar/BtnClose", "wait 3", Bar2 + "5 to " + G + "WireCollider", "wait 5");
            Assert.False(Page.STEP_5);
            run.Do(Place("WirePopup", 1, 2, 3)).Do("wait 8");
            // Paster icon Item_2 was saved as index 2.
            Assert.Equal(2, PlayerPrefs.GetInt("guitar_paster_index"));
            Assert.NotNull(FileUtil.LoadFile("guitar_custom_paint"));
            Texture2D show = new Texture2D(1, 1);
            show.LoadImage(FileUtil.LoadFile("Guitar_For_Show"));  // the screenshot guitar's rect: 4 x 6 units
            // 4 x 6 units at 100 px per unit gives 400 x 600.
            Assert.Equal(new[] { 400, 600 }, new[] { show.width, show.height });
            Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());

            run.Do("click " + Pop("PresentPopup") + "box1", "wait 1");
            // The prize is the one present whose id was saved as a key, and the reward sprite
            // shown is named after its img.
            PresentPopupController.Data won = GameHost.Find("/Canvas/PresentPopup(Clone)").GetComponent<PresentPopupController>().datas
                .Single(d => PlayerPrefs.HasKey(d.id));
            Assert.Equal("rewards/" + won.img + ".png", GameHost.Find(Pop("PresentPopup") + "Reward").GetComponent<UnityEngine.UI.Image>().sprite.name);
            run.Do("wait 7");
            run.Saw("[scene] MapPage loaded");
            Assert.Equal("MapPage/road_unlocked", GameHost.Find("/Map/Container/Roads/L2").GetComponent<SpriteRenderer>().sprite.name);
        }
    }

    [Fact]
    public void SkipStartsTheGameAtOnceAndTheRestOfTheStoryStaysSilent()
    {
        using (Run run = ToGame(false))
        {
            run.Do("wait 35");  // the story would be at its 8th line
            Assert.Null(GameObject.Find("/Story"));
            Assert.NotNull(GameObject.Find("/GameView/Guitar"));
            // No dialogue text is left either.
            Assert.Null(GameObject.Find("/Canvas/Dialog/LeftContentTxt"));
            run.NotSaw("[sound] Level_RepairGuitar/Genie Magic");
        }
    }

    [Fact]
    public void PuzzleTakesAPartOnlyOnItsOwnPlaceAndTheFifthMendsTheNeck()
    {
        using (Run run = ToGame(false))
        {
            // Part 1 dropped on place 2 is not taken: there is no click sound.
            run.Do("drag /Canvas/UI/Left/FirstBar1/Glue to " + G + "Neck", "wait 6").Do(Place("GuitarPuzzlePopup", new[] { 1 }, 2)).Do("wait 1");
            run.NotSaw("[sound] UI/Click");
            run.Do(Place("GuitarPuzzlePopup", 1, 2, 3, 4)).Do("wait 6");
            // With four parts placed, the popup stays open and the second bar stays hidden.
            Assert.NotNull(GameObject.Find("/Canvas/GuitarPuzzlePopup(Clone)"));
            Assert.False(GameHost.Find("/Canvas/UI/Left").transform.Find("FirstBar2").gameObject.activeSelf);
            run.Do(Place("GuitarPuzzlePopup", 5)).Do("wait 9");
            Assert.Null(GameObject.Find("/Canvas/GuitarPuzzlePopup(Clone)"));
            // The fifth part closes the popup, removes the glue and mends the neck sprite.
            Assert.Null(GameObject.Find(G + "Glue"));
            Assert.Equal("Level_RepairGuitar/Guitar_unbroken.png", GameHost.Find(G + "Shank").GetComponent<SpriteRenderer>().sprite.texture.name);
            Assert.Null(GameObject.Find("/Canvas/UI/Left/FirstBar1"));
            GameHost.Find("/Canvas/UI/Left/FirstBar2/Tool5");
        }
    }

    [Fact]
    public void SlingPiecesGoBackFromAWrongPlaceAndAllFourMendTheStrap()
    {
        using (Run run = ToGame())
        {
            // Parts 1, 2 and 3 go to places 2, 2 and 3. Part 1 lands on a wrong place and is still
            // under Parts, so step 2 stays off.
            run.Do(Bar2 + "2 to " + G + "SlingCollider", "wait 6").Do(Place("SlingPopup", new[] { 1, 2, 3 }, 2, 2, 3)).Do("wait 3");
            Assert.NotNull(GameObject.Find(Pop("SlingPopup") + "GameRoot/Parts/Part1"));
            Assert.False(Page.STEP_2);
            // Part 1 on its own place and part 4 complete the strap.
            run.Do(Place("SlingPopup", 1, 4)).Do("wait 5");
            Assert.Null(GameObject.Find("/Canvas/SlingPopup(Clone)"));
            Assert.True(Page.STEP_2);
            Assert.Equal("Level_RepairGuitar/Sling.png", GameHost.Find(G + "Sling").GetComponent<SpriteRenderer>().sprite.texture.name);
            Assert.Null(GameObject.Find(G + "SlingBroken1"));
        }
    }

    [Fact]
    public void WireClosedEarlyRepairsNothingAndAllThreePiecesMendTheWire()
    {
        using (Run run = ToGame())
        {
            // Two of the three wire parts, then the popup is closed: it goes away and the wire has
            // no sprite.
            run.Do(Bar2 + "5 to " + G + "WireCollider", "wait 5").Do(Place("WirePopup", 1, 2)).Do("click " + Pop("WirePopup") + "BtnClose", "wait 3");
            Assert.Null(GameObject.Find("/Canvas/WirePopup(Clone)"));
            Assert.False(Page.STEP_5);
            Assert.Null(GameHost.Find(G + "Wire").GetComponent<SpriteRenderer>().sprite);
            run.Do(Bar2 + "5 to " + G + "WireCollider", "wait 5").Do(Place("WirePopup", 1, 2, 3)).Do("wait 5");
            // All three parts set step 5 and give the wire its sprite.
            Assert.True(Page.STEP_5);
            Assert.Equal("Level_RepairGuitar/Wire.png", GameHost.Find(G + "Wire").GetComponent<SpriteRenderer>().sprite.texture.name);
        }
    }

    [Fact]
    public void PaintStrokesInRainbowOrTheChosenColourClearEmptiesAndCloseGivesTheGuitarItsPaint()
    {
        using (Run run = ToGame())
        {
            run.Do(Bar2 + "3 to " + G + "PaintCollider", "wait 6", "mouse 450 300 down", "mouse 500 300 down", "mouse 500 300 up");
            Assert.True(Pixel("Guitar/Paint", 100, 116).a > 0.9f);  // screen (468, 300) is canvas pixel (100, 116)
            // (300, 300), which is screen (668, 484), has no paint.
            Assert.Equal(0, Pixel("Guitar/Paint", 300, 300).a);
            // Colour 0 is chosen, then a click at screen (700, 500), which is canvas (332, 316).
            run.Do("click " + Pop("GuitarPaintPopup") + "Bar/Content/Colors/Color_0", "mouse 700 500 down", "mouse 700 500 up");
            Assert.Equal((Color)new Color32(255, 179, 47, 255), Pixel("Guitar/Paint", 332, 316));
            run.Do("click " + Pop("GuitarPaintPopup") + "BtnSticks", "click " + Pop("GuitarPaintPopup") + "Bar/Content/Sticks/Stick_1", "wait 0.5");
            Assert.Equal("Level_RepairGuitar/GuitarPaintPopup/Stick/2.png", GameHost.Find(Pop("GuitarPaintPopup") + "Guitar/Sticker").GetComponent<SpriteRenderer>().sprite.name);
            // Clear empties the paint but does not set step 3; closing the popup does.
            run.Do("click " + Pop("GuitarPaintPopup") + "BtnClear");
            Assert.Equal(0, Pixel("Guitar/Paint", 332, 316).a);
            Assert.False(Page.STEP_3);
            run.Do("click " + Pop("GuitarPaintPopup") + "BtnClose", "wait 3");
            Assert.True(Page.STEP_3);
            Assert.Equal(400, GameHost.Find(G + "CustomPaint").GetComponent<SpriteRenderer>().sprite.texture.width);  // the popup's 400 px shot
        }
    }
}
