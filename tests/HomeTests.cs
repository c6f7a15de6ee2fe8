/*
 * Tests the Home page's reset, rate-us, privacy, back-key and tip popups through the host.
 * Progressed builds a Run with false and writes level 3 progress into PlayerPrefs before calling
 * host.Start, so the game starts with that progress; the other tests use a default Run. Assertions
 * read popup texts and sprite texture names through GameHost.Find, the recorded log through
 * Saw/NotSaw, and saved values through UnlockManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Home page's buttons and back key, and the popups they open.</summary>
public class HomeTests
{
    /// <summary>
    /// The confirm popup's container; Info, Yes and No are appended to it.
    /// </summary>
    const string Confirm = "/Canvas/ConfirmPopUp(Clone)/Container/";

    static Run Progressed()
    {
        Run run = new Run(false);
        // Written before host.Start so the game reads this progress when it starts, not
        // afterwards.
        PlayerPrefs.SetInt("UnlockMapLevel", 3);
        PlayerPrefs.SetInt("CurrentLv", 3);
        run.host.Start();
        return run.ToHome();
    }

    [Fact]
    public void ResetYesPutsTheMapBackToLevelOne()
    {
        using (Run run = Progressed())
        {
            run.Do("click /Canvas/BtnReset", "wait 1.5");
            // The reset button opens the confirm popup with this question.
            Assert.Equal("Reset all progress?", GameHost.Find(Confirm + "Info").GetComponent<Text>().text);
            run.Do("click " + Confirm + "Yes", "wait 2");
            Assert.Null(GameObject.Find("/Canvas/ConfirmPopUp(Clone)"));
            // Restarting and going Home again shows the reset survives a relaunch.
            run.Restart();
            run.ToHome();
            Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.currentLv);
        }
    }

    [Fact]
    public void ResetNoChangesNothing()
    {
        using (Run run = Progressed())
        {
            // Choosing No closes the popup and leaves both saved levels at 3.
            run.Do("click /Canvas/BtnReset", "wait 1.5", "click " + Confirm + "No", "wait 2");
            Assert.Null(GameObject.Find("/Canvas/ConfirmPopUp(Clone)"));
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(3, PlayerPrefs.GetInt("CurrentLv"));
        }
    }

    [Fact]
    public void RateUsRatesAtOnce()
    {
        using (Run run = new Run())
        {
            // Three completed levels; a successful rating below resets this count to 0.
            PlayerPrefs.SetInt("lv_complete_count", 3);
            run.ToHome().Do("click /Canvas/BtnRateUs", "wait 3");
            Image bg = GameHost.Find("/Canvas/RateUsPopUpAuto(Clone)/Container/Bg").GetComponent<Image>();
            // The popup's background comes from the rate folder's RateBg image.
            Assert.Equal("comm/rate/RateBg.png", bg.sprite.texture.name);
            run.Do("click /Canvas/RateUsPopUpAuto(Clone)/Container/BtnRate", "wait 3");
            // Rating calls the SDK's rateUs, marks the game as rated, and closes the popup.
            run.Saw("[sdk] rateUs");
            Assert.True(UnlockManager.instance.GetRateused());
            Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
            Assert.Null(GameObject.Find("/Canvas/RateUsPopUpAuto(Clone)"));
        }
    }

    [Fact]
    public void RateUsWhyOpensTheCustomPopUp()
    {
        using (Run run = new Run())
        {
            const string custom = "/Canvas/RateUsPopUpCustomPress(Clone)/Container/";
            // Not Now on the automatic popup closes it, and after 6 s the custom popup appears in
            // its place.
            run.ToHome().Do("click /Canvas/BtnRateUs", "wait 3", "click /Canvas/RateUsPopUpAuto(Clone)/Container/BtnNotNow", "wait 6");
            Assert.Null(GameObject.Find("/Canvas/RateUsPopUpAuto(Clone)"));
            Assert.Equal("comm/rate/BtnNotNow.png", GameHost.Find(custom + "BtnNotNow").GetComponent<Image>().sprite.texture.name);
            run.Do("click " + custom + "BtnNotNow", "wait 3");
            Assert.Null(GameObject.Find("/Canvas/RateUsPopUpCustomPress(Clone)"));
            // Not Now on the custom popup as well closes it without rating.
            run.NotSaw("[sdk] rateUs");
            Assert.False(UnlockManager.instance.GetRateused());
            // A second round, this time pressing Rate on the custom popup, does rate.
            run.Do("click /Canvas/BtnRateUs", "wait 3", "click /Canvas/RateUsPopUpAuto(Clone)/Container/BtnNotNow", "wait 6",
                "click " + custom + "BtnRate", "wait 3");
            run.Saw("[sdk] rateUs");
            Assert.True(UnlockManager.instance.GetRateused());
        }
    }

    [Fact]
    public void PrivacyOpensThePolicyPage()
    {
        using (Run run = new Run())
        {
            run.ToHome().Do("click /Canvas/BtnPrivacy");
            // Only the logged url line is checked; no page is opened.
            run.Saw("[url] https://comb.example/privacy");
        }
    }

    [Fact]
    public void BackKeyAsksBeforeQuitting()
    {
        using (Run run = new Run())
        {
            // The first Escape opens the confirm popup, and a second Escape while it is open does
            // not add another one.
            run.ToHome().Do("key Escape", "wait 1.5", "key Escape");
            Assert.Single(GameObject.FindObjectsOfType<ConfirmPopUpController>());
            run.Do("click " + Confirm + "No", "wait 2");
            Assert.Null(GameObject.Find("/Canvas/ConfirmPopUp(Clone)"));
            // No closes the popup and the game does not quit.
            run.NotSaw("[quit]");
            run.Do("key Escape", "wait 1.5", "click " + Confirm + "Yes", "wait 2");
            // Yes reports QuitGame to the SDK before the quit is logged.
            run.Saw("[sdk] QuitGame");
            run.Saw("[quit]");
        }
    }

    [Fact]
    public void TipPopUpClosesAndCallsBack()
    {
        using (Run run = new Run())
        {
            run.ToHome();
            bool closed = false;
            // The callback flag turns true only when the close button is clicked.
            GameTipPopUpController.CreateAlert().Show("Drag the brush onto the guitar!", () => closed = true);
            run.Do("wait 1");
            Assert.Equal("Drag the brush onto the guitar!", GameHost.Find("/Canvas/GameTipAlertPop(Clone)/Container/Word").GetComponent<Text>().text);
            run.Do("click /Canvas/GameTipAlertPop(Clone)/Container/Close", "wait 1");
            Assert.True(closed);
            Assert.Null(GameObject.Find("/Canvas/GameTipAlertPop(Clone)"));
        }
    }
}
