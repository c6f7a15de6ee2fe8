/*
 * Automatic rate prompt with two paths. Rating saves the rated flag, calls the SDK rate method and
 * closes. The "why" button closes and queues RateUsPopUpCustomPress on the close event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RateUsPopUpAuto : BasePopUp {
  public Image bg, btnRateus, btnNotNow, btnClose;
  public Image m_Title;
  public Image m_Content;
  static UnityAction ps;

  protected override void OnStart() {
    base.OnStart();
    bg.sprite = loadedSprite["comm/rate/RateBg.png"];
    btnRateus.sprite = loadedSprite["comm/rate/BtnRate.png"];
    btnNotNow.sprite = loadedSprite["comm/rate/BtnWhy.png"];
    btnClose.sprite = loadedSprite["comm/rate/BtnClose.png"];
  }

  public void OnClickRateUs() {
    // Clicks are ignored while the component is disabled.
    if (!enabled) return;
    UnlockManager.instance.SaveRateused();
    PluginManager.Instance.internalSDk.rateUs();
    Close();
  }

  public void OnClickWhy() {
    if (!enabled) return;

    Close();
    //弹出自定义弹框
    onCloseEvent.AddListener(() => {
      Show<RateUsPopUpCustomPress>("RateUsPopUpCustomPress");
    });
  }

  /// <summary>
  /// Every exit goes through this override, so both buttons also reset the level-complete counter
  /// after the base close.
  /// </summary>
  public override void Close() {
    base.Close();
    UnlockManager.instance.ResetLvCompleteCount();
  }

}
