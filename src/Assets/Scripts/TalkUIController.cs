/*
 * Drives two speech bubbles and a next button with DOTween scale animations. ShowLeft and
 * ShowRight run ShowTalk, which waits any delay and hides the other bubble. It then requests the
 * bubble sprite from ResManager asynchronously, pops the bubble in and plays its voice as music,
 * keeping the path for StopSound. Hide scales the bubbles out, while Reset stops everything at
 * once and clears onNext. OnClickNext clears onNext before invoking it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 剧情对话气泡：左右两个气泡（气泡图片里画着对话文字），可以带配音，以及"下一步"按钮
/// </summary>
public class TalkUIController : MonoBehaviour {
    // 左边、右边的对话气泡
    public Image leftTalk;
    public Image rightTalk;

    // 下一步按钮
    public Transform btnNext;

    // 点击下一步按钮
    public Action onNext;

    // 当前气泡的配音
    string m_Sound;

    /// <summary>
    /// Hides both bubbles and the button from the start; all three references must be assigned.
    /// </summary>
    void Awake () {
        Reset ();
    }

    /// <summary>
    /// 显示左边的气泡，talkImage: StreamingAssets 下的气泡图片，sound: 配音，loop: 气泡一直跳动，delay: 延迟显示的秒数
    /// </summary>
    public void ShowLeft (string talkImage, string sound = null, bool loop = false, float delay = 0) {
        StartCoroutine (ShowTalk (leftTalk, rightTalk, talkImage, sound, loop, delay));
    }

    /// <summary>
    /// 显示右边的气泡
    /// </summary>
    public void ShowRight (string talkImage, string sound = null, bool loop = false, float delay = 0) {
        StartCoroutine (ShowTalk (rightTalk, leftTalk, talkImage, sound, loop, delay));
    }

    IEnumerator ShowTalk (Image talk, Image other, string talkImage, string sound, bool loop, float delay) {
        if (delay > 0) {
            yield return new WaitForSeconds (delay);
        }

        // Also kills a pending HideTalk tween on the other bubble, so its deactivate callback does
        // not run.
        other.transform.DOKill ();
        other.gameObject.SetActive (false);

        // The pop-in below starts before this load finishes, so the bubble may show its previous
        // sprite until the callback arrives.
        ResManager.Instance.LoadSpriteFromStreamingAsset (talkImage, (Sprite sprite) => {
            // talk may have been destroyed by the time the load finishes; a null sprite after a
            // failure keeps the old one.
            if (talk && sprite) {
                talk.sprite = sprite;
                talk.SetNativeSize ();
            }
        });

        talk.gameObject.SetActive (true);
        talk.transform.DOKill ();
        // Example: OutBack from 0 to 1 over 0.5 s overshoots to about 1.1 before settling at 1.
        talk.transform.localScale = Vector3.zero;
        Tween tween = talk.transform.DOScale (1, 0.5f).SetEase (Ease.OutBack);
        if (loop) {
            tween.OnComplete (() => {
                // Pulses between 1 and 1.05 forever, until a later DOKill.
                talk.transform.DOScale (1.05f, 0.5f).SetLoops (-1, LoopType.Yoyo);
            });
        }

        // Overwritten even with null, so StopSound only affects the latest bubble's voice.
        m_Sound = sound;
        if (!string.IsNullOrEmpty (sound)) {
            AudioManager.Instance.PlayMusic (sound);
        }
    }

    /// <summary>
    /// 收起气泡和下一步按钮（配音不停）
    /// </summary>
    public void Hide () {
        HideTalk (leftTalk);
        HideTalk (rightTalk);
        btnNext.DOKill ();
        btnNext.gameObject.SetActive (false);
    }

    void HideTalk (Image talk) {
        // An inactive bubble is skipped, so it is not animated again.
        if (!talk.gameObject.activeSelf) {
            return;
        }
        talk.transform.DOKill ();
        // The callback deactivates the bubble only if no ShowTalk or Reset kills the tween first.
        talk.transform.DOScale (0, 0.3f).SetEase (Ease.InBack).OnComplete (() => {
            talk.gameObject.SetActive (false);
        });
    }

    /// <summary>
    /// 回到初始状态：气泡和按钮都不显示
    /// </summary>
    public void Reset () {
        // Cancels delayed ShowTalk calls still waiting, but not sprite loads already started in
        // ResManager, whose callbacks can still set a sprite.
        StopAllCoroutines ();
        leftTalk.transform.DOKill ();
        rightTalk.transform.DOKill ();
        btnNext.DOKill ();
        leftTalk.gameObject.SetActive (false);
        rightTalk.gameObject.SetActive (false);
        btnNext.gameObject.SetActive (false);
        onNext = null;
    }

    /// <summary>
    /// 显示下一步按钮
    /// </summary>
    public void ShowNextBtn () {
        btnNext.gameObject.SetActive (true);
        btnNext.DOKill ();
        btnNext.localScale = Vector3.zero;
        // Same pop-in as a bubble, then pulses between 1 and 1.1 every 0.6 s.
        btnNext.DOScale (1, 0.5f).SetEase (Ease.OutBack).OnComplete (() => {
            btnNext.DOScale (1.1f, 0.6f).SetLoops (-1, LoopType.Yoyo);
        });
    }

    /// <summary>
    /// 点击下一步按钮
    /// </summary>
    public void OnClickNext () {
        AudioManager.Instance.PlaySoundEffect ("UI/button_common");
        btnNext.DOKill ();
        btnNext.gameObject.SetActive (false);
        // Clearing before the call lets next() assign a new onNext without losing it; until then,
        // further clicks do nothing.
        Action next = onNext;
        onNext = null;
        if (next != null) {
            next ();
        }
    }

    /// <summary>
    /// 停止当前气泡的配音
    /// </summary>
    public void StopSound () {
        // Only the voice of the most recent ShowTalk is stopped.
        if (!string.IsNullOrEmpty (m_Sound)) {
            AudioManager.Instance.StopMusicByPath (m_Sound);
        }
    }
}
