/*
 * Overlay that locks a map scene. Start stretches it over its parent, fades in the mask, pops in
 * the lock button and starts a pulse. It then opens the MiniIapPopup video-unlock offer and
 * listens for "event_unlock_level". Both unlock routes end in Remove, which unregisters the
 * listener, animates out, invokes removed and destroys the object. Instance refers to the current
 * overlay until that point.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScenLockedController : MonoBehaviour {
  public static ScenLockedController Instance;
  DG.Tweening.Tween m_yoyoTween;

  public Image mask;

  public Transform lockBtn;
  [HideInInspector]
  public string unlockId;
  public System.Action removed;

  Vector3 m_LockSc;
  System.Collections.IEnumerator Start() {
    (transform as RectTransform).offsetMin = new Vector2(0, 0);
    (transform as RectTransform).offsetMax = new Vector2(0, 0);
    Instance = this;
    // The authored scale is saved before zeroing, so the pop-in and the 1.1x pulse target it.
    m_LockSc = lockBtn.localScale;
    mask.color = new Color(0, 0, 0, 0);
    lockBtn.localScale = Vector3.zero;
    lockBtn.GetComponent<Button>().enabled = false;

    yield return mask.DOFade(0.7f, 0.25f).WaitForCompletion();
    yield return lockBtn.DOScale(m_LockSc, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();

    m_yoyoTween = lockBtn.transform.DOScale(m_LockSc * 1.1f, 1).SetLoops(-1, LoopType.Yoyo);

    yield return new WaitForSeconds(0.25f);
    ShowVideoAlert();
    lockBtn.GetComponent<Button>().enabled = true;

    // Subscribed only after the intro finishes; Remove unsubscribes it.
    Messenger.AddListener("event_unlock_level", Remove);
  }

  void ShowVideoAlert() {
    string adShopName = "MiniIapPopup";

    Transform adObj = GameObject.Instantiate(Resources.Load<Transform>(adShopName));
    adObj.SetParent(this.transform.parent);
    adObj.localScale = Vector3.one;
    adObj.localPosition = Vector3.zero;
    IapPopUp iap = adObj.GetComponent<IapPopUp>();
    iap.shopType = IapPopUp.IapShopType.Full_Level;
    // unlockId is read here and in OnUnlock, so whoever creates the overlay must set it before the
    // intro ends.
    iap.SetVideoUnlockCallback(unlockId, OnUnlock);
  }

  void OnUnlock() {
    UnlockManager.instance.SaveMapSceneUnlocked(unlockId);
    Remove();
  }

  public void OnClickMap() {
    Loading.Create("MapPage", 0);
  }

  public void OnClickLock() {
    if (!enabled) return;
    // m_yoyoTween is non-null only from the end of the intro until Remove, so taps outside that
    // window do nothing.
    if (m_yoyoTween != null) {
      AudioManager.Instance.PlaySoundEffect("UI/button_common");
      ShowVideoAlert();
    }
  }

  public void Remove() {
    AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");

    Messenger.RemoveListener("event_unlock_level", Remove);

    this.enabled = false;
    m_yoyoTween.Kill(false);
    m_yoyoTween = null;
    lockBtn.GetComponent<Button>().interactable = false;
    lockBtn.DOScale(0, 0.4f).SetEase(Ease.InBack);
    // removed fires and the object is destroyed only after the mask fade (0.3s delay plus 0.25s),
    // once the 0.4s lock shrink is nearly done.
    mask.DOFade(0, 0.25f).SetDelay(0.3f).OnComplete(() => {
      if (removed != null) {
        removed();
      }
      Destroy(this.gameObject);
      Instance = null;
    });
  }
}
