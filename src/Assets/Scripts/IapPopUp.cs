/*
 * A store popup that sells four in-app products and can also unlock one item through a rewarded
 * video. shopType picks the full store (All) or a mini store aimed at levels or decorations.
 * OnStart subscribes to PluginManager's purchase events, sets sprites for the chosen variant and
 * dims or hides buttons through InitBtns. Purchase buttons check ownership and network, then start
 * a store purchase whose result comes back later through OnPurchaseSuccess or
 * OnRestoreQuerySuccess. Those handlers call the Unlock methods, which save the unlock, notify the
 * UI through Messenger, refresh the buttons and close the mini variants. OnDestroy removes every
 * subscription.
 */
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IapPopUp : BasePopUp {
  /// <summary>
  /// Awake overwrites this, so it points at the most recently awakened popup.
  /// </summary>
  public static IapPopUp Instance;

  /// <summary>
  /// Full_Level and Full_Decora are mini stores: InitBtns hides the other product's button, and an
  /// unlock closes the popup.
  /// </summary>
  public enum IapShopType { All, Full_Level, Full_Decora }
  public IapShopType shopType;

  public Button btnFullVersion, btnAllLevel, btnAllContent, btnNoAds, btnRestore, btnVideo;

  public Image bg, NoAdsBg, AllLvBg, centerImg, topImg;
  public Image miniMainShop, miniLvOrDecoa, miniPartTitle;

  /// <summary>
  /// Set by SetVideoUnlockCallback; OnClickVideo does nothing while this is null or empty, so that
  /// call must come first.
  /// </summary>
  private string m_videoId;
  private Action callBack;
  private string m_Alert = "The rewarding ads is not avaliable,please check your network settings & try again later.";
  private float m_Vol = 1;

  void Awake() {
    Instance = this;
  }

  protected override void OnStart() {
    base.OnStart();
    // Subscribed here and removed in OnDestroy, so purchase results reach this popup only while it
    // exists.
    AddIapListener();

    //init images
    if (shopType == IapShopType.All) {
      if (bg) {
        bg.sprite = loadedSprite["comm/store/Bg.png"];
      }
    } else {
      if (bg) {
        bg.sprite = loadedSprite["comm/store/MiniBg.png"];
      }
    }

    if (NoAdsBg) {
      NoAdsBg.sprite = loadedSprite["comm/store/NoAdsBg.png"];
    }

    if (AllLvBg) {
      AllLvBg.sprite = loadedSprite["comm/store/AllLvBg.png"];
    }

    if (centerImg) {
      // SetNativeSize resizes the image to the pixel size of the sprite, because the full and mini
      // center sprites differ.
      if (shopType == IapShopType.All) {
        centerImg.sprite = loadedSprite["comm/store/BigTool_Decoras.png"];
      } else {
        centerImg.sprite = loadedSprite["comm/store/MniCenterBg.png"];
      }
      centerImg.SetNativeSize();
    }

    if (topImg) {
      topImg.sprite = loadedSprite["comm/store/FullVersion.png"];
    }

    if (shopType != IapShopType.All) {
      //miniShop
      if (miniMainShop) {
        miniMainShop.sprite = loadedSprite["comm/store/BackStore.png"];
      }

      // Full_Decora gets the decoration title and panel; Full_Level falls to the else branch and
      // gets the level ones.
      if (shopType == IapShopType.Full_Decora) {
        if (miniPartTitle) {
          miniPartTitle.sprite = loadedSprite["comm/store/mini_tool_decoa_title.png"];
        }
        if (miniLvOrDecoa) {
          miniLvOrDecoa.sprite = loadedSprite["comm/store/DecoBg.png"];
        }
      } else {
        if (miniPartTitle) {
          miniPartTitle.sprite = loadedSprite["comm/store/mini_lv_title.png"];
        }
        if (miniLvOrDecoa) {
          miniLvOrDecoa.sprite = loadedSprite["comm/store/AllLvBg.png"];
        }
      }

      if (miniPartTitle) {
        miniPartTitle.SetNativeSize();
      }
    }

    InitBtns();
  }

  private void InitBtns() {
    // Ownership is read again on every call, so the Unlock methods rerun this to refresh buttons.
    // It only disables or hides them and never turns them back on.
    bool unlockFullVersion = UnlockManager.instance.GetUnlockFullVersion();

    if (unlockFullVersion) {
      btnFullVersion.enabled = false;
      btnFullVersion.GetComponent<Image>().color = Color.gray;
      // Stops any DOTween tweens on the button without jumping them to their end state.
      btnFullVersion.transform.DOKill(false);
    }

    //在商店 购买完full version，three buy skus are all dimmed.
    if (shopType == IapShopType.All) {
      // Each button is dimmed if its product is owned or if the full version covers it. For
      // example, owning only all_level dims just the level button, and the content and no-ads
      // buttons stay active.
      if (unlockFullVersion || UnlockManager.instance.GetUnlockAllLevel()) {
        btnAllLevel.enabled = false;
        btnAllLevel.GetComponent<Image>().color = Color.gray;
      }

      if (unlockFullVersion || UnlockManager.instance.GetUnlockAllContent()) {
        btnAllContent.enabled = false;
        btnAllContent.GetComponent<Image>().color = Color.gray;
      }

      if (unlockFullVersion || PluginManager.Instance.IsAdRemovedByIAP) {
        btnNoAds.enabled = false;
        btnNoAds.GetComponent<Image>().color = Color.gray;
      }
    } else if (shopType == IapShopType.Full_Decora) {
      //miniShowDecoraOnly
      btnAllLevel.gameObject.SetActive(false);
    } else if (shopType == IapShopType.Full_Level) {
      btnAllContent.gameObject.SetActive(false);
    }

  }

  public void OnClickGetFullVersion() {
    // This checks the popup component's enabled flag, not the button's, so clicks are ignored
    // while the popup is disabled.
    if (!enabled) return;

    // In the editor the store is skipped and the unlock runs at once.
    if (Application.isEditor) {
      UnlockedFullVersion();
      return;
    }

    // Ownership is checked before the network. The purchase outcome does not come back from this
    // call; it arrives through OnPurchaseSuccess or OnPurchaseFailed.
    if (UnlockManager.instance.GetUnlockFullVersion()) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
    } else {
      if (PluginManager.netAvailable) {
        PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.full_version, SkuType.inapp);
      } else {
        PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
      }
    }
  }

  public void OnClickGetAllContent() {
    if (!enabled) return;

    if (Application.isEditor) {
      UnlockAllContent();
      return;
    }

    if (UnlockManager.instance.GetUnlockFullVersion()) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
    } else if (UnlockManager.instance.GetUnlockAllContent()) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
    } else {
      if (PluginManager.netAvailable) {
        PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.all_content, SkuType.inapp);
      } else {
        PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
      }
    }
  }

  public void OnClickGetAllLevel() {
    if (!enabled) return;

    if (Application.isEditor) {
      UnlockAllLevel();
      return;
    }

    if (UnlockManager.instance.GetUnlockFullVersion()) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
    } else if (UnlockManager.instance.GetUnlockAllLevel()) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
    } else {
      if (PluginManager.netAvailable) {
        PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.all_level, SkuType.inapp);
      } else {
        PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
      }
    }
  }

  /// <summary>
  /// The mini panel sends a click to whichever product the variant sells; in All mode it does
  /// nothing.
  /// </summary>
  public void OnClickLvOrDecoraBg() {
    if (shopType == IapShopType.Full_Decora) {
      OnClickGetAllContent();
    } else if (shopType == IapShopType.Full_Level) {
      OnClickGetAllLevel();
    }
  }

  public void OnClickGetNoAds() {
    if (!enabled) return;

    if (Application.isEditor) {
      UnlockNoAds();
      return;
    }

    if (UnlockManager.instance.GetUnlockFullVersion()) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
    } else if (PluginManager.Instance.IsAdRemovedByIAP) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
    } else {
      if (PluginManager.netAvailable) {
        PluginManager.Instance.iapPlugin.PurchaseById(UnlockManager.no_ads, SkuType.inapp);
      } else {
        PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
      }
    }
  }

  public void OnClickRestore() {
    if (!enabled) return;

    if (UnlockManager.instance.GetUnlockFullVersion()) {
      PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
    } else {
      if (PluginManager.netAvailable) {
        // Restore results arrive through OnRestoreQuerySuccess or OnRestoreFailed.
        PluginManager.Instance.iapPlugin.RestoreAllPurchases();
      } else {
        PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
      }
    }
  }

  /// <summary>
  /// set part unlock video callback id
  /// </summary>
  public void SetVideoUnlockCallback(string id, Action callBack) {
    this.callBack = callBack;
    m_videoId = id;
  }

  /// <summary>
  /// when  user Click video button to unlock part
  /// </summary>
  public void OnClickVideo() {
    if (!enabled || string.IsNullOrEmpty(m_videoId))
      return;
    if (Application.isEditor) {
      OnUnlocked();
      return;
    }

    if (PluginManager.netAvailable) {
      // Handlers are added only when this returns true; otherwise nothing is subscribed and
      // nothing unlocks.
      if (PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady()) {
        PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
      }
    } else {
      PluginManager.Instance.internalSDk.popAlertDialog(m_Alert);
    }

  }

  /// <summary>
  /// Unsubscribes before unlocking, so a later ad cannot fire this popup's unlock again.
  /// </summary>
  void OnAdsRewardHandler(string itemName, int amount, bool isSkipped) {
    RemoveAllVideoListeners();
    OnUnlocked();
  }

  /// <summary>
  /// If the reward ad goes away without a reward, only the subscriptions are removed and nothing is
  /// unlocked.
  /// </summary>
  void OnAdsRemovedHandler(AdType adType) {
    if (adType == AdType.REWARD) {
      RemoveAllVideoListeners();
    }
  }

  void RemoveAllVideoListeners() {
    PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
    PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
  }

  void OnUnlocked() {
    // The listener must be added before Close so it runs on the close event. Destroy is deferred
    // to the end of the frame, so callBack still runs, and clearing it stops a second run.
    onCloseEvent.AddListener(() => {
      Destroy(gameObject);
      if (callBack != null) {
        callBack();
      }
      callBack = null;
    });
    Close();
  }

  /// <summary>
  /// Closes this popup and opens the full store as a new popup, e.g. moving from a mini store to
  /// All.
  /// </summary>
  public void OnClickStore() {
    if (!enabled) return;

    onCloseEvent.AddListener(() => {
      Destroy(gameObject);
      Show<IapPopUp>("IapPopUp");
    });

    Close();
  }

  #region IAP events

  /// <summary>
  /// Adds the IAP events.
  /// </summary>
  void AddIapListener() {
    PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
    PluginManager.Instance.OnPurchaseFailedEvent += OnPurchaseFailed;
    PluginManager.Instance.OnRestoreFailedEvent += OnRestoreFailed;
    PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
    PluginManager.Instance.OnPurchaseCancelledEvent += OnPurchaseCancelled;

    PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
    PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    PluginManager.Instance.OnProductsNotReadyEvent += OnProductsNotReady;
  }

  void RemoveIapListener() {
    PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
    PluginManager.Instance.OnPurchaseFailedEvent -= OnPurchaseFailed;
    PluginManager.Instance.OnRestoreFailedEvent -= OnRestoreFailed;
    PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
    PluginManager.Instance.OnPurchaseCancelledEvent -= OnPurchaseCancelled;

    PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
    PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
    PluginManager.Instance.OnProductsNotReadyEvent -= OnProductsNotReady;
  }

  //successfully purchased an IAP.
  void OnPurchaseSuccess(string iapId) {
    Debug.Log("OnPurchaseSuccess: " + iapId);

    // IDs that match none of the four constants are ignored.
    if (iapId.Equals(UnlockManager.full_version)) {
      UnlockedFullVersion();
    } else if (iapId.Equals(UnlockManager.all_content)) {
      UnlockAllContent();
    } else if (iapId.Equals(UnlockManager.all_level)) {
      UnlockAllLevel();
    } else if (iapId.Equals(UnlockManager.no_ads)) {
      UnlockNoAds();
    }
  }

  //failed to purchase an IAP.
  void OnPurchaseFailed(string iapId) {
    Debug.Log("OnPurchaseFailed: " + iapId);
  }

  //user cancelled the purchase operation.
  void OnPurchaseCancelled(string iapId) {
  }

  //Called when a restoration operation has failed.
  void OnRestoreFailed(string iapId) {
  }

  //After Restore IAPs  query .
  void OnRestoreQuerySuccess(string[] iapIds) {
    // full_version covers everything, so the loop stops there; entries before it are already
    // applied. For [all_level, full_version, no_ads], UnlockAllLevel runs, then
    // UnlockedFullVersion, and no_ads is never reached. Ads are still removed, because
    // UnlockedFullVersion sets IsAdRemovedByIAP.
    if (iapIds != null && iapIds.Length > 0) {
      for (int i = 0; i < iapIds.Length; i++) {
        string iapId = iapIds[i];
        if (iapId.Equals(UnlockManager.full_version)) {
          UnlockedFullVersion();
          break;
        }

        if (iapId.Equals(UnlockManager.all_content)) {
          //已经拥有ALL Decoration版本
          UnlockAllContent();
        } else if (iapId.Equals(UnlockManager.all_level)) {
          //已经拥有ALL Level版本
          UnlockAllLevel();
        } else if (iapId.Equals(UnlockManager.no_ads)) {
          // 已经拥有NoAd版本
          UnlockNoAds();
        }
      }
    }
  }

  //IAP products info is being requested.
  void OnProductRequestBegin() {
    // Blocks input while product info is being requested; OnProductRequestEnd removes it.
    BlockLayer.Show("BlockLayer");
  }

  // IAP products info request completed.
  void OnProductRequestEnd() {
    // Passes 0.5f to Remove, so the block layer is not removed at once.
    BlockLayer.Remove(0.5f);
  }

  //No IAP products are available for purchase.
  void OnProductsNotReady() {
  }

  void UnlockedFullVersion() {
    // The guard saves and dispatches only once per unlock. InitBtns and Close still run when the
    // item is already owned, so restoring an owned item still refreshes the UI.
    if (!UnlockManager.instance.GetUnlockFullVersion()) {
      UnlockManager.instance.SaveUnlockFullVersion();
      // The full version also removes ads, which is why InitBtns dims the no-ads button.
      PluginManager.Instance.IsAdRemovedByIAP = true;

      //UI update
      Messenger.DispatchEvent("event_unlock_content");
      Messenger.DispatchEvent("event_unlock_level");
    }

    InitBtns();

    // The full store stays open to show the dimmed buttons; mini stores close after the purchase.
    if (shopType != IapShopType.All) {
      Close();
    }
  }

  void UnlockAllContent() {
    if (!UnlockManager.instance.GetUnlockAllContent()) {
      UnlockManager.instance.SaveUnlockAllContent();
      //UI update
      Messenger.DispatchEvent("event_unlock_content");
    }

    InitBtns();

    if (shopType != IapShopType.All) {
      Close();
    }
  }

  void UnlockAllLevel() {
    if (!UnlockManager.instance.GetUnlockAllLevel()) {
      UnlockManager.instance.SaveUnlockAllLevel();
      //UI update
      Messenger.DispatchEvent("event_unlock_level");
    }

    InitBtns();

    if (shopType != IapShopType.All) {
      Close();
    }
  }

  /// <summary>
  /// Unlike the other unlocks, this saves nothing through UnlockManager, dispatches no event and
  /// does not close a mini store.
  /// </summary>
  void UnlockNoAds() {
    //开启无广告
    PluginManager.Instance.IsAdRemovedByIAP = true;
    InitBtns();
  }

  #endregion


  protected override void OnDestroy() {
    base.OnDestroy();
    // Unsubscribes from the plugin events so a destroyed popup does not get purchase or ad
    // callbacks.
    RemoveIapListener();
    RemoveAllVideoListeners();
  }
}
