/*
 * Tests the way from Home's Play button through the three story pages to the Map page, and from
 * the map into a level. ToMap goes Home, presses Play and skips each story page, and other test
 * classes can call it. Road and Tappable read a road's sprite name and whether its collider is
 * enabled. Together these show which levels are current, open, locked or just unlocked. Other
 * tests cover the sound toggle, the rate-us trigger and the home buttons.
 */
using UnityEngine;
using Xunit;

/// <summary>Home's Play -> the Story page -> the Map page -> a level, through the host.</summary>
public class MapTests
{
    /// <summary>
    /// Followed by a level number, as in Roads + 3 for road 3.
    /// </summary>
    const string Roads = "/Map/Container/Roads/L";

    // Home -> Play -> the story skipped page by page -> the Map page, its road and buttons shown
    internal static Run ToMap(Run run)
    {
        // Three skips move through the three story pages, and the last one loads the map.
        return run.ToHome().Do("click /Canvas/BtnPlay", "wait 3", "click /Canvas/BtnSkip", "wait 2",
            "click /Canvas/BtnSkip", "wait 2", "click /Canvas/BtnSkip", "wait 3");
    }

    static string Road(int lv) { return GameHost.Find(Roads + lv).GetComponent<SpriteRenderer>().sprite.name; }

    static bool Tappable(int lv) { return GameHost.Find(Roads + lv).GetComponent<Collider2D>().enabled; }

    [Fact]
    public void PlaySparklesAndLoadsTheStoryPage()
    {
        using (Run run = new Run())
        {
            run.ToHome().Do("click /Canvas/BtnPlay");
            // Play starts the button's particle and voice at once.
            Assert.True(GameHost.Find("/Canvas/BtnPlay/Particle").GetComponent<ParticleSystem>().isPlaying);
            run.Saw("[sound] Home/femaleplaybutton");
            // The story page loads between 1 and 1.3 s after the click.
            run.Do("wait 1");
            run.NotSaw("[scene] StoryPage loaded");
            run.Do("wait 0.3");
            run.Saw("[scene] StoryPage loaded");
        }
    }

    [Fact]
    public void TheStoryPlaysItsThreePagesWithCaptionsThenLoadsTheMap()
    {
        using (Run run = new Run())
        {
            // 9 s into the story, the first caption shows.
            run.ToHome().Do("click /Canvas/BtnPlay", "wait 9");
            Assert.StartsWith("She can turn", GameHost.Find("/Canvas/TextInfo").GetComponent<UnityEngine.UI.Text>().text);
            // 35 s more reach the last page's animation, sound and caption; the map loads 2 s
            // after that.
            run.Do("wait 35");
            run.Saw("[anim] Page2: newAnimation");
            run.Saw("[sound] Story/story3");
            Assert.Equal("Something intriguing must have happened on that day...", GameHost.Find("/Canvas/TxtInfo").GetComponent<UnityEngine.UI.Text>().text);
            run.Do("wait 2");
            run.Saw("[scene] MapPage loaded");
        }
    }

    [Fact]
    public void SkipGoesToTheNextPageAndFromTheLastToTheMap()
    {
        using (Run run = new Run())
        {
            // After a skip, the second page's animation starts between 0.5 and 0.7 s later.
            run.ToHome().Do("click /Canvas/BtnPlay", "wait 3", "click /Canvas/BtnSkip", "wait 0.5");
            run.NotSaw("[anim] Page2");
            run.Do("wait 0.2");
            run.Saw("[anim] Page2: newAnimation");
            // Two more skips go through page 3 to the map, and the fourth story sound never plays.
            run.Do("wait 1", "click /Canvas/BtnSkip", "wait 1", "click /Canvas/BtnSkip", "wait 1");
            run.Saw("[anim] Page3: animation");
            run.Saw("[scene] MapPage loaded");
            run.NotSaw("[sound] Story/story4");
        }
    }

    [Fact]
    public void AFreshPlayerHasOnlyLevelOneAndTappingItLoadsTheFirstLevel()
    {
        using (Run run = new Run())
        {
            ToMap(run);
            // A fresh player has road 1 as current and road 2 gray, with its collider off.
            Assert.Equal("MapPage/road_current", Road(1));
            Assert.Equal("MapPage/road_gray", Road(2));
            Assert.False(Tappable(2));
            // Tapping the gray road starts no level load.
            run.Do("tap " + Roads + "2", "wait 3");
            run.NotSaw("[loading] show Level_");
            run.Do("tap " + Roads + "1", "wait 2");
            run.Saw("[scene] Level_RepairGuitar loaded");
        }
    }

