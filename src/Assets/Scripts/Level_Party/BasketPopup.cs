/*
 * Runs a basket-assembly minigame in a popup. Eleven sprites load behind a block layer, and once
 * every load has called back, the loose parts fly to their bottom positions and become draggable.
 * Each part dropped on its target spins into place, reveals the matching top piece and advances a
 * counter. When all bottom points are filled, a short celebration plays and the popup closes.
 * OnClose then reports the result to the shared party-level manager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;


public class BasketPopup : BasePopUp
{
    [Space]
    private Transform m_Unbroken;
    private Transform m_TopParts;
    private Transform m_Parts;
    private Transform m_BottomPosints;

    private int m_Count;
    /// <summary>
    /// Sprite loads still pending; the game starts when LoadCallback brings this to zero.
    /// </summary>
    private int m_LoadCount;

    /// <summary>
    /// Set once every part is placed; OnClose reads it to choose between reporting success and
    /// hiding the basket.
    /// </summary>
    private bool m_Finish;

    public RectTransform handTip;

    public Text m_Progress;

    private Transform m_SelectedStyleRoot;

    protected override void OnStart()
    {
        base.OnStart();
        AudioManager.Instance.PlaySoundEffect("Level_Party/letssee", 1, 0);
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        Init();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // The particle, level check and sound run only the first time STEP_3 is reached, so
        // finishing again after reopening does not repeat them.
        if (m_Finish)
        {
            PartyDecoaViewController.s_BasketIsSet = true;

            PartyDecoaManager.Instance.viewController.m_Basket.GetComponent<Animator>().Play("FoodFadeIn");
            if (!PartyDecoaManager.Instance.STEP_3)
            {
                PartyDecoaManager.Instance.quanpingParticle.Play();
                PartyDecoaManager.Instance.STEP_3 = true;
                PartyDecoaManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("UI/magic", 1, 0);
            }
        }
        else if (!PartyDecoaViewController.s_BasketIsSet)
        {
            // An unfinished game hides the basket only if it was never completed earlier.
            PartyDecoaManager.Instance.viewController.m_Basket.gameObject.SetActive(false);
        }

        PartyDecoaManager.Instance.viewController.ZoomOut();
    }

    /// <summary>
    /// After 0.5 s the parts appear, then each flies for 2 s to the same-named bottom point;
    /// dragging stays off during the flight so no part is grabbed mid-tween.
    /// </summary>
    private IEnumerator InitGame()
    {
        yield return new WaitForSeconds(0.5f);
        m_Parts.parent.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect("Common/GlassCrackCrunch1", 1, 0);
        for (int i = 0; i < m_Parts.childCount; i++)
        {
            Transform p = m_Parts.GetChild(i);
            Transform dst = m_BottomPosints.Find(p.name);
            p.DOLocalMove(dst.localPosition, 2).SetEase(Ease.InOutQuart);
            p.DOScale(dst.localScale, 2);
            p.DOLocalRotate(dst.localEulerAngles, 2, RotateMode.FastBeyond360);
            p.GetComponent<UGUIDrag>().enabled = false;
        }
        yield return new WaitForSeconds(2f);
        for (int i = 0; i < m_Parts.childCount; i++)
        {
            Transform p = m_Parts.GetChild(i);
            p.GetComponent<UGUIDrag>().enabled = true;
        }

        handTip.gameObject.SetActive(true);
        handTip.DOAnchorPos(new Vector2(40, 137), 2).SetLoops(-1);
    }

    public void Init()
    {
        BlockLayer.Show("BlockLayer2");
        Transform styleRoot = container.Find("GameRoot");
        m_SelectedStyleRoot = styleRoot;
        m_Parts = styleRoot.Find("Parts");
        m_BottomPosints = styleRoot.Find("BottomPart");
        m_TopParts = styleRoot.Find("TopPartPoints");
        m_Unbroken = styleRoot.Find("Top");
        int partCount = 5;
        // One load for the unbroken basket plus two per part (i_1.png and i.png), so 5 * 2 + 1 =
        // 11 callbacks are expected.
        m_LoadCount = partCount * 2 + 1;
        string path = "Level_Party/basket/";
        StartCoroutine(LoadSpriteAndReplace(path + "basket.png", m_Unbroken.GetComponent<Image>(), LoadCallback));
        for (int i = 1; i <= partCount; i++)
        {
            StartCoroutine(LoadSpriteAndReplace(path + i + "_1.png", m_Parts.Find("Part" + i).GetComponent<Image>(), LoadCallback));
            StartCoroutine(LoadSpriteAndReplace(path + i + ".png", m_TopParts.Find("Part" + i).GetComponent<Image>(), LoadCallback));
        }
    }

    private void LoadCallback(Sprite t)
    {
        m_LoadCount--;
        if (m_LoadCount == 0)
        {
            BlockLayer.Remove();
            StartCoroutine(InitGame());
        }
    }

    /// <summary>
    /// Snaps the part onto its target, swells it to 1.2x, then spins it two full turns onto the
    /// target rotation; the collider and drag component are destroyed at once so the part cannot be
    /// matched or grabbed again.
    /// </summary>
    public void OnPartHover(CollisionTriggerTool tool)
    {
        Transform p = tool.transform;
        Transform dest = tool.currentCollider.transform;
        p.DOMove(dest.position, 0.5f);
        p.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
        HideFlashTips();
        AudioManager.Instance.PlaySoundEffect("UI/Click", 1, 0);
        p.DOScale(Vector3.one, 1.5f).SetDelay(1).SetEase(Ease.InBack);
        p.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(() =>
        {
            tool.drager.dragTarget.SetParent(tool.drager.prevParent);
            PartyDecoaManager.Instance.togetherParticle.transform.position = dest.position;
            PartyDecoaManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny", 1, 0);
            // Reveals the same-named top piece by making it fully opaque.
            m_TopParts.Find(tool.gameObject.name).GetComponent<Image>().color = new Color(1, 1, 1, 1);
            Destroy(tool.gameObject);
            m_Count++;
            m_Progress.text = m_Count+"/5";
            if (m_Count == m_BottomPosints.childCount)
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Complete());
                m_Finish = true;
            }
        });
        Destroy(tool.currentCollider);
        Destroy(tool.drager);
    }

    /// <summary>
    /// Celebrates for 2.5 s, then lifts the block layer and closes, which runs OnClose.
    /// </summary>
    private IEnumerator Complete()
    {
        yield return new WaitForSeconds(1);
        PartyDecoaManager.Instance.quanpingsmallParticle.transform.position = Vector3.up * 0.5f;
        PartyDecoaManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash", 1, 0);
        yield return new WaitForSeconds(1.5f);
        BlockLayer.Remove();
        onCloseEvent.AddListener(() =>
        {
        });
        Close();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
      
            // Frees the part sprites and their textures, but only if the parts container was
            // shown.
            if (m_Parts && m_Parts.parent.gameObject.activeSelf)
            {
                foreach (var it in m_Parts.GetComponentsInChildren<Image>())
                {
                    if (it.sprite)
                    {
                        DestroyImmediate(it.sprite.texture);
                        DestroyImmediate(it.sprite);
                    }
                }
            }
        
    }

    public void ShowFlashTips()
    {
        var g = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
        // DOKill stops a pending fade so show and hide calls do not fight.
        g.DOKill();
        g.DOFade(1, 0.2f);
    }

    public void HideFlashTips()
    {
        var g = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
        g.DOKill();
        g.DOFade(0, 0.2f).SetDelay(0.4f);
    }

    public void ClosePopup()
    {
        // KillAll stops every tween, including the looping hand hint, and StopAllCoroutines keeps
        // InitGame or Complete from resuming after close.
        DOTween.KillAll();
        StopAllCoroutines();
        Close();
    }
}
