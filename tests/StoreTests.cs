/*
 * Exercises the store and the mini store through host commands, with payment and network
 * controlled by flags on PluginManager. Each test opens a store, clicks its buttons and checks the
 * printed SDK lines and which buttons are greyed. After Restart on the same save, the tests also
 * check which unlocks were kept. MiniStore builds a locked ToolIconButton under the Canvas to
 * reach the mini store.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The store from the Home page's store button, and the mini store from a locked tool icon; billing by the SDK stand-in.</summary>
public class StoreTests
{
    const string Store = "/Canvas/IapPopUp(Clone)/Container/";

    /// <summary>
    /// A button counts as greyed only when its Button is disabled and its Image is exactly
    /// Color.gray; either one alone is not enough.
    /// </summary>
    static bool Greyed(string path)
    {
        GameObject go = GameHost.Find(path);
        return !go.GetComponent<Button>().enabled && go.GetComponent<Image>().color.Equals(Color.gray);
    }

    [Fact]
    public void UnpaidStoreBuysNothing()
    {
        using (Run run = new Run())
        {
            // At 1.3 seconds the store is still opening behind its block layer; by 2.8 seconds the
            // layer is gone.
            run.ToHome().Do("click /Canvas/BtnStore", "wait 1.3");
            Assert.NotNull(GameObject.Find("/BlockLayer2(Clone)"));
            run.Do("wait 1.5");
            Assert.Null(GameObject.Find("/BlockLayer2(Clone)"));
            Assert.Equal("comm/store/Bg.png", GameHost.Find(Store + "Bg").GetComponent<Image>().sprite.texture.name);
            // With payAll off, each of the four purchase buttons fails and restore finds nothing.
            run.Do("click " + Store + "BtnFullVersion", "click " + Store + "AllLvBg/BtnAllLevel", "click " + Store + "BtnAllContent",
                "click " + Store + "NoAdsBg/BtnNoAds", "click " + Store + "BtnRestore");
            run.Saw("OnPurchaseFailed: com.comb.makeover.fullversion");
            run.Saw("OnPurchaseFailed: com.comb.makeover.alllevel");
            run.Saw("OnPurchaseFailed: com.comb.makeover.allcontent");
            run.Saw("OnPurchaseFailed: com.comb.makeover.noads");
            run.Saw("[sdk] restore: nothing");
            Assert.False(Greyed(Store + "AllLvBg/BtnAllLevel"));
            run.Do("click " + Store + "BtnClose", "wait 3");
            Assert.Null(GameObject.Find("/Canvas/IapPopUp(Clone)"));
            // After a restart on the same save neither unlock is set, so the failed purchases
            // saved nothing.
            run.Restart();
            Assert.False(UnlockManager.instance.GetUnlockAllLevel() || UnlockManager.instance.GetUnlockAllContent());
        }
    }

    [Fact]
    public void PaidStoreUnlocksAndKeepsItAfterRestart()
    {
        using (Run run = new Run())
        {
            run.ToHome().Do("click /Canvas/BtnStore", "wait 3");
            // These counters are registered after the store opens, so they count only the unlocks
            // from the clicks below.
            int levels = 0, contents = 0;
            Messenger.AddListener("event_unlock_level", () => levels++);
            Messenger.AddListener("event_unlock_content", () => contents++);
            PluginManager.Instance.iapPlugin.payAll = true;
            run.Do("click " + Store + "AllLvBg/BtnAllLevel");
            // Buying all levels raises one level unlock and no content unlock.
            Assert.Equal((1, 0), (levels, contents));
            Assert.True(Greyed(Store + "AllLvBg/BtnAllLevel"));
            Assert.False(Greyed(Store + "BtnAllContent"));
            run.Do("click " + Store + "BtnFullVersion");
            // The full version raises one more of each, giving (2, 1), and greys every remaining
            // purchase button.
            Assert.Equal((2, 1), (levels, contents));
            Assert.True(Greyed(Store + "BtnFullVersion") && Greyed(Store + "BtnAllContent") && Greyed(Store + "NoAdsBg/BtnNoAds"));
            // Buying the full version again and restoring both end in the all-purchased alert, and
            // no restore line is printed.
            run.Do("click " + Store + "BtnFullVersion", "click " + Store + "BtnRestore");
            run.Saw("[sdk] alert: You've already purchased all items.");
            run.NotSaw("[sdk] restore");
            run.Restart();
            // The unlocks below are read back from the save folder that the first session wrote.
            run.ToHome();
            Assert.True(UnlockManager.instance.GetUnlockFullVersion());
            Assert.True(UnlockManager.instance.GetUnlockAllLevel() && UnlockManager.instance.GetUnlockAllContent());
        }
    }

    [Fact]
    public void NetworkOffAlerts()
    {
        using (Run run = new Run())
        {
            run.ToHome().Do("click /Canvas/BtnStore", "wait 3");
            PluginManager.netAvailable = false;
            run.Do("click " + Store + "BtnAllContent", "click " + Store + "BtnRestore");
            // Counts the alerts: splitting on the alert text gives one more piece than there are
            // alerts, so 2 means both clicks alerted.
            Assert.Equal(2, run.output.Split("[sdk] alert: Network is NOT available.").Length - 1);
            run.NotSaw("[sdk] purchase");
        }
    }

    /// <summary>A locked video tool icon (as the level tool bars hold) opens the mini store; its store button opens the full store.</summary>
    static Run MiniStore(IapPopUp.IapShopType type)
    {
        Run run = new Run().ToHome();
        // The icon is built inactive so its lock and shop type are set before its components
        // become active.
        GameObject icon = new GameObject("Icon", typeof(RectTransform));
        icon.SetActive(false);
        icon.AddComponent<Button>();
        ToolIconButton tool = icon.AddComponent<ToolIconButton>();
        tool.lockType = ToolIconButton.LockType.Video;
        tool.iapShopType = type;
        // Passing false for worldPositionStays keeps its local placement under the scaled Canvas.
        icon.transform.SetParent(GameHost.Find("/Canvas").transform, false);
        icon.SetActive(true);
        // The short wait lets the new icon run a frame before it is clicked.
        return run.Do("wait 0.1", "click /Canvas/Icon", "wait 3");
    }

    [Fact]
    public void MiniStoreLeadsToTheFullStore()
    {
        using (Run run = MiniStore(IapPopUp.IapShopType.Full_Decora))
        {
            const string mini = "/Canvas/MiniIapPopup(Clone)/Container/";
            // A decoration-type mini store has no all-level button.
            Assert.Null(GameObject.Find(mini + "MiniLvOrDecoa/BtnAllLevel"));
            Assert.Equal("comm/store/DecoBg.png", GameHost.Find(mini + "MiniLvOrDecoa").GetComponent<Image>().sprite.texture.name);
            // Both paid options fail: the content purchase because payAll is off, the video
            // because no reward ad is ready.
            run.Do("click " + mini + "MiniLvOrDecoa", "click " + mini + "BtnVideo");
            run.Saw("[sdk] purchase com.comb.makeover.allcontent: failed");
            run.Saw("[sdk] reward ad not ready");
            run.Do("click " + mini + "MiniMainShop", "wait 6");
            Assert.Null(GameObject.Find("/Canvas/MiniIapPopup(Clone)"));
            Assert.Equal(Vector3.one, GameHost.Find("/Canvas/IapPopUp(Clone)/Container").transform.localScale);
        }
    }

    [Fact]
    public void PaidMiniStoreClosesAndAlertsWhenBoughtAgain()
    {
        using (Run run = MiniStore(IapPopUp.IapShopType.Full_Level))
        {
            const string mini = "/Canvas/MiniIapPopup(Clone)/Container/";
            // A level-type mini store has no all-content button.
            Assert.Null(GameObject.Find(mini + "MiniLvOrDecoa/BtnAllContent"));
            PluginManager.Instance.iapPlugin.payAll = true;
            run.Do("click " + mini + "MiniLvOrDecoa/BtnAllLevel", "wait 3");
            Assert.True(UnlockManager.instance.GetUnlockAllLevel());
            Assert.Null(GameObject.Find("/Canvas/MiniIapPopup(Clone)"));
            // Opening the mini store again from the same icon after paying gives an alert instead
            // of a purchase.
            run.Do("click /Canvas/Icon", "wait 3", "click " + mini + "MiniLvOrDecoa");
            run.Saw("[sdk] alert: You've already purchased this item.");
        }
    }
}
