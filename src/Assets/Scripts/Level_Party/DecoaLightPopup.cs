/*
 * Runs a decorative-light minigame in a popup. The player first picks a style, which loads that
 * style's sprites behind a block layer, then drags the broken pieces back onto their targets. When
 * all targets are filled, the pieces give way to a flashing top, a celebration plays, and a close
 * listener applies the chosen style to the scene's light. OnClose reports completion to the
 * party-level manager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;


public class DecoaLightPopup : BasePopUp
{
    [Space]
    public Image m_Bg;
    /// <summary>
    /// Image and dictionary key pairs; Init fills each image from the preloaded sprites.
    /// </summary>
    public ImageInfo[] m_ImageList;
    private Transform m_Unbroken;
    private Transform m_TopFlash;
    private Transform m_TopParts;
    private Transform m_Parts;
    private Transform m_BottomPosints;

    /// <summary>
    /// Chosen style; -1 until SelectStyle runs, later passed to ChangeDecoraLight on close.
    /// </summary>
    private int m_StyleIndex = -1;

    private int m_Count;
    private int m_LoadCount;

    private bool m_Finish;

    public RectTransform handTip;

    public Text m_Progress;

    public Transform m_StyleRoot;

    private Transform m_SelectedStyleRoot;

    protected override void OnStart()
    {
        base.OnStart();
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        Init();
    }

    protected override void OnClose()
    {
        base.OnClose();

        if (m_Finish)
        {
            PartyDecoaViewController.s_LightIsSet = true;

            // Only the first completion of STEP_2 plays the particle, checks level completion and
            // plays the sound.
            if (!PartyDecoaManager.Instance.STEP_2)
            {
                PartyDecoaManager.Instance.quanpingParticle.Play();
                PartyDecoaManager.Instance.STEP_2 = true;
                PartyDecoaManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("UI/magic",1,0);
            }
        }
        else if (!PartyDecoaViewController.s_LightIsSet)
        {
            // Hides the light only if no style was applied by an earlier completion.
            PartyDecoaManager.Instance.viewController.m_DecorateLight.gameObject.SetActive(false);
        }
        PartyDecoaManager.Instance.viewController.ZoomOut();
    }

    /// <summary>
    /// Unlocks every tool icon under the style root, inactive ones included.
    /// </summary>
    protected override void OnUnlockContents()
    {
        if (m_StyleRoot)
        {
            foreach (var it in m_StyleRoot.GetComponentsInChildren<ToolIconButton>(true))
            {
                it.Unlock(false);
            }
        }
    }

    /// <summary>
    /// Parts appear after 0.5 s and fly for 2 s to their same-named bottom points with dragging
    /// disabled, then become draggable; here the hand hint is optional.
    /// </summary>
    private IEnumerator InitGame()
    {
        yield return new WaitForSeconds(0.5f);
        m_Parts.parent.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect("Common/GlassCrackCrunch1",1,0);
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

        if (handTip != null)
        {
            handTip.gameObject.SetActive(true);
            handTip.DOAnchorPos(new Vector2(40, 137), 2).SetLoops(-1);
        }
    }

    public void Init()
    {
        // Uses sprites already in loadedSprite, so no load or callback is involved.
        m_Bg.sprite = loadedSprite["Level_Party/decoalight/bg.png"];
        for (int i = 0; i < m_ImageList.Length; i++)
        {
            m_ImageList[i].m_Image.sprite = loadedSprite[m_ImageList[i].m_ImageName];
        }
    }

    /// <summary>
    /// The block layer blocks input until LoadCallback has seen every counted load.
    /// </summary>
    public void SelectStyle(int index)
    {
        BlockLayer.Show("BlockLayer2");

        GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/nice","Level_Party/perfect","Common/sparkling","Common/stunning" });
        GamePageManager.gamePageInstance.PlayRandomSound("default");
        m_StyleIndex = index;
        container.Find("SelectedRoot").gameObject.SetActive(true);
        Transform styleRoot = container.Find("SelectedRoot/Select" + index);
        m_SelectedStyleRoot = styleRoot;
        m_Parts = styleRoot.Find("Parts");
        m_BottomPosints = styleRoot.Find("BottomPart");
        m_TopParts = styleRoot.Find("TopPartPoints");
        m_Unbroken = styleRoot.Find("Top");
        m_TopFlash = styleRoot.Find("Top_Flash");

        int partCount = 5;
        if(index == 1)
        {
            partCount = 6;
        }
        // Only the unbroken light and the loose parts pass LoadCallback; the top pieces load
        // without one, so style 1 expects 6 + 1 = 7 callbacks and the others 5 + 1 = 6.
        m_LoadCount = partCount + 1;
        m_Progress.text = "0/" + m_BottomPosints.childCount;
        string path = "Level_Party/decoalight/";
        StartCoroutine(LoadSpriteAndReplace(path + "light" + index + ".png", m_Unbroken.GetComponent<Image>(), LoadCallback));
        for (int i = 1; i <= partCount; i++)
        {
            StartCoroutine(LoadSpriteAndReplace(path + "light" + index + "_p_" + i + ".png", m_Parts.Find("Part" + i).GetComponent<Image>(), LoadCallback));
            StartCoroutine(LoadSpriteAndReplace(path + "light" + index + "_p_" + i + ".png", m_TopParts.Find("Part" + i).GetComponent<Image>()));
        }
    }

    /// <summary>
    /// On the last counted load, the chosen style is shown, the style picker hidden and the intro
    /// started.
    /// </summary>
    private void LoadCallback(Sprite t)
    {
        m_LoadCount--;
        if (m_LoadCount == 0)
        {
            BlockLayer.Remove();
            m_SelectedStyleRoot.gameObject.SetActive(true);
            container.Find("SelectStyle").gameObject.SetActive(false);
            StartCoroutine(InitGame());
        }
    }

    /// <summary>
    /// Snaps and spins the part onto its target; the collider, drag component and trigger tool are
    /// destroyed at once, so the part stays in place but cannot be matched or dragged again.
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
        p.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(()=> {
            tool.drager.dragTarget.SetParent(tool.drager.prevParent);
            PartyDecoaManager.Instance.togetherParticle.transform.position = dest.position;
            PartyDecoaManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny",1,0);
            m_Count++;
            // Shows placed/total, e.g. 3/5 with five bottom points.
            m_Progress.text = m_Count + "/" + m_BottomPosints.childCount;
            if (m_Count == m_BottomPosints.childCount)
            {
                // On the last part, the loose pieces and the unbroken light are hidden and the
                // flashing top takes their place.
                m_Parts.gameObject.SetActive(false);
                m_Unbroken.gameObject.SetActive(false);
                m_TopFlash.gameObject.SetActive(true);
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Complete());
                m_Finish = true;
            }
        });
        Destroy(tool.currentCollider);
        Destroy(tool.drager);
        Destroy(tool);
    }

    /// <summary>
    /// After 2.5 s of celebration, registers a close listener that applies the chosen style to the
    /// scene light, then closes.
    /// </summary>
    private IEnumerator Complete()
    {
        yield return new WaitForSeconds(1);
        PartyDecoaManager.Instance.quanpingsmallParticle.transform.position = Vector3.up * 0.5f;
        PartyDecoaManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash",1,0);
        yield return new WaitForSeconds(1.5f);
        BlockLayer.Remove();
        onCloseEvent.AddListener(() => 
        {
            PartyDecoaManager.Instance.viewController.ChangeDecoraLight(m_StyleIndex);
            AudioManager.Instance.PlaySoundEffect("Level_Party/iamtalent",1,0);
        }); Close();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        // Frees only runtime-loaded sprites, those of images under Parts or TopPartPoints and of
        // the Top image; the background and other preloaded images are left alone.
        if (m_Parts)
        {
            foreach (var it in m_Parts.parent.GetComponentsInChildren<Image>(true))
            {
                if (it.sprite && (it.transform.parent == m_Parts || it.transform.parent == m_TopParts || it.transform == m_Unbroken))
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
        g.DOKill();
        g.DOFade(1, 0.2f);
    }

    public void HideFlashTips()
    {
        var g = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
        // DOKill first cancels any fade still running, then the fade-out starts after 0.4 s.
        g.DOKill();
        g.DOFade(0, 0.2f).SetDelay(0.4f);
    }

    public void ClosePopup()
    {
        // Stops all tweens and coroutines so no intro or completion step runs after the popup
        // closes.
        DOTween.KillAll();
        StopAllCoroutines();
        Close();
    }
}
