/*
 * Runs the guitar-repair level's UI with DOTween tweens and coroutines. It slides the two first
 * bars and a second bar in and out, pops the four corner buttons, loops a hand hint and plays the
 * feedback animations for dragged tools. It also flashes a white mask and opens popups. Awake
 * hides both first bars and caches the second bar's scroll content, so ShowUI1 or ShowUI2 must run
 * before either first bar is seen. Each bar transition calls BlockLayer.Show("BlockLayer2") and
 * calls BlockLayer.Remove when the last tween of that transition ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class RepairGuitarUIController : MonoBehaviour {
    public RectTransform btnHome;
    public RectTransform btnStore;
    public RectTransform btnMoregame;
    public RectTransform btnProgress;

    public RectTransform m_FristBar1;

    public RectTransform m_FristBar2;

    public RectTransform m_SecondBar;
    /// <summary>
    /// Scroll content of the second bar, found in Awake. ShowSecondBar parents one icon set here
    /// after ClearSecondBarContent has moved the previous first child out.
    /// </summary>
    RectTransform m_SecondContent;

    public RectTransform handTip;

    /// <summary>
    /// Current looping hand-hint sequence; it is killed before a new one starts or the hint is
    /// hidden, so two hints never animate the same hand.
    /// </summary>
    Sequence m_HandTipQue;

    public RectTransform m_PasterIcons;

    public Image m_WhiteMask;


    void Awake() {
        m_FristBar1.gameObject.SetActive(false);
        m_FristBar2.gameObject.SetActive(false);

        // The cast yields null if the found child has no RectTransform, and Find yields null if
        // the path is absent.
        m_SecondContent = m_SecondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
    }

    public void Init() {
    }

    public void UnlockToolsAndDecoras() {
        UnlockToolIcons(m_PasterIcons);
    }

    /// <summary>
    /// A destroyed or unassigned Transform converts to false here. Passing true includes inactive
    /// children, so icons on hidden bars are unlocked too.
    /// </summary>
    void UnlockToolIcons(Transform icons) {
        if(icons) {
            foreach(var item in icons.GetComponentsInChildren<ToolIconButton>(true)) {
                item.Unlock(false);
            }
        }
    }

    /// <summary>
    /// Only tools whose shop type is Full_Level are unlocked; inactive children are searched as
    /// well.
    /// </summary>
    public void UnlockLevels() {
        foreach(var item in m_FristBar2.GetComponentsInChildren<BaseTool>(true)) {
            if(item.iapShopType == IapPopUp.IapShopType.Full_Level) {
                item.Unlock();
            }
        }
    }

    public void HideHandTip() {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }
    /// <summary>
    /// One loop cycle is a 0.2 s fade to full, the move over `during`, a 0.2 s fade out and a 0.2 s
    /// pause, so during = 1 gives 1.6 s. SetLoops(-1) repeats it until HideHandTip or the next call
    /// kills it. SetAsLastSibling draws the hand above its siblings.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during) {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        handTip.transform.SetAsLastSibling();

        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1);
        m_HandTipQue.Play();

    }


    /// <summary>
    /// Children 1 and 2 of the first bar are pushed 200 units left. The bar then slides to x = 85
    /// over 0.4 s, and the children slide back one by one 0.1 s apart. The block layer is removed
    /// right after that stagger, then the corner buttons drop into place.
    /// </summary>
    public IEnumerator ShowUI1() {
        BlockLayer.Show("BlockLayer2");

        m_FristBar1.gameObject.SetActive(true);

        // Child 0 is never shifted, and the break stops at index 3, so at most two children move.
        for(int i = 1; i < m_FristBar1.childCount; i++) {
            if(i >= 3) {
                break;
            }
            var child = m_FristBar1.GetChild(i) as RectTransform;
            var anchoredPos = child.anchoredPosition;
            anchoredPos.x -= 200f;
            child.anchoredPosition = anchoredPos;
        }

        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        yield return m_FristBar1.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        yield return new WaitForSeconds(0.05f);

        for(int i = 1; i < m_FristBar1.childCount; i++) {
            if(i >= 3) {
                break;
            }
            var child = m_FristBar1.GetChild(i) as RectTransform;
            // The target is the child's current x plus 200, so it returns to its layout position
            // only if nothing moved it since the shift above.
            child.DOAnchorPosX(child.anchoredPosition.x + 200f, 0.25f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
        }
        BlockLayer.Remove();

        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnStore.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-170f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        // Zero scale keeps the progress button invisible while it slides; ShowBtns is what scales
        // it back to one.
        btnProgress.localScale = Vector3.zero;
        btnProgress.DOAnchorPosX(-88f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
    }

    /// <summary>
    /// DOKill stops any show tween still running so it cannot fight the slide to x = -90. The bar
    /// is deactivated only once that slide completes.
    /// </summary>
    public void HideFirstBar1() {
        m_FristBar1.DOKill();

        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        m_FristBar1.DOAnchorPosX(-90f, 0.4f).SetEase(Ease.InBack).OnComplete(() => {
            m_FristBar1.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Same sequence as ShowUI1 but shifts children 1 to 6. With showButtons false the corner
    /// buttons keep their current scale and position.
    /// </summary>
    public IEnumerator ShowUI2(bool showButtons = true) {
        BlockLayer.Show("BlockLayer2");

        m_FristBar2.gameObject.SetActive(true);

        for(int i = 1; i < m_FristBar2.childCount; i++) {
            if(i >= 7) {
                break;
            }
            var child = m_FristBar2.GetChild(i) as RectTransform;
            var anchoredPos = child.anchoredPosition;
            anchoredPos.x -= 200f;
            child.anchoredPosition = anchoredPos;
        }

        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        yield return m_FristBar2.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

        yield return new WaitForSeconds(0.05f);

        for(int i = 1; i < m_FristBar2.childCount; i++) {
            if(i >= 7) {
                break;
            }
            var child = m_FristBar2.GetChild(i) as RectTransform;
            child.DOAnchorPosX(child.anchoredPosition.x + 200f, 0.25f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
        }

        BlockLayer.Remove();

        if(showButtons) {
            ShowBtns();
        }
    }

    /// <summary>
    /// Slides first bar 2 back in without the per-child stagger. The tween waits 0.9 s and lasts
    /// 0.4 s, so the block layer is removed about 1.3 s after the call.
    /// </summary>
    public void ShowFirstBar2() {
        BlockLayer.Show("BlockLayer2");
        m_FristBar2.gameObject.SetActive(true);
        m_FristBar2.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        m_FristBar2.DOAnchorPosX(85f, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() => {
            BlockLayer.Remove();
        });
    }

    public void HideFirstBar2() {
        m_FristBar2.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        m_FristBar2.DOAnchorPosX(-90f, 0.4f).SetEase(Ease.InBack).OnComplete(() => {
            m_FristBar2.gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// Scales all four buttons to one and moves them to the same anchored positions ShowUI1 uses.
    /// HideBtns only scales them to zero and leaves their positions as they are.
    /// </summary>
    public void ShowBtns() {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnProgress.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
        btnStore.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
        btnMoregame.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
        btnHome.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
        btnStore.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        btnMoregame.DOAnchorPosY(-170f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        btnProgress.DOAnchorPosX(-88f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
    }
    public void HideBtns() {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        btnProgress.DOScale(Vector3.zero, 0.2f);
        btnStore.DOScale(Vector3.zero, 0.2f);
        btnMoregame.DOScale(Vector3.zero, 0.2f);
        btnHome.DOScale(Vector3.zero, 0.2f);
    }


    public void ShowNotebookPopup(Transform btn) {
        BasePopUp.Show<NotebookPopup>("NotebookPopup", btn);
    }

    public void ShowBigGluePuzzlePopup(Transform btn) {
        BasePopUp.Show<GuitarPuzzlePopup>("GuitarPuzzlePopup", btn);
    }

    public void ShowSlingPopup(Transform btn) {
        BasePopUp.Show<SlingPopup>("SlingPopup", btn);
    }

    public WirePopup ShowWirePopup(Transform btn) {
        return BasePopUp.Show<WirePopup>("WirePopup", btn, RepairGuitarPageManager.Instance);
    }

    public void ShowGuitarPaintPopup(Transform btn) {
        BasePopUp.Show<GuitarPaintPopup>("GuitarPaintPopup", btn);
    }

    public void ShowChecklistPopup(Transform btn) {
        BasePopUp.Show<CheckListPopup>("RepairGuitarCheckListPopup", btn);
    }

    /// <summary>
    /// FastBeyond360 makes the tween to z = 360 spin a full turn instead of treating it as no
    /// change. Rotation is reset to identity at the end, so a later spin starts from zero.
    /// </summary>
    public void ShowProgressChangeAnim() {
        btnProgress.DOKill();
        btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart)
            .OnComplete(() => {
                btnProgress.localRotation = Quaternion.identity;
            });
    }

    /// <summary>
    /// Removing before adding keeps Tool1Back registered once, however often this is called. The
    /// paper is reset to y = 0 and rises to y = 50. When it arrives the drag target turns opaque
    /// white and the paper's image becomes fully transparent.
    /// </summary>
    public void Tool1ShowAnim(UGUIDrag drager) {
        drager.OnTweenOverAction -= Tool1Back;
        drager.OnTweenOverAction += Tool1Back;

        var paper = drager.transform.Find("Paper") as RectTransform;
        paper.DOKill();
        paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, 0f);
        paper.DOAnchorPosY(50f, 0.3f).SetEase(Ease.OutBack)
            .OnComplete(() => {
                drager.dragTarget.GetComponent<Image>().color = Color.white;
                paper.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 0);
            });
    }
    /// <summary>
    /// Unsubscribes itself so it runs once per Tool1ShowAnim. It hides the drag target and shows
    /// the paper image again, then drops the paper from y = 50 to 17.4, not back to the 0 the show
    /// animation starts from.
    /// </summary>
    void Tool1Back(UGUIDrag drager) {
        drager.OnTweenOverAction -= Tool1Back;
        drager.dragTarget.GetComponent<Image>().color = new Color(1, 1, 1, 0);

        var paper = drager.transform.Find("Paper") as RectTransform;
        paper.Find("Image").GetComponent<Image>().color = Color.white;

        paper.DOKill();
        paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, 50f);
        paper.DOAnchorPosY(17.4f, 0.3f).SetEase(Ease.InBack)
        .OnComplete(() => {
            paper.Find("Image").GetComponent<Image>().color = Color.white;
        });
    }

    /// <summary>
    /// The part named Gai is reset to y = 17 and sinks to y = -21. Tool2Back never unsubscribes
    /// itself, so the remove-then-add here is what keeps it from being registered twice.
    /// </summary>
    public void Tool2ShowAnim(UGUIDrag drager) {
        drager.OnTweenOverAction -= Tool2Back;
        drager.OnTweenOverAction += Tool2Back;

        var gai = drager.transform.Find("Gai") as RectTransform;
        gai.DOKill();
        gai.anchoredPosition = new Vector2(gai.anchoredPosition.x, 17f);
        gai.DOAnchorPosY(-21f, 0.3f).SetEase(Ease.InBack);

    }
    /// <summary>
    /// Reverses Tool2ShowAnim by snapping Gai to y = -21 and rising back to y = 17.
    /// </summary>
    void Tool2Back(UGUIDrag drager) {
        var gai = drager.transform.Find("Gai") as RectTransform;
        gai.DOKill();
        gai.anchoredPosition = new Vector2(gai.anchoredPosition.x, -21f);
        gai.DOAnchorPosY(17f, 0.3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Makes the drag target's own image transparent and shows its child named Image in its place.
    /// Tool6Back undoes both and unsubscribes itself.
    /// </summary>
    public void Tool6ShowAnim(UGUIDrag drager) {
        drager.OnTweenOverAction -= Tool6Back;
        drager.OnTweenOverAction += Tool6Back;

        drager.dragTarget.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        var img = drager.dragTarget.transform.Find("Image");
        img.gameObject.SetActive(true);
    }
    public void Tool6Back(UGUIDrag drager) {
        drager.OnTweenOverAction -= Tool6Back;
        drager.dragTarget.GetComponent<Image>().color = Color.white;
        var img = drager.dragTarget.transform.Find("Image");
        img.gameObject.SetActive(false);
    }

    /// <summary>
    /// A fadeInTime of exactly 0 sets full opacity at once with no wait; otherwise the coroutine
    /// waits out the fade. With the defaults the flash takes 1.6 s, and the mask is deactivated
    /// afterwards.
    /// </summary>
    public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f) {
        m_WhiteMask.gameObject.SetActive(true);
        if(fadeInTime == 0) {
            m_WhiteMask.color = new Color(1f, 1f, 1f, 1f);
        } else {
            m_WhiteMask.DOFade(1f, fadeInTime);
            yield return new WaitForSeconds(fadeInTime);
        }

        m_WhiteMask.DOFade(0f, fadeOutTime);
        yield return new WaitForSeconds(fadeOutTime);

        m_WhiteMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// The popup is opened as a CheckListPopup under the name "MessagePopup". Six seconds later the
    /// level-complete flow starts; the wait is run by this component's coroutine.
    /// </summary>
    public void ShowMessagePopup() {
        BasePopUp.Show<CheckListPopup>("MessagePopup");
        StartCoroutine(WaitAndCompleteLevel());
    }

    IEnumerator WaitAndCompleteLevel() {
        yield return new WaitForSeconds(6f);
        AudioManager.Instance.StopMusicByPath("Level_Spa/lv5dialogue");
        // Started on the page manager so the level-complete coroutine is owned by that object, not
        // by this controller.
        RepairGuitarPageManager.Instance.StartCoroutine(RepairGuitarPageManager.Instance.ShowLevelComplete());
    }

    public void ShowPasterBar() {
        ShowSecondBar(m_PasterIcons);
    }

    /// <summary>
    /// Timeline from the call: first bar 2 leaves between 0.4 and 0.8 s. The second bar arrives
    /// between 1.0 and 1.4 s, and the block layer is removed then. The icon set then scrolls from y
    /// = half its height down to 0 over 0.75 s, so a 300-high set starts at y = 150. The content is
    /// sized to the set's height and reset to the origin.
    /// </summary>
    public void ShowSecondBar(RectTransform bar) {
        BlockLayer.Show("BlockLayer2");
        ClearSecondBarContent();
        m_FristBar2.DOKill();

        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.3f);
        m_FristBar2.DOAnchorPosX(-90f, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => {
            m_FristBar2.gameObject.SetActive(false);
        });

        m_SecondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        // SetParent keeps the world transform, so scale and anchored position are set afterwards
        // for the new parent.
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(0f, bar.sizeDelta.y * 0.5f);
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;

        m_SecondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);

        m_SecondBar.DOAnchorPosX(85f, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() => {
            BlockLayer.Remove();
        });

        bar.DOKill();

        bar.DOAnchorPosY(0f, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// The second bar leaves between 0.4 and 0.8 s. When showFirstBar is true, first bar 2 returns
    /// between 0.9 and 1.3 s and removes the block layer; otherwise the block layer is removed when
    /// the second bar finishes.
    /// </summary>
    public void HideSecondBar(bool showFirstBar = true) {
        BlockLayer.Show("BlockLayer2");
        m_SecondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        m_SecondBar.DOAnchorPosX(-120f, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() => {
            m_SecondBar.gameObject.SetActive(false);
            if(!showFirstBar) {
                BlockLayer.Remove();
            }
            // Only leaving the paster icons counts. The STEP_4 flag makes the particles,
            // completion check and sounds happen once.
            if(m_SecondContent.GetChild(0) == m_PasterIcons && !RepairGuitarPageManager.Instance.STEP_4) {
                RepairGuitarPageManager.Instance.STEP_4 = true;
                RepairGuitarPageManager.Instance.quanpingParticle.Play();
                RepairGuitarPageManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("UI/magic");
                AudioManager.Instance.PlaySoundEffect("Level_Makeup/trendystyle");
            }
        });
        if(showFirstBar) {
            m_FristBar2.gameObject.SetActive(true);
            m_FristBar2.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
            m_FristBar2.DOAnchorPosX(85f, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(() => {
                BlockLayer.Remove();
            });
        }
    }

    /// <summary>
    /// Only child 0 is moved. It goes back under this object at (2000, 2000) and is deactivated, so
    /// ShowSecondBar can reparent it later.
    /// </summary>
    void ClearSecondBarContent() {
        if(m_SecondContent.childCount > 0) {
            var child = m_SecondContent.GetChild(0) as RectTransform;
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000f, 2000f);
            child.gameObject.SetActive(false);
        }
    }
}
