/*
 * Drives the facial-care screen's UI with DOTween. A tool bar (firstBar) slides in from the left
 * and can be swapped for a second bar that hosts one borrowed RectTransform, while the corner
 * buttons drop into place. The show and hide methods raise BlockLayer "BlockLayer2" and remove it
 * in a tween's completion callback, so input stays blocked until the slide finishes. The tool
 * animation pairs subscribe their back handler to the dragger's OnTweenOverAction. Other helpers
 * open popups through BasePopUp.Show, loop a hand hint and swap the cup objects.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class FacialCarePageUIController : MonoBehaviour {
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform btnProgress;
    public RectTransform firstBar;
    public RectTransform secondBar;
    /// <summary>
    /// Scroll content under secondBar, found in Awake. ClearSecondBarContent moves out child 0
    /// before ShowSecondBar parents a new bar, so it holds one bar at a time.
    /// </summary>
    private RectTransform m_SecondContent;
    public RectTransform handTip;
    public Transform m_ToolCupEmpty;
    public Transform m_ToolCupFull;
    /// <summary>
    /// The looping hand-hint sequence; each ShowHandTip kills the previous one first, so only one
    /// sequence runs.
    /// </summary>
    private Sequence m_HandTipQue;

    private void Awake()
    {
        firstBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        // If the path "ScrollBar/Viewport/Content" is missing, the cast yields null and later uses
        // of m_SecondContent throw.
        m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
    }

    public void Init()
    {
    }

    public void UnlockToolsAndDecoras()
    {
    }

    private void UnlockToolIcons(Transform icons)
    {
        // Unity's bool conversion skips both a null and a destroyed Transform;
        // GetComponentsInChildren(true) also reaches inactive icons.
        if (icons)
        {
            ToolIconButton[] ss = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var s in ss)
            {
                s.Unlock(false);
            }
        }
    }

    public void UnlockLevels()
    {
        // Includes inactive children, but only tools whose shop type is Full_Level are unlocked.
        BaseTool[] ss = firstBar.GetComponentsInChildren<BaseTool>(true);
        foreach(var s in ss)
        {
            if(s.iapShopType == IapPopUp.IapShopType.Full_Level)
            {
                s.Unlock();
            }
        }
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        // Resets the colour to opaque white before the loop starts. One cycle is fade in 0.2s,
        // move for `during`, fade out 0.2s, then a 0.2s wait; with during = 1 a cycle lasts 1.6s.
        // SetLoops(-1) repeats it until HideHandTip kills it.
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Last sibling draws on top of the other UGUI siblings, so the hand stays visible above
        // the tools.
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();
    }

    public IEnumerator ShowUI()
    {
        // Must be run with StartCoroutine. Children 1 to 6 are pushed 200 units left; child 0 is
        // skipped and the loop breaks at index 7. With 9 children, indices 7 and 8 are never
        // offset, and the second loop only restores the same six.
        BlockLayer.Show("BlockLayer2");
        firstBar.gameObject.SetActive(true);
        for(int i = 1; i < firstBar.childCount; i ++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            if (i > 6)
                break;

            Vector2 pos = child.anchoredPosition;
            pos.x -= 200f;
            child.anchoredPosition = pos;
        }

        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        yield return firstBar.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05f);

        for (int i = 1; i < firstBar.childCount; i++)
        {
            RectTransform child = firstBar.GetChild(i) as RectTransform;
            if (i > 6)
                break;

            // Each child slides back +200 to its original x, with the children staggered 0.1s
            // apart.
            child.DOAnchorPosX(child.anchoredPosition.x + 200f, 0.25f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
        }
        // Input is unblocked before the corner buttons arrive. The button tweens use delays of 0,
        // 0.1, 0.2 and 0.5s, and the later sounds are given the matching 0.2 and 0.5 values.
        BlockLayer.Remove(0);
        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnStore.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60f, 0.2f).SetDelay(0.1f).SetEase(Ease.OutBack);
        btnMoregame.DOAnchorPosY(-170f, 0.2f).SetDelay(0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        btnProgress.DOAnchorPosX(-88f, 0.2f).SetDelay(0.5f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.5f);
    }

    public void ShowFirstBar()
    {
        BlockLayer.Show("BlockLayer2");
        firstBar.gameObject.SetActive(true);
        // Killing without completing lets a new slide-in take over from wherever a running hide
        // left the bar.
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        // The 0.9s delay matches the value passed to the sound call; the block is lifted only when
        // the bar reaches x = 85.
        firstBar.DOAnchorPosX(85f, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove(0);
        });
    }

    public void HideFirstBar()
    {
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // The bar is deactivated only once it has slid out to x = -90.
        firstBar.DOAnchorPosX(-90f, 0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
    }


    public void HideBtns()
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnProgress.DOScale(Vector3.zero, 0.2f);
        btnStore.DOScale(Vector3.zero, 0.2f);
        btnMoregame.DOScale(Vector3.zero, 0.2f);
        btnHome.DOScale(Vector3.zero, 0.2f);
    }

    public void ShowBeanPopup(Transform bean)
    {
        // The popup is moved onto the bean and keeps a reference to it as the selected bean.
        BeanPopup popup = BasePopUp.Show<BeanPopup>("BeanPopup", bean);
        popup.transform.position = bean.position;
        popup.m_SelectedBean = bean;
    }

    public void ShowMakeEyelashPopup(Transform btn)
    {
        BasePopUp.Show<MakeEyelashPopup>("MakeEyelashPopup", btn);
    }

    public void ShowJuicePopup(Transform btn)
    {
        BasePopUp.Show<JuicePopup>("JuicePopup", btn);
    }

    public WirePopup ShowWirePopup(Transform btn)
    {
        // Only the wire popup receives FacialCarePageManager.Instance and is returned to the
        // caller.
        return BasePopUp.Show<WirePopup>("WirePopup", btn, FacialCarePageManager.Instance);
    }

    public void ShowChecklistPopup(Transform btn)
    {
        BasePopUp.Show<CheckListPopup>("FacialCareCheckListPopup", btn);
    }

    public void ShowProgressChangeAnim()
    {
        btnProgress.DOKill(false);
        // FastBeyond360 makes the tween do a full turn, where 360 would otherwise equal 0.
        // Resetting to identity on completion means each spin starts from zero.
        btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() =>
        {
            btnProgress.localRotation = Quaternion.identity;
        });
    }

    public void Tool1ShowAnim(UGUIDrag drager)
    {
        // Removing before adding keeps exactly one Tool1Back subscription, however often the show
        // runs.
        drager.OnTweenOverAction -= Tool1Back;
        drager.OnTweenOverAction += Tool1Back;
        RectTransform paper = drager.transform.Find("Paper") as RectTransform;
        paper.DOKill(false);
        paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, 0);
        // The paper is snapped to y = 0 and raised to 50. Afterwards the drag target becomes
        // visible and the paper's own Image turns transparent.
        paper.DOAnchorPosY(50, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            drager.dragTarget.GetComponent<Image>().color = Color.white;
            paper.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        });
    }

    private void Tool1Back(UGUIDrag drager)
    {
        // Unsubscribes itself, so it runs once per Tool1ShowAnim. The paper drops from 50 to 17.4,
        // and the next show snaps it back to 0 anyway.
        drager.OnTweenOverAction -= Tool1Back;
        drager.dragTarget.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        RectTransform paper = drager.transform.Find("Paper") as RectTransform;
        paper.Find("Image").GetComponent<Image>().color = Color.white;
        paper.DOKill(false);
        paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, 50);
        paper.DOAnchorPosY(17.4f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            paper.Find("Image").GetComponent<Image>().color = Color.white;
        });
    }

    public void Tool2ShowAnim(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= Tool2Back;
        drager.OnTweenOverAction += Tool2Back;
        RectTransform gai = drager.transform.Find("Gai") as RectTransform;
        gai.DOKill(false);
        gai.anchoredPosition = new Vector2(gai.anchoredPosition.x, 17);
        // The lid "Gai" moves from y = 17 down to -21.
        gai.DOAnchorPosY(-21, 0.3f).SetEase(Ease.InBack);
    }

    private void Tool2Back(UGUIDrag drager)
    {
        // Does not unsubscribe, so Tool2Back stays attached to the dragger. The show's
        // remove-then-add still keeps it to a single subscription.
        RectTransform gai = drager.transform.Find("Gai") as RectTransform;
        gai.DOKill(false);
        gai.anchoredPosition = new Vector2(gai.anchoredPosition.x, -21);
        gai.DOAnchorPosY(17, 0.3f).SetEase(Ease.OutBack);
    }

    public void Tool6ShowAnim(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= Tool6Back;
        drager.OnTweenOverAction += Tool6Back;
        // Hides the drag target's own image and activates its child "Image"; Tool6Back reverses
        // both and unsubscribes.
        drager.dragTarget.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        Transform paper = drager.dragTarget.transform.Find("Image");
        paper.gameObject.SetActive(true);
    }

    public void Tool6Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= Tool6Back;
        drager.dragTarget.GetComponent<Image>().color = Color.white;
        Transform paper = drager.dragTarget.transform.Find("Image");
        paper.gameObject.SetActive(false);
    }

    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show("BlockLayer2");
        // Returns the previously hosted bar before this one is parented in.
        ClearSecondBarContent();
        firstBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.3f);
        // Timeline: the first bar leaves from 0.4 to 0.8s, the second bar arrives from 1.0 to
        // 1.4s, and the block is lifted at 1.4s.
        firstBar.DOAnchorPosX(-90f, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        // Starts the bar half its height up, so it scrolls into place. Example: a height of 300
        // starts at y = 150 and eases to 0 over 0.75s, beginning at 1.4s.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        // The content height matches the bar and is reset to zero, so the scroll view opens at the
        // start.
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;

        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        secondBar.DOAnchorPosX(85f, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove(0);
        });

        bar.DOKill(false);
        bar.DOAnchorPosY(0, 0.75f).SetEase(Ease.InOutSine).SetDelay(1.4f);
    }

    public void HideSecondBar(bool showFirstBar = true)
    {
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill(false);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        // The block is removed only once. Without the first bar it is removed when this slide-out
        // completes at 0.8s; otherwise it is removed when the first bar finishes returning at
        // 1.3s.
        secondBar.DOAnchorPosX(-120f, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            secondBar.gameObject.SetActive(false);
            if(!showFirstBar)
            {
                BlockLayer.Remove(0);
            }
        });

        if (showFirstBar)
        {
            firstBar.gameObject.SetActive(true);
            firstBar.DOKill(false);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
            firstBar.DOAnchorPosX(85f, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                BlockLayer.Remove(0);
            });
        }
    }

    private void ClearSecondBarContent()
    {
        // Only child 0 is handled. It is reparented to this controller, parked at (2000, 2000) and
        // deactivated, so a later ShowSecondBar can take it again.
        if(m_SecondContent.childCount > 0)
        {
            RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }

    public void SetCupFull()
    {
        m_ToolCupEmpty.gameObject.SetActive(false);
        m_ToolCupFull.gameObject.SetActive(true);
        // The full cup shows the "juice_s" image and hides "juice_b".
        m_ToolCupFull.transform.Find("Image/juice_s").gameObject.SetActive(true);
        m_ToolCupFull.transform.Find("Image/juice_b").gameObject.SetActive(false);
    }

    public void SetCupEmpty()
    {
        m_ToolCupEmpty.gameObject.SetActive(true);
        m_ToolCupFull.gameObject.SetActive(false);
    }
}
