/*
 * Runs a three-box gift popup. The Animator intro calls OnAnimComplete to make the boxes
 * clickable. A click locks all three boxes, opens the chosen one, picks a random reward row and
 * saves its id. The reward sprite loads asynchronously, and on arrival ShowRewardAnim rises, drops
 * and pulses it, fades the boxes and plays particles. After three seconds it invokes OnComplete
 * and, when autoMap is set, loads MapPage.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PresentPopupController : BasePopUp {
  [Space]
  public Image bg;

  public Image title, box1, box2, box3, reward;
  public Image m_Title;
  public ParticleSystem paticle;

  [Header("数据")]
  public TextAsset csv;
  /// <summary>
  /// Needs at least one entry, since OnClickBox indexes a random element with no length check.
  /// </summary>
  public Data[] datas;

  public System.Action OnComplete;

  [System.Serializable]
  public class Data {
    public string lv;
    public string id;
    public string img;
  }

  public bool autoMap = true;

  protected override void OnStart() {
    base.OnStart();
    title.sprite = loadedSprite["comm/box/choose.png"];
    box1.sprite = loadedSprite["comm/box/box1_2.png"];
    box2.sprite = loadedSprite["comm/box/box2_2.png"];
    box3.sprite = loadedSprite["comm/box/box3_2.png"];
    m_Title.sprite = loadedSprite["dialog/HeadIcon/head_HANNAH.png"];
  }

  protected override void OnShow() {
    base.OnShow();
    GetComponent<Animator>().enabled = true;
  }

  public void OnAnimComplete() {
    box1.GetComponent<Button>().interactable = true;
    box2.GetComponent<Button>().interactable = true;
    box3.GetComponent<Button>().interactable = true;
  }

  public void OnClickBox(Image img) {
    AudioManager.Instance.PlaySoundEffect("UI/button_common");

    // Locking every box before loading stops a second click from opening another box and saving a
    // second reward.
    box1.GetComponent<Button>().interactable = false;
    box2.GetComponent<Button>().interactable = false;
    box3.GetComponent<Button>().interactable = false;

    // The key comes from the GameObject name, e.g. box2 gives "comm/box/box2_1.png", so the box
    // objects must be named box1 to box3.
    img.sprite = loadedSprite[string.Format("comm/box/{0}_1.png", img.name)];
    img.SetNativeSize();

    reward.rectTransform.anchoredPosition = img.rectTransform.anchoredPosition;

    // The integer Random.Range excludes its upper bound, so each index from 0 to Length-1 can be
    // drawn.
    Data data = datas[UnityEngine.Random.Range(0, datas.Length)];
    string url = string.Format("rewards/{0}.png", data.img);
    StartCoroutine(LoadSpriteAndReplace(url, reward, obj => {
      reward.SetNativeSize();
      StartCoroutine(ShowRewardAnim());
    }));

    // The reward id is saved right away, without waiting for the sprite load or animation.
    UnlockManager.instance.SaveById(data.id);
  }



  System.Collections.IEnumerator ShowRewardAnim() {
    AudioManager.Instance.PlaySoundEffect("UI/magic");

    reward.color = Color.white;
    reward.transform.localScale = Vector3.zero;
    reward.transform.DOScale(1, 1f);
    reward.rectTransform.DOAnchorPos(new Vector2(0, 70), 1f, false).SetEase(Ease.OutSine);

    // The drop starts after a 1.2s delay, so it begins once the 1s rise to y=70 has finished, and
    // the coroutine waits for it to end.
    yield return reward.rectTransform.DOAnchorPos(new Vector2(0, -80), 1f, false).SetDelay(1.2f).SetEase(Ease.InSine).WaitForCompletion();

    box1.DOFade(0, 0.3f);
    box2.DOFade(0, 0.3f);
    box3.DOFade(0, 0.3f);

    paticle.transform.position = reward.transform.position;
    paticle.Play();

    // A loop count of -1 keeps the reward pulsing between scale 1 and 1.5 until something kills
    // the tween.
    reward.transform.DOScale(1.5f, 0.75f).SetLoops(-1, LoopType.Yoyo);

    yield return new WaitForSeconds(3);
    if (OnComplete != null) {
      OnComplete();
    }
    if (autoMap) {
      Loading.Create("MapPage", 0);
    }
  }
}
