/*
 * Plays the third level through the host with scripted Run commands ("tap", "drag", "click",
 * "wait"). It then checks the page manager's STEP flags, which objects are active, and the log
 * lines seen with Saw/NotSaw. ToLevel sets up every test: it opens three map levels and can save a
 * small guitar picture. It then goes Home, loads the map, taps road 3 and buys all levels with
 * payAll set, then taps the storyboard away. MakeJuice and Targets serve the juice popup, reading
 * the wanted fruits from its target images before dragging them. The tests cover a full
 * play-through to level 4, the juicer's rules, the bean popups and the eyelash popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 3, Level_FacialCare, from the map's third road to the present popup; the lock bought with the test's own payment.</summary>
public class FacialCareTests
{
    /// <summary>
    /// Each prefix ends in a slash, so appending a child name such as "Tool1" or "Nose" gives a
    /// full hierarchy path.
    /// </summary>
    const string Bar = "/Canvas/UI/Left/FirstBar/", Girl = "/View/Container/Girl/", Juice = "/Canvas/JuicePopup(Clone)/Container/";

    /// <summary>
    /// Read afresh on each use, so it always refers to the manager of the level scene that ToLevel
    /// loaded.
    /// </summary>
    static FacialCarePageManager Page { get { return FacialCarePageManager.Instance; } }

    /// <summary>
    /// GameObject.Find returns only active objects, so this is false both for hidden and for
    /// destroyed objects.
    /// </summary>
    static bool Shown(string path) { return GameObject.Find(path) != null; }

    /// <summary>Three levels open (and the guitar picture the first one saves); the map's level 3 tapped; the scene lock bought (the test
    /// pays); the storyboard tapped away.</summary>
    static Run ToLevel(bool guitarPicture = false)
    {
        Run run = new Run();
        // Set before the map loads, so road 3 is open to tap rather than gray.
        UnlockManager.instance.SetMapLevel(3);
        // A 3-by-2 texture; the full play-through checks for width 3 on the guitar sprite to prove
        // this saved picture is the one shown.
        if (guitarPicture) SaveToPng.SaveTextureToPNG(new Texture2D(3, 2), "Guitar_For_Show");
        run.ToHome();
        Loading.Create("MapPage", 0);
        run.Do("wait 3", "tap /Map/Container/Roads/L3", "wait 6");
        // Set just before the lock popup's all-levels button is clicked, so that purchase succeeds
        // without a real payment.
        PluginManager.Instance.iapPlugin.payAll = true;
        run.Do("click /Canvas/MiniIapPopup(Clone)/Container/MiniLvOrDecoa/BtnAllLevel", "wait 3",
            "click /Canvas/StoryBoardPopup(Clone)/Container/StoryBoard", "wait 4");
        return run;
    }

    /// <summary>In the open juice popup: the three fruits it shows, the ice, the switch, the juicer poured into the cup.</summary>
    static void MakeJuice(Run run)
    {
        // One drag per wanted fruit, with 3.5 s for each to be taken in before the next.
        foreach (int fruit in Targets())
            run.Do("drag " + Juice + "Fruits/Fruit" + fruit + " to " + Juice + "Juicer/Mouth", "wait 3.5");
        // The ice goes in only after the fruits. The switch then runs for 9 s before the juicer is
        // poured into the cup.
        run.Do("wait 1", "drag " + Juice + "IceAnchor/IceRoot/Bowl to " + Juice + "Juicer/Mouth", "wait 2", "click " + Juice + "Switch",
            "wait 9", "drag " + Juice + "Juicer to " + Juice + "CupAnchor/CupRoot", "wait 6");
    }

    // the fruits the popup asks for, read from its target pictures ("JuicePopup/Fruit<n+1>")
    static int[] Targets()
    {
        // Each target's sprite name ends in a digit one higher than the fruit index it asks for.
        // For example, a name ending in '3' gives '3' - '1' = 2, so Fruit2 is dragged.
        return Enumerable.Range(0, 3).Select(i => GameHost.Find(Juice + "Targets/Target" + i).GetComponent<Image>().sprite.name.Last() - '1').ToArray();
    }

    [Fact]
    public void PlayedThroughItsFiveToolsItUnlocksLevelFourAndTheMapShowsIt()
    {
        // Passing true saves the guitar picture, which this test checks below.
        using (Run run = ToLevel(true))
        {
            run.Saw("[sound] StoryBoard/lv3story");
            run.Saw("[anim] AnimationRoot: blink");
            Assert.Equal(3, GameHost.Find("/View/Guitar").GetComponent<SpriteRenderer>().sprite.texture.width);

            run.Do("drag " + Bar + "Tool1 to " + Girl + "Nose", "wait 5");
            run.Saw("[anim] AnimationRoot: stand_by_blow");
            // Step 1 is not yet done 5 s after the tool reaches the nose, but it is 4 s later.
            Assert.False(Page.STEP_1);
            run.Do("wait 4");
            Assert.True(Page.STEP_1);

            run.Do("drag " + Bar + "Tool2 to " + Girl + "Mouth", "wait 4");
            MakeJuice(run);
            run.Do("drag " + Bar + "ToolCupFull to " + Girl + "Mouth", "wait 7");
            run.Saw("[anim] AnimationRoot: stand_by_suck");
            // Drinking the juice completes step 2, hides the full cup tool and shows the empty cup
            // tool again.
            Assert.True(Page.STEP_2 && Shown(Bar + "Tool2") && !Shown(Bar + "ToolCupFull"));

            run.Do("drag " + Bar + "Tool3 631 634 400", "wait 1");   // 90 frames on her forehead, zoomed in
            // Finishing the forehead tool completes step 3 and hides the forehead object.
            Assert.True(Page.STEP_3 && !Shown(Girl + "Forehead"));

            run.Do("drag " + Bar + "Tool4 to " + Girl + "Face", "wait 3");
            Assert.True(Page.STEP_4 && Shown(Girl + "BadyBling"));

            run.Do("drag " + Girl + "Cream 760 300 100");   // rubbing the cream for 1.7 s, then 1.7 s more
            // One rub advances the cream from Step1 to Step2.
            Assert.True(Shown(Girl + "Cream/Step2") && !Shown(Girl + "Cream/Step1"));
            run.Do("drag " + Girl + "Cream 760 300 100");
            // After the second rub none of the three cream stages is active.
            Assert.False(Shown(Girl + "Cream/Step1") || Shown(Girl + "Cream/Step2") || Shown(Girl + "Cream/Step3"));

            const string Wire = "/Canvas/WirePopup(Clone)/Container/GameRoot/";
            run.Do("drag " + Bar + "Tool5 to /View/Guitar", "wait 3");
            // Each of the three parts is dragged onto the top point with the same name.
            foreach (string part in new[] { "Part1", "Part2", "Part3" })
                run.Do("drag " + Wire + "Parts/" + part + " to " + Wire + "TopPartPoints/" + part, "wait 1");
            run.Do("wait 7");
            run.Saw("[sound] Level_FacialCare/timetorock");
            Assert.True(Page.STEP_5);
            // Completing step 5 saves 4 as the highest open map level.
            Assert.Equal(4, PlayerPrefs.GetInt("UnlockMapLevel"));
            run.Do("click /Canvas/PresentPopup(Clone)/Container/box2", "wait 8");
            run.Saw("[scene] MapPage loaded");
            // Back on the map, road 4 now uses the unlocked sprite.
            Assert.Equal("MapPage/road_unlocked", GameHost.Find("/Map/Container/Roads/L4").GetComponent<SpriteRenderer>().sprite.name);
        }
    }

    [Fact]
    public void JuiceTakesOnlyTheAskedFruitsAndTheSwitchWaitsForTheIce()
    {
        using (Run run = ToLevel())
        {
            // ToLevel without a picture leaves the guitar's sprite null.
            Assert.Null(GameHost.Find("/View/Guitar").GetComponent<SpriteRenderer>().sprite);   // no guitar picture saved
            run.Do("drag " + Bar + "Tool2 to " + Girl + "Mouth", "wait 4");
            // The lowest fruit index from 0 to 7 that the popup does not ask for; Targets is
            // re-read for each candidate.
            int other = Enumerable.Range(0, 8).First(f => !Targets().Contains(f));
            // A wrong fruit is dropped in, then the switch is pressed with no ice.
            run.Do("drag " + Juice + "Fruits/Fruit" + other + " to " + Juice + "Juicer/Mouth", "wait 3.5", "click " + Juice + "Switch", "wait 3");
            // Neither the shake sound nor juicer state 1 appears.
            run.NotSaw("[sound] Level_Makeup/shake");
            run.NotSaw("[anim] Juicer: 1");
            // The wrong fruit stays draggable, which shows the juicer refused it.
            Assert.True(GameHost.Find(Juice + "Fruits/Fruit" + other).GetComponent<UGUIDrag>().enabled);

            MakeJuice(run);
            // After the proper fruits, ice and switch, the juicer reaches state 2.
            run.Saw("[anim] Juicer: 2");
            Assert.False(Shown("/Canvas/JuicePopup(Clone)") || Shown(Bar + "Tool2"));
            Assert.True(Shown(Bar + "ToolCupFull/Image/juice_s"));
            // Making the juice alone does not complete step 2; the full cup must still reach her
            // mouth, as the play-through does.
            Assert.False(Page.STEP_2);
        }
    }

    [Fact]
    public void APinchPopsTheBeanAndTheThirdGivesStepThree()
    {
        using (Run run = ToLevel())
        {
            // Step 3 is still false before each of the three beans. Each bean's button opens a
            // popup, and a single pinch pops the bean and closes it.
            for (int i = 1; i <= 3; i++)
            {
                Assert.False(Page.STEP_3);
                run.Do("click /Canvas/UI/Bean" + i, "wait 3", "pinch /Canvas/BeanPopup(Clone)/Container/Bean", "wait 3");
                Assert.False(Shown("/Canvas/UI/Bean" + i) || Shown("/Canvas/BeanPopup(Clone)"));
            }
            Assert.True(Page.STEP_3);
            run.Saw("[anim] Bean: BeanBomb");
        }
    }

    [Fact]
    public void FourEyelashesFilledGiveStepFiveAndShowHerEyelash()
    {
        using (Run run = ToLevel())
        {
            const string Popup = "/Canvas/MakeEyelashPopup(Clone)/Container/";
            run.Do("click /Canvas/UI/Right/BtnEyelash", "wait 4");
            for (int i = 1; i <= 3; i++)
                run.Do("drag " + Popup + "Tool to " + Popup + "Lashes/Lash" + i + "/Hit 150", "wait 1");
            // The third lash is fully opaque once filled, yet three lashes neither complete step 5
            // nor show her eyelash.
            Assert.Equal(1f, GameHost.Find(Popup + "Lashes/Lash3").GetComponent<Image>().color.a);
            Assert.False(Page.STEP_5 || Shown(Girl + "Eyelash"));
            run.Do("drag " + Popup + "Tool to " + Popup + "Lashes/Lash4/Hit 150", "wait 3");
            Assert.True(Page.STEP_5 && Shown(Girl + "Eyelash"));
            Assert.False(Shown("/Canvas/MakeEyelashPopup(Clone)"));

            // the first bar brought back (as the eyebrow plate does) blocks input while it slides in, and only then
            Assert.Empty(Object.FindObjectsOfType<BlockLayer>());
            Page.uiController.ShowFirstBar();
            run.Do("wait 0.5");
            // Exactly one block layer is present half a second into the slide, and none a second
            // later.
            Assert.Single(Object.FindObjectsOfType<BlockLayer>());
            run.Do("wait 1");
            Assert.Empty(Object.FindObjectsOfType<BlockLayer>());
        }
    }
}
