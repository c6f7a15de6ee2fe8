/*
 * Drives the makeup level's tool bars, corner buttons and hand hint with DOTween tweens. ShowUI is
 * a coroutine that brings in the first bar, its icons one by one, then the corner buttons.
 * ShowSecondBar swaps the first bar for a scrollable second bar. That bar hosts one icon group at
 * a time, reparented into m_SecondContent. HideSecondBar reverses the swap and reads which group
 * is still in that content to mark a level step done on MakeupPageManager. Each transition holds
 * BlockLayer until its last tween finishes, so input is blocked while bars move.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MakeupUIController : MonoBehaviour
{
    /// <summary>
    /// Corner buttons that ShowUI slides to their resting anchors: -60 on Y for store and home,
    /// -170 on Y for moregame, -88 on X for progress.
    /// </summary>
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform btnProgress;
    public RectTransform firstBar;
    public RectTransform secondBar;
    /// <summary>
    /// Content of the second bar's scroll view, found by path in Awake; at most one icon group is
    /// parented here at a time.
    /// </summary>
    RectTransform m_SecondContent;
    public RectTransform colorHairIcons;
    public RectTransform blusherIcons;
    public RectTransform m_ColorMouthIcons;
    public RectTransform m_EyelashIcons;
    public RectTransform handTip;

    /// <summary>
    /// Only one hint loop runs, because ShowHandTip and HideHandTip kill this sequence before
    /// anything else.
    /// </summary>
    private Sequence m_HandTipQue;

    void Awake()
    {
        // Must resolve before ShowSecondBar or ClearSecondBarContent runs, as both use it without
        // a check.
        m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
        // Both bars start hidden; ShowUI activates the first and ShowSecondBar the second.
        firstBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        colorHairIcons.gameObject.SetActive(false);
        blusherIcons.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlocks every ToolIconButton under the four icon groups, including those in currently hidden
    /// groups.
    /// </summary>
    public void UnlockToolsAndDecoras()
    {
        UnlockToolIcons(colorHairIcons);
        UnlockToolIcons(blusherIcons);
        UnlockToolIcons(m_ColorMouthIcons);
        UnlockToolIcons(m_EyelashIcons);
    }

    void UnlockToolIcons(Transform icons)
    {
        // Unity's bool conversion skips an unassigned or destroyed group.
        if (icons)
        {
            // Passing true includes inactive children, so icons in hidden groups are unlocked too.
            foreach (var item in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                item.Unlock(false);
            }
        }
    }

    public void UnlockLevels()
    {
        // Only tools whose shop type is Full_Level are unlocked; other locked tools stay as they
        // are.
        foreach (var item in firstBar.GetComponentsInChildren<BaseTool>(true))
        {
            if (item.iapShopType == IapPopUp.IapShopType.Full_Level)
            {
                item.Unlock();
            }
        }
    }

    public void HideHandTip()
    {
        // Kill(false) stops the loop where it is, without jumping to its end state.
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }

    /// <summary>
    /// One loop lasts 0.2 + during + 0.2 + 0.2 seconds, e.g. during = 1 gives 1.6 s. It repeats
    /// endlessly, restarting from startPos, until HideHandTip or another ShowHandTip call.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        // Resetting to opaque white undoes the fade-out left by a previous loop, so the first
        // fade-in segment acts as a short visible pause at startPos.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Last sibling draws the hand above the other UI under the same parent.
        handTip.transform.SetAsLastSibling();
        m_HandTipQue= DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    /// <summary>
    /// Must be started with StartCoroutine. Input stays blocked until the first bar's icons have
    /// popped in; the corner buttons move after the block is removed.
    /// </summary>
    public IEnumerator ShowUI(float delay = 0f)
    {
        BlockLayer.Show("BlockLayer2");

        firstBar.gameObject.SetActive(true);
        // Only children 1 through 6 are animated, so child 0 and any child past index 6 are left
        // untouched. Each is first pushed 200 units left.
        for (int i = 1; i < firstBar.childCount && i < 7; i++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            var pos = child.anchoredPosition;
            pos.x -= 200;
            child.anchoredPosition = pos;
        }
        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The coroutine waits here until the bar reaches x = 85.
        yield return firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        yield return new WaitForSeconds(0.05f);
        for (int i = 1; i < firstBar.childCount && i < 7; i++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            // The target is taken from the already shifted position, so +200 returns each icon to
            // where it was before ShowUI. The icons start 0.1 s apart.
            child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            yield return new WaitForSeconds(0.1f);
        }
        BlockLayer.Remove();
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
        btnProgress.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.5f);
    }

    /// <summary>
    /// DOKill(false) drops any pending bar tween, such as the slide-in queued by HideSecondBar, so
    /// it cannot pull the bar back; the bar is deactivated once off screen.
    /// </summary>
    public void HideFirstBar()
    {
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
    }

    public void ShowColorMouthSecondBar()
    {
        ShowSecondBar(m_ColorMouthIcons);
    }

    public void ShowEyelashSecondBar()
    {
        ShowSecondBar(m_EyelashIcons);
    }

    /// <summary>
    /// Timeline: the first bar leaves during 0.4–0.8 s and the second bar slides in during 1.0–1.4
    /// s, when input unblocks. The icon group then scrolls from half its height down to 0 during
    /// 1.4–2.15 s.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show("BlockLayer2");
        // Removing the previous group first keeps child 0 of the content equal to this bar, which
        // HideSecondBar relies on.
        ClearSecondBarContent();
        //move toolbar
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
        firstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
        //move second bar
        secondBar.gameObject.SetActive(true);

        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        // Starts raised by half its own height, e.g. height 800 starts at y = 400 and the tween
        // below brings it to 0.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        // The content height matches the bar so the scroll range fits it, and the scroll is reset
        // to the top.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;

        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 1f);
        secondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove();
        });
        //scroll bar
        bar.DOKill(false);
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// Reverses ShowSecondBar: the second bar leaves during 0.4–0.8 s and the first bar returns
    /// during 0.9–1.3 s, when input unblocks and step completion is checked.
    /// </summary>
    public void HideSecondBar()
    {
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
        secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            secondBar.gameObject.SetActive(false);
        });
        //move toolbar
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
        firstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove();
            //unlock finish stage5
            if (m_SecondContent.GetChild(0) == m_ColorMouthIcons)
            {
                if (!MakeupPageManager.Instance.STEP_5)
                {
                    MakeupPageManager.Instance.STEP_5 = true;
                    MakeupPageManager.Instance.quanpingParticle.Play();
                    MakeupPageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
                AudioManager.Instance.PlaySoundEffect("Common/socute");
            }
            else if (m_SecondContent.GetChild(0) == m_EyelashIcons)
            {
                if (!MakeupPageManager.Instance.STEP_3)
                {
                    MakeupPageManager.Instance.STEP_3 = true;
                    MakeupPageManager.Instance.quanpingParticle.Play();
                    MakeupPageManager.Instance.CheckLevelComplete(true);
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                    AudioManager.Instance.PlaySoundEffect("Level_Makeup/trendystyle");
                }
            }
        });
    }

    /// <summary>
    /// Moves the current group back under this object, parks it at (2000, 2000) and hides it so
    /// ShowSecondBar can reuse it. Only child 0 is handled, since the content holds at most one
    /// group.
    /// </summary>
    void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            var child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }

#region right bar
    public void ShowProgressPopup(Transform btn)
    {
        BasePopUp.Show<CheckListPopup>("MakeupChecklistPopup", btn);
    }

    public void ShowProgressChangeAnim()
    {
        // Killing first makes repeated calls restart the spin instead of stacking rotations.
        btnProgress.DOKill(false);
        // FastBeyond360 makes the 0→360 target a full turn. The rotation is then set to identity
        // so it is left exactly at rest.
        btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() => {
            btnProgress.localRotation = Quaternion.identity;
        });
    }

    public void ShowHatPopup(Transform btn)
    {
        BasePopUp.Show<HatPopup>("MakeupHatPopup", btn);
    }

    public void ShowBagPopup(Transform btn)
    {
        BasePopUp.Show<HatPopup>("MakeupBagPopup", btn);
    }

    public void ShowBlusgerPopup(Transform btn)
    {
        BasePopUp.Show<BlusherPopup>("MakeupBlusherPopup", btn);
    }
#endregion
}
