/*
 * Follow-up rate prompt opened from RateUsPopUpAuto's "why" path. Its rate button saves the flag,
 * calls the SDK and closes, and every close resets the level-complete counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopUpCustomPress : BasePopUp {
  public Image bg, btnRateus, btnNotNow, btnClose;
  public Image m_Content;

  protected override void OnStart() {
    base.OnStart();
    bg.sprite = loadedSprite["comm/rate/RateBg2.png"];
    btnRateus.sprite = loadedSprite["comm/rate/BtnRate.png"];
    btnNotNow.sprite = loadedSprite["comm/rate/BtnNotNow.png"];
    btnClose.sprite = loadedSprite["comm/rate/BtnClose.png"];
  }

  public void OnClickRateUs() {
    // Clicks are ignored while the component is disabled.
    if (!enabled) return;
    UnlockManager.instance.SaveRateused();
    PluginManager.Instance.internalSDk.rateUs();
    Close();
  }

  public override void Close() {
    base.Close();
    UnlockManager.instance.ResetLvCompleteCount();
  }
}
