/*
 * Plays the second level through the host, including its popups. ToMakeup sets up every test: it
 * opens two map levels and plays through the story from Home. It then taps road 2, checks that the
 * lock appears, and buys all levels with payAll set. Blush places the empty blusher box and mixes
 * three balls, both for the play-through and for the blusher test. Assertions read the page
 * manager's STEP flags, fields of the game view controller and sprite texture names. One test
 * builds a ring popup by hand to run its completion coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 2, Level_Makeup, through the host: from the Map page past the lock (the test pays) to the present popup, and its popups.</summary>
public class MakeupTests
{
    const string Bar = "/Canvas/UI/Left/FirstBar/", Girl = "/GameView/MainRole/", Blusher = "/Canvas/MakeupBlusherPopup(Clone)/Container/";

    /// <summary>
    /// Read afresh on each use from the current page manager.
    /// </summary>
    static MakeupGameViewController View { get { return MakeupPageManager.Instance.gameViewController; } }

    /// <summary>
    /// The texture name of a SpriteRenderer's sprite at the given path.
    /// </summary>
    static string Sprite(string path) { return GameHost.Find(path).GetComponent<SpriteRenderer>().sprite.texture.name; }

    // a player who finished level 1 taps level 2 on the map, finds it locked, buys all levels (the test pays); the storyboard plays
    static Run ToMakeup()
    {
        Run run = new Run();
        UnlockManager.instance.SetMapLevel(2);
        run.ToHome().Do("click /Canvas/BtnPlay", "wait 3", "click /Canvas/BtnSkip", "wait 2", "click /Canvas/BtnSkip", "wait 2",
            "click /Canvas/BtnSkip", "wait 3", "tap /Map/Container/Roads/L2", "wait 6");
        // The lock must appear before paying, so the purchase below is what opens the level.
        Assert.NotNull(GameObject.Find("/Canvas/SceneLocked(Clone)"));
        PluginManager.Instance.iapPlugin.payAll = true;
        // The 12 s cover both the purchase and the storyboard.
        return run.Do("click /Canvas/MiniIapPopup(Clone)/Container/MiniLvOrDecoa/BtnAllLevel", "wait 12");
    }

    // the empty blusher box onto the cheeks opens the blusher popup; three balls into its box, then it mixes and closes
    static void Blush(Run run)
    {
        run.Do("drag " + Bar + "Tool4 to " + Girl + "CheekZone", "wait 4");
        // Balls 0 to 2 go into the box one after another; the closing wait lets the mix finish and
        // the popup close.
        for (int i = 0; i < 3; i++) run.Do("drag " + Blusher + "Balls/Ball" + i + " to " + Blusher + "BlusherBox", "wait 2");
        run.Do("wait 8");
    }

    [Fact]
    public void FromTheMapPastTheLockThroughFiveStepsToThePresentAndLevelThree()
    {
        using (Run run = ToMakeup())
        {
            run.Saw("[sound] StoryBoard/lv2story");
            // The story view is gone, and the first bar has slid in to x 85.
            Assert.Null(GameObject.Find("/StoryView"));
            Assert.Equal(85, ((RectTransform)GameHost.Find("/Canvas/UI/Left/FirstBar").transform).anchoredPosition.x);
            MakeupPageManager page = MakeupPageManager.Instance;

            run.Do("drag " + Bar + "Tool1 to " + Girl + "HairZone 600", "wait 1");  // the dryer: 90 hovers, then 90 more
            Assert.True(GameHost.Find(Girl + "slots/shiny").activeSelf && page.STEP_1);
            // Closing the eye popup completes step 2.
            run.Do("drag " + Bar + "Tool2 to " + Girl + "EyeshadowZone", "wait 4", "click /Canvas/MakeupEyePopup(Clone)/Container/BtnClose", "wait 3");
            Assert.True(page.STEP_2);
            // The eyelash tool opens the second bar. Icon 2 is picked, then Back closes the bar,
            // leaving the chosen eyelash on her.
            run.Do("drag " + Bar + "Tool3 to " + Girl + "EyelashZone", "wait 6",
                "click /Canvas/UI/Left/SecondBar/ScrollBar/Viewport/Content/EyelashIcons/Icon2", "click /Canvas/UI/Left/SecondBar/BtnBack", "wait 3");
            Assert.Equal("Level_Makeup/Eyelash/eyelash2.png", Sprite(Girl + "Eyelash"));
            Assert.True(page.STEP_3);
            Blush(run);
            // After Blush, Tool6 is the full blusher box, and it completes step 4.
            run.Do("drag " + Bar + "Tool6 to " + Girl + "CheekZone", "wait 7");
            // Step 5 waits for the hairpin.
            Assert.True(page.STEP_4 && !page.STEP_5);
            run.Do("drag " + Bar + "Tool5 to " + Girl + "HairpinZone", "wait 2");  // the hairpin
            Assert.True(View.m_Hairpin.enabled && page.STEP_5);
            run.Do("wait 3", "click /Canvas/PresentPopup(Clone)/Container/box2", "wait 8");
            // The present saves 3 as the highest open map level, and road 3 becomes tappable on
            // the map.
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            run.Saw("[scene] MapPage loaded");
            Assert.True(GameHost.Find("/Map/Container/Roads/L3").GetComponent<Collider2D>().enabled);
            run.NotSaw("Error:");  // no throw on the way, e.g. when the first bar hides with the dryer in it
        }
    }

    [Fact]
    public void EyePopupPicksEyeshadowStickerEyelashAndDiamondsAndTheFaceShowsThem()
    {
        using (Run run = ToMakeup())
        {
            const string Eye = "/Canvas/MakeupEyePopup(Clone)/Container/";
            // Picks an eyeshadow, then switches tab to pick a sticker, an eyelash and a diamond.
            run.Do("drag " + Bar + "Tool2 to " + Girl + "EyeshadowZone", "wait 4", "click " + Eye + "SecondContent/EyeShadowIcons/Icon3",
                "click " + Eye + "BtnSticker", "click " + Eye + "SecondContent/StickerIcons/Icon2",
                "click " + Eye + "BtnEyelash", "click " + Eye + "SecondContent/EyelashIcons/Eyelash_2",
                "click " + Eye + "BtnDiamond", "click " + Eye + "SecondContent/DiamondIcons/Diamond_1", "wait 1");
            // The popup's own eye preview shows the chosen eyelash before it closes.
            Assert.Equal("Level_Makeup/eyeshadowpopup/eyelash/eyelash_2.png", Sprite(Eye + "EyeContainer/Eyelash"));
            run.Do("click " + Eye + "BtnClose", "wait 3");
            // Closing the popup copies the choices onto her face.
            Assert.Equal("Level_Makeup/eyeshadowpopup/eyeshadow/eye_shadow3.png", Sprite(Girl + "LeftEyeShadow"));
            Assert.Equal("Level_Makeup/eyeshadowpopup/stick/texture2.png", Sprite(Girl + "RightSticker"));
            Assert.Equal(2, View.eyeContainer.GetComponentsInChildren<SpriteRenderer>().Length);  // the diamond on both eyes
            Assert.True(MakeupPageManager.Instance.STEP_2);
        }
    }

    [Fact]
    public void HatPopupEveryPartOntoItsPlaceChangesThePose()
    {
        using (Run run = ToMakeup())
        {
            const string Hat = "/Canvas/MakeupHatPopup(Clone)/Container/";
            run.Do("click /Canvas/UI/Right/BtnHat", "wait 5");
            for (int i = 1; i <= 3; i++) run.Do("drag " + Hat + "TopParts/Part" + i + " to " + Hat + "TopPartsPoints/Part" + i, "wait 2");
            // Step 1 is still false right after the last part, and true 5 s later, after the pose
            // change.
            Assert.False(MakeupPageManager.Instance.STEP_1);
            run.Do("wait 5");
            Assert.Null(GameObject.Find("/Canvas/MakeupHatPopup(Clone)"));
            run.Saw("[anim] AnimRoot: Change_To_Pose2");
            Assert.True(MakeupPageManager.Instance.STEP_1);

            // the ring popup's end, all its parts placed (nothing in the level opens it): the parts go 100 down from where they are
            GameObject ring = new GameObject("RingPopup");
            // Kept inactive while its fields are filled, so that Unity's Awake for the added
            // component runs only after topParts is set.
            ring.SetActive(false);
            ring.transform.SetParent(GameHost.Find("/Canvas").transform, false);
            RingPopupController pop = ring.AddComponent<RingPopupController>();
            // Disabled so its Update does not run; the coroutine below is started by name.
            pop.enabled = false;
            pop.topParts = new GameObject("TopParts").transform;
            pop.topParts.SetParent(ring.transform, false);
            pop.topParts.localPosition = new Vector3(0, 150, 0);
            // Gives ringParticle a value, taken from the level's together particle.
            MakeupPageManager.Instance.ringParticle = MakeupPageManager.Instance.togetherParticle;
            ring.SetActive(true);
            pop.StartCoroutine("Complete");
            run.Do("wait 1.5");
            // Starting at y 150 and moving 100 down gives 50, compared to three decimal places.
            Assert.Equal(50, pop.topParts.localPosition.y, 3);
        }
    }

    [Fact]
    public void BagPopupEveryChipIntoTheBag()
    {
        using (Run run = ToMakeup())
        {
            const string Bag = "/Canvas/MakeupBagPopup(Clone)/Container/";
            run.Do("drag " + Bar + "Tool8 to " + Girl + "BagZone", "wait 3");
            // Chips 1 to 3 go to the bag's target points with the same names.
            for (int i = 1; i <= 3; i++) run.Do("drag " + Bag + "Basket/Parts/Chip" + i + " to " + Bag + "Bag/TargetPoints/Chip" + i, "wait 2");
            run.Do("wait 5");
            run.Saw("[anim] AnimRoot: glass");
            // Filling the bag plays the glass animation and completes step 5.
            Assert.True(MakeupPageManager.Instance.STEP_5);
        }
    }

    [Fact]
    public void BlusherPopupMixesThreeBallsAndTheFullBoxPaintsTheCheeks()
    {
        using (Run run = ToMakeup())
        {
            Blush(run);
            Assert.Null(GameObject.Find("/Canvas/MakeupBlusherPopup(Clone)"));
            // Mixing swaps the empty box tool for the full one.
            Assert.True(View.m_BlusherBoxFullTool.activeSelf && !View.m_BlusherBoxEmptyTool.activeSelf);
            Assert.Equal("Level_Makeup/blusher/2.png", View.m_Blusher.sprite.texture.name);  // the last ball's colour
            // The blusher is transparent until the full box reaches the cheeks. It is fully opaque
            // afterwards, and the empty box returns.
            Assert.Equal(0, View.m_Blusher.color.a);
            run.Do("drag " + Bar + "Tool6 to " + Girl + "CheekZone", "wait 7");
            Assert.Equal(1, View.m_Blusher.color.a);
            Assert.True(View.m_BlusherBoxEmptyTool.activeSelf && MakeupPageManager.Instance.STEP_4);
        }
    }

    [Fact]
    public void LipstickPopupPaintsThePickedColourAndAddsStickerAndDiamond()
    {
        using (Run run = ToMakeup())
        {
            const string Lips = "/Canvas/MakeupLisptickPopup/Container/";
            // Picks colour 3 and paints with the mouse held down from x 540 to 600 at y 384. It
            // then adds sticker 2 and diamond 1.
            run.Do("click /Canvas/UI/Right/BtnLipstick", "wait 3", "click " + Lips + "SecondContent/LipstickIcons/Color_3",
                "mouse 540 384 down", "mouse 570 384 down", "mouse 600 384 down", "mouse 600 384 up",
                "click " + Lips + "BtnSticker", "click " + Lips + "SecondContent/StickerIcons/Sticker_2",
                "click " + Lips + "BtnDiamond", "click " + Lips + "SecondContent/DiamondIcons/Diamond_1", "wait 1");
            Texture2D paint = GameHost.Find(Lips + "MouthContainer/LipstickPaint").GetComponent<RenderTexturePainter>().renderTexture;
            Assert.Equal(new Color32(61, 185, 255, 255), (Color32)paint.GetPixel(256, 256));  // the picked colour, painted
            // A point 44 pixels away from the stroke stays transparent, so only the stroke was
            // painted.
            Assert.Equal(0, paint.GetPixel(256, 300).a);
            Assert.Equal("Level_Makeup/mouthpopup/stick/mousebilibili_2.png", Sprite(Lips + "MouthContainer/Sticker"));
            // Exactly one diamond sprite is placed on the mouth.
            Assert.Single(GameHost.Find(Lips + "MouthContainer/Diamods").GetComponentsInChildren<SpriteRenderer>());
            run.Do("click " + Lips + "BtnClose", "wait 3");
            // This popup's path has no "(Clone)", and Find returns null once it is closed.
            Assert.Null(GameObject.Find("/Canvas/MakeupLisptickPopup"));
        }
    }
}
