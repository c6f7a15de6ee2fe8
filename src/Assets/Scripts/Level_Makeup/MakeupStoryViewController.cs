/*
 * Plays the level's intro story. `Init` saves two materials' textures and swaps in loaded ones;
 * `OnDisable` puts the originals back. `StartGame` runs a timed coroutine of tweens, dialogue
 * lines and sounds that ends on a next button. That button opens a selection loop: choosing the
 * table leads to the ring popup, and any other choice leads to the under-bed popup and back to the
 * selection. A completed ring popup, or the skip button at any time, hands over to
 * `MakeupPageManager.StartMakeup`.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class MakeupStoryViewController : BaseView {
    // 背景插画1
    [Space]
    public Material vampirebellMat;
    /// <summary>
    /// Holds the material's texture from before `Init` so that `OnDisable` can restore it.
    /// </summary>
    Texture m_vampirebellTex;

    // 背景插画2
    public Material speakSelfMat;
    Texture m_speakSelfTex;

    // 动画容器
    [Space]
    public Transform container;
    public Animator speakSelf;
    public Animator vampireBella;
    public SkeletonAnimation curtain;
    public Transform glassLight;

    // 跳过按钮
    public Transform btnSkip;

    // 对话组件
    public TalkUIController talkUIController;

    // 是否点击了床底
    [HideInInspector]
    public bool clickedUnderBed = false;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init () {

        // The original texture is read before it is overwritten; reversing these lines would save
        // the loaded one instead.
        m_vampirebellTex = vampirebellMat.mainTexture;
        vampirebellMat.mainTexture = loadedTexture2D["Level_Makeup/VampireBella.png"];

        m_speakSelfTex = speakSelfMat.mainTexture;
        speakSelfMat.mainTexture = loadedTexture2D["Level_Makeup/soliloquize.png"];

    }

    /// <summary>
    /// 剧情介绍
    /// </summary>
    public void StartGame () {
        StartCoroutine (StartAnim ());
    }

    /// <summary>
    /// The timeline runs roughly 21 s: 0.4 s slide, 4.2 s talk, 1 s delay plus 0.5 s flash, 1 s
    /// flash shrink, then waits of 2.5, 2.5, 5, 3 and 1 s before the next button appears.
    /// </summary>
    IEnumerator StartAnim () {
        talkUIController.gameObject.SetActive (true);

        // 现实台表
        yield return speakSelf.transform.DOLocalMoveX (0f, 0.4f)
                             .SetEase (Ease.OutQuart)
                             .WaitForCompletion ();
        // 显示按钮
        btnSkip.DOScale (1f, 0.7f)
               .SetEase (Ease.OutBack);

        talkUIController.ShowLeft ("dialog/dialogue1-1.png", "Level_Makeup/lv1_1", false);

        speakSelf.Play ("talk lv1-07");

        yield return new WaitForSeconds (4.2f);

        talkUIController.Hide ();

        AudioManager.Instance.PlaySoundEffect ("Level_Makeup/curtain");
        curtain.AnimationName = "animation";

        // 窗前闪光
        yield return glassLight.DOScale (200f, 0.5f)
                               .SetDelay (1f)
                               .WaitForCompletion ();
        // The first character is destroyed and the second shown while the glass light is at scale
        // 200. The light then shrinks to 10.
        Destroy (speakSelf.gameObject);

        vampireBella.transform.localScale = Vector3.one;

        talkUIController.Reset ();

        vampireBella.Play ("vampire");

        yield return glassLight.DOScale (10f, 1f).WaitForCompletion ();

        talkUIController.ShowLeft ("dialog/dialogue1-2.png", "Level_Makeup/oh_no_sunshie");

        // 阿拉尖叫
        yield return new WaitForSeconds (2.5f);
        talkUIController.Hide ();

        // 尖叫声和破碎声
        AudioManager.Instance.PlaySoundEffect ("Level_Makeup/screaming");

        yield return new WaitForSeconds (2.5f);
        AudioManager.Instance.PlaySoundEffect ("Level_Makeup/Ice_Cracking");

        yield return new WaitForSeconds (5f);
        talkUIController.ShowLeft ("dialog/dialogue1-3.png", "Level_Makeup/how_can_i_forget_ring");

        yield return new WaitForSeconds (3f);
        talkUIController.ShowLeft ("dialog/dialogue1-4.png");

        yield return new WaitForSeconds (1f);
        talkUIController.ShowNextBtn ();
        // The next button's callback hides the dialogue and opens the selection popup that starts
        // the choice loop.
        talkUIController.onNext = () => {
            StopCoroutine (StartAnim ());
            talkUIController.Hide ();

            ShowSelectPopup();
        };
    }

    void ShowSelectPopup () {
        RingSelectPopupController pop = BasePopUp.Show<RingSelectPopupController> ("RingSelectPopup");
        // Each selection popup registers its own close listener. Any choice other than the table
        // shows the under-bed popup, whose close reopens this selection, so the loop repeats until
        // the ring popup completes.
        pop.onCloseEvent.AddListener (() => {
            // show ring popup
            if (pop.currentClickItem == RingSelectPopupController.ClickItem.OnTable) {
                ShowRingPopup ();
            } else {
                UnderBedPopupController p = BasePopUp.Show<UnderBedPopupController> ("UnderBedPopup");
                p.onCloseEvent.AddListener (() => {
                    ShowSelectPopup();
                });
            }

        });
    }

    void ShowRingPopup () {
        RingPopupController ringpop = BasePopUp.Show<RingPopupController> ("RingPopup");
        ringpop.onCloseEvent.AddListener (() => {
            // On completion the skip button is destroyed if it still exists, then the level
            // starts. Otherwise the under-bed popup is shown and the selection loop resumes.
            if (ringpop.isComplete) {
                // 正常开启下一关 隐藏跳过按钮
                if (btnSkip) {
                    Destroy (btnSkip.gameObject);
                }

                // 开启下一关
                MakeupPageManager.Instance.StartMakeup ();
            } else {
                //  如果是从床下回来的 显示床底界面
                UnderBedPopupController p = BasePopUp.Show<UnderBedPopupController> ("UnderBedPopup");
                p.onCloseEvent.AddListener (() => {
                    ShowSelectPopup();
                });
            }
        });
    }

    // 跳过
    public void OnClickSkip () {
        AudioManager.Instance.PlaySoundEffect ("UI/button_common");
        btnSkip.DOKill ();
        // Turning off raycasts stops the button from taking a second click while it shrinks over
        // 0.75 s.
        btnSkip.GetComponent<Graphic> ().raycastTarget = false;
        btnSkip.DOScale (0f, 0.75f)
               .SetEase (Ease.InBack)
               .OnComplete (() => {
                   Destroy (btnSkip.gameObject);
               });

        // Both this view's coroutines and the talk UI's are stopped, and its sound cut, before the
        // talk UI is destroyed, so no queued dialogue or sound plays after skipping.
        StopAllCoroutines ();
        talkUIController.StopAllCoroutines ();

        talkUIController.StopSound ();

        Destroy (talkUIController.gameObject);

        // 开启下一关
        MakeupPageManager.Instance.StartMakeup ();
    }

    /// <summary>
    /// 恢复材质
    /// </summary>
    void OnDisable () {
        // revert material when disabled
        if (m_vampirebellTex && vampirebellMat) {
            // Each texture is restored only when both the saved texture and the material exist; if
            // `Init` never ran, the saved fields are null and nothing changes.
            vampirebellMat.mainTexture = m_vampirebellTex;
        }

        if (m_speakSelfTex && speakSelfMat) {
            speakSelfMat.mainTexture = m_speakSelfTex;
        }
    }
}