    [Fact]
    public void WithThreeLevelsTheSignWalksToTheThirdAndLoadsIt_TheFourthStaysLocked()
    {
        using (Run run = new Run())
        {
            UnlockManager.instance.SetMapLevel(3);
            ToMap(run);
            // Levels 1 to 3 are open and 4 is gray, because the highest open level is 3.
            Assert.Equal(new[] { "MapPage/road_current", "MapPage/road_unlocked", "MapPage/road_unlocked", "MapPage/road_gray" },
                new[] { Road(1), Road(2), Road(3), Road(4) });
            run.Do("tap " + Roads + "4", "wait 2");
            run.NotSaw("[loading] show Level_");
            // The sign reaches road 3 within 1.6 s and the road shows its clicked sprite; the
            // level loads 1.2 s later.
            run.Do("tap " + Roads + "3", "wait 1.6");
            Assert.Equal(GameHost.Find(Roads + "3").transform.position, GameHost.Find("/Map/Container/Sign").transform.position);
            Assert.Equal("MapPage/road_click", Road(3));
            run.Do("wait 1.2");
            run.Saw("[scene] Level_FacialCare loaded");
            // Entering the level saves 3 as the current level.
            Assert.Equal(3, PlayerPrefs.GetInt("CurrentLv"));
        }
    }

    [Fact]
    public void ALevelJustUnlockedSparklesAfterTheRoadShowsUp()
    {
        using (Run run = new Run())
        {
            UnlockManager.instance.SetMapLevel(2);
            BasePageManager.sharedData["UnlockedMap"] = 2;    // as a level manager leaves it on completing level 1
            ToMap(run);
            Assert.Equal("MapPage/road_unlocked", Road(2));
            Assert.True(Tappable(2));
            // The sparkle plays within 0.05 units of road 2's anchor, with the shiny sound.
            ParticleSystem sparkle = GameHost.Find("/TogetherParticle").GetComponent<ParticleSystem>();
            Assert.True(sparkle.isPlaying);
            Assert.True(Vector3.Distance(GameHost.Find(Roads + "2/Anchor").transform.position, sparkle.transform.position) < 0.05f);
            run.Saw("[sound] UI/shiny");
            // The map removes the key, so the sparkle plays only once.
            Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
        }
    }

    [Fact]
    public void TheSoundToggleMutesAndSavesIt()
    {
        using (Run run = new Run())
        {
            ToMap(run).Do("click /Canvas/UI/BtnSound");
            // Muting saves 0 under "audio" and sets the listener volume to 0; a second click saves
            // 1 and restores the volume.
            Assert.Equal(0, PlayerPrefs.GetInt("audio"));
            Assert.Equal(0f, AudioListener.volume);
            run.Do("click /Canvas/UI/BtnSound");
            Assert.Equal(1, PlayerPrefs.GetInt("audio"));
            Assert.Equal(1f, AudioListener.volume);
        }
    }

    [Fact]
    public void RateUsShowsAfterEveryThirdCompletedLevelUnlessRated()
    {
        using (Run run = new Run())
        {
            // A count of 3 shows the automatic rate-us popup on reaching the map.
            PlayerPrefs.SetInt("lv_complete_count", 3);
            ToMap(run);
            run.Saw("[prefab] RateUsPopUpAuto");
        }
        using (Run run = new Run())
        {
            PlayerPrefs.SetInt("lv_complete_count", 3);
            // Once a rating is saved, the same count shows no popup.
            UnlockManager.instance.SaveRateused();
            ToMap(run);
            // Checking that the map loaded first makes the popup's absence meaningful.
            run.Saw("[scene] MapPage loaded");
            run.NotSaw("RateUsPopUpAuto");
        }
    }

    [Fact]
    public void TheMapsHomeButtonGoesHome()
    {
        using (Run run = new Run())
        {
            ToMap(run).Do("click /Canvas/UI/BtnHome", "wait 2");
            run.Saw("[loading] show HomePage");
            // The Home button loads HomePage through the loading screen.
            Assert.Equal("HomePage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void ALevelsMapButtonAsksFirstThenGoesToTheMap()
    {
        using (Run run = new Run())
        {
            ToMap(run).Do("tap " + Roads + "1", "wait 2");
            // the level UI's home button goes to the map, after asking
            run.Do("click /Canvas/UI/Top/BtnHome", "wait 1", "click /Canvas/ConfirmPopUp(Clone)/Container/No", "wait 2");
            Assert.Equal("Level_RepairGuitar", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            run.Do("click /Canvas/UI/Top/BtnHome", "wait 1", "click /Canvas/ConfirmPopUp(Clone)/Container/Yes", "wait 2");
            Assert.Equal("MapPage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
