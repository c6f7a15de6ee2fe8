/*
 * Drives level 5 through the host as a player would, then checks the level's state after each
 * phase. ToLock and ToGame build on each other. ToLock starts a run with the map set to level 5
 * and walks from Home through the skipped stories to the level's lock. ToGame turns payment on,
 * buys and skips on to the playable game. Tests read progress through Steps, which packs
 * SpaPageManager's five step flags into a string, and through Said and Shown, which read the
 * dialog text and check whether an object exists at a path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Level 5, Level_Spa, from the Map page: the lock, the stories, the five steps, the shoes popup, the present and the next-app story.</summary>
public class SpaTests
{
    /// <summary>
    /// Path prefixes that the tests join with child names; each ends in a slash so a name can be
    /// added directly.
    /// </summary>
    const string Bar = "/Canvas/UI/Left/FristBar2/", Girl = "/Level/View/Container/Girl/", Shoes = "/Canvas/ShoesPopup(Clone)/Container/";
    /// <summary>
    /// This is a whole host command, not a path; whether the purchase succeeds depends on
    /// iapPlugin.payAll at the moment the command runs.
    /// </summary>
    const string Buy = "click /Canvas/MiniIapPopup(Clone)/Container/MiniLvOrDecoa/BtnAllLevel";

    // a player who has played levels 1-4: the Map page, level 5 tapped, its lock shown
    static Run ToLock()
    {
        Run run = new Run();
        // Set after the Run constructor has started the host and before any command is played, so
        // this map state is in place before the Map page is reached.
        UnlockManager.instance.SetMapLevel(5);
        // The waits give each page time to appear before the next click or tap.
        return run.ToHome().Do("click /Canvas/BtnPlay", "wait 3", "click /Canvas/BtnSkip", "wait 2", "click /Canvas/BtnSkip", "wait 2",
            "click /Canvas/BtnSkip", "wait 3", "tap /Map/Container/Roads/L5", "wait 6");
    }

    // ... paid for all levels, the storyboard tapped away and the begin story skipped: the game, its tools in the bar
    static Run ToGame()
    {
        Run run = ToLock();
        // ToGame is the only place payment is switched on, so ToLock alone leaves it off, which
        // the first test uses to see a failed purchase.
        PluginManager.Instance.iapPlugin.payAll = true;
        return run.Do(Buy, "wait 3", "click /Canvas/StoryBoardPopup(Clone)/Container/StoryBoard", "wait 8", "click /Canvas/BtnSkip", "wait 4");
    }

    static string Steps()
    {
        SpaPageManager p = SpaPageManager.Instance;
        // Reads STEP_1 to STEP_5 from left to right, for example steps 1 and 2 done and the rest
        // not gives "11000".
        return string.Concat(new[] { p.STEP_1, p.STEP_2, p.STEP_3, p.STEP_4, p.STEP_5 }.Select(s => s ? "1" : "0"));
    }

    /// <summary>
    /// Shown uses GameObject.Find, which gives null for a path with no active object, so it also
    /// reports hidden objects as not shown.
    /// </summary>
    static string Said() { return GameHost.Find("/Canvas/Dialog/LeftContentTxt").GetComponent<Text>().text; }

    static bool Shown(string path) { return GameObject.Find(path) != null; }

    [Fact]
    public void LockedWhileUnpaid_PaidItPlaysTheStoriesAndFiveStepsToThePresentAndTheNextAppStory()
    {
        // ToLock leaves payAll off, so the first Buy must fail and keep the lock.
        using (Run run = ToLock())
        {
            run.Do(Buy, "wait 3");
            run.Saw("[sdk] purchase com.comb.makeover.alllevel: failed");
            Assert.True(Shown("/Canvas/SceneLocked(Clone)/LockBtn"));
            run.NotSaw("[prefab] StoryBoardPopup");

            PluginManager.Instance.iapPlugin.payAll = true;
            run.Do(Buy, "wait 3");
            Assert.False(Shown("/Canvas/SceneLocked(Clone)"));
            run.Saw("[sound] StoryBoard/lv5story");
            run.Do("wait 41");   // the storyboard closes by itself; the begin story: dialogs 0, 1, 2, then 3 in place of 2
            run.Saw("[anim] StoryAnim: StartAnim");
            Assert.Equal("Please help me relax with a spa, so the magic comes back before the final show!", Said());
            run.Do("wait 7");
            Assert.True(Shown(Bar + "Clothes"));

            run.Do("drag " + Bar + "Clothes to " + Girl + "ClothesZone", "wait 2");
            // Dragging the clothes completes only step 1.
            Assert.Equal("10000", Steps());
            Assert.True(Shown(Girl + "AnimRoot/slots/shirt/shirt") && !Shown(Girl + "AnimRoot/slots/skirt1/skirt1"));
            foreach (string spot in new[] { "Tear1", "Tear2" }) run.Do("drag " + Bar + "Tissue to " + Girl + spot + " 1800", "wait 1");   // held long on each
            Assert.Equal("11000", Steps());
            // The towel goes on both water spots, held like the tissue, but step 3 is only checked
            // after the shoes are dragged.
            foreach (string spot in new[] { "Water1", "Water2" }) run.Do("drag " + Bar + "Towel to " + Girl + spot + " 1800", "wait 1");
            run.Do("drag " + Bar + "Shoes to " + Girl + "FeetZone", "wait 3");
            Assert.Equal("11100", Steps());
            // All four laces are clicked; the fourth closes the popup and completes step 4.
            run.Do("click " + Shoes + "Parts/Lace1", "click " + Shoes + "Parts/Lace2", "click " + Shoes + "Parts/Lace3",
                "click " + Shoes + "Parts/Lace4", "wait 5");
            // The puff on both blood spots completes step 5, which gives "11111" and starts the
            // end story.
            run.Do("drag " + Bar + "Puff to " + Girl + "Blood1", "wait 5", "drag " + Bar + "Puff to " + Girl + "Blood2", "wait 5");
            Assert.Equal("11111", Steps());

            run.Do("wait 45");   // the end story: dialogs 4 to 12
            run.Saw("[anim] StoryAnim: EndAnim");
            run.Saw("[sound] Level_Spa/dialogue11");
            Assert.Equal("Bye! See you after the show!", Said());
            run.Do("wait 7", "click /Canvas/PresentPopup(Clone)/Container/box2", "wait 17");
            // Passes if at least one of the present's datas has its id saved as a PlayerPrefs key.
            Assert.Contains(GameHost.Find("/Canvas/PresentPopup(Clone)").GetComponent<PresentPopupController>().datas, d => PlayerPrefs.HasKey(d.id));
            Assert.Equal(1, PlayerPrefs.GetInt("lv_complete_count"));
            Assert.Equal("The winner of TEEN IDOL is —— Vanessa!", GameHost.Find("/Canvas/NextStory/Text").GetComponent<Text>().text);
            // The next-app story shows while the game is still in Level_Spa; after 30 more seconds
            // the active scene is MapPage.
            Assert.Equal("Level_Spa", SceneManager.GetActiveScene().name);
            run.Do("wait 30");
            Assert.Equal("MapPage", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void ShoesPopupTiesEachLaceClickedAndClosesOnTheFourthWithStepFour()
    {
        using (Run run = ToGame())
        {
            // The laces are clicked out of order, 3 then 1 then 2, and each click ties its own
            // lace.
            run.Do("drag " + Bar + "Shoes to " + Girl + "FeetZone", "wait 3",
                "click " + Shoes + "Parts/Lace3", "click " + Shoes + "Parts/Lace1", "click " + Shoes + "Parts/Lace2", "wait 3");
            Assert.Equal(new[] { true, true, true, false }, new[] { 1, 2, 3, 4 }.Select(i => Shown(Shoes + "TargetPoints/Tied" + i)));
            Assert.False(Shown(Shoes + "Parts/Lace1"));
            // ToGame skipped the earlier steps, so closing the popup can complete only the fourth
            // step.
            Assert.Equal("00000", Steps());
            run.Do("click " + Shoes + "Parts/Lace4", "wait 5");
            Assert.False(Shown("/Canvas/ShoesPopup(Clone)"));
            Assert.Equal("00010", Steps());
            Assert.True(Shown(Girl + "AnimRoot/slots/shoes/shoes"));
            run.NotSaw("[sound] Level_Spa/dialogue2");   // the skipped story goes no further
        }
    }

    [Fact]
    public void HairbandFoamAndBagStepsThenTheEndStorySkippedToThePresent()
    {
        using (Run run = ToGame())
        {
            run.Do("drag " + Bar + "Hairband to " + Girl + "HairZone", "wait 2");
            Assert.True(Shown(Girl + "Hairband"));
            run.Do("drag " + Bar + "Foam 640 534 60", "wait 1");   // across the whole face, then the shower takes its place
            Assert.False(Shown(Bar + "Foam"));
            // Tool6 takes the same drag path as the foam; after it, steps 1 and 2 read as done.
            run.Do("drag " + Bar + "Tool6 640 534 60", "wait 1");
            Assert.Equal("11000", Steps());
            run.Do("click /Canvas/UI/Right/BtnProgress", "wait 3");
            // The checklist shows each step by its x scale: 1 for steps 1 and 2, 0 for the rest.
            Assert.Equal(new[] { 1f, 1, 0, 0, 0 }, new[] { 1, 2, 3, 4, 5 }.Select(i =>
                GameHost.Find("/Canvas/SpaCheckListPopup(Clone)/Container/Step" + i).transform.localScale.x));
            run.Do("click /Canvas/SpaCheckListPopup(Clone)/Container/BtnClose", "wait 2", "click /Canvas/UI/Right/BtnNotebook", "wait 3");
            Assert.True(Shown("/Canvas/NotebookPopup(Clone)/Container/Notebook"));
            run.Do("click /Canvas/NotebookPopup(Clone)/Container/BtnClose", "wait 2");

            SpaPageManager.Instance.STEP_3 = SpaPageManager.Instance.STEP_4 = true;   // as the towel and the shoes leave them
            run.Do("drag " + Bar + "BagTool to /Level/View/Container/BagRoot/BagZone", "wait 2");
            foreach (int x in new[] { 308, 408, 728, 1028 })   // the four things on the floor, dragged into the bag
                run.Do("mouse " + x + " 74 down", "mouse 868 224 down", "mouse 868 224 up", "wait 1");
            Assert.Equal("11111", Steps());
            // Skipping the end story after dialogue5 has played stops it before dialogue7 and goes
            // straight to the present popup.
            run.Do("wait 6", "click /Canvas/BtnSkip", "wait 5");
            run.Saw("[sound] Level_Spa/dialogue5");
            run.NotSaw("[sound] Level_Spa/dialogue7");
            Assert.True(Shown("/Canvas/PresentPopup(Clone)"));
        }
    }
}
