/*
 * Runs a ring-assembly popup. On show, Init tweens each child of topParts onto the same-named
 * point under bottomPartsPoints and then enables dragging. When a dragged part reaches its target,
 * OnPartHover snaps and spins it into place and advances the progress bar. After the last part,
 * the ring image is destroyed and Complete then CompleteClose animate the popup away and set
 * isComplete. Instance holds the most recently awakened popup.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RingPopupController : BasePopUp
{
    [Space]
    public Transform topPartsPoints;
    public Transform topParts;
    public Transform bottomPartsPoints;

    public ProgressBar proBar;
    public Image bg;
    public Image ring;
    public Image part1;
    public Image part2;
    public Image part3;
    public Image part4;
    public Image part5;
    public Image wire;
    /// <summary>
    /// Parts collected in Init; Sort uses this list to restore name order among topParts' children.
    /// </summary>
    List<Transform> m_Childs = new List<Transform>();
    /// <summary>
    /// Number of parts placed; progress is m_Count divided by the number of points under
    /// bottomPartsPoints.
    /// </summary>
    int m_Count;
    bool m_isCompleted;

    public bool isComplete
    {
        get
        {
            return m_isCompleted;
        }
    }

    public RectTransform handTip;
    public static RingPopupController Instance;
    void Awake()
    {
        Instance = this;
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The keys must exist in loadedSprite when OnStart runs.
        part1.sprite = loadedSprite["Level_Makeup/ringpopup/r-1.png"];
        part2.sprite = loadedSprite["Level_Makeup/ringpopup/r-2.png"];
        part3.sprite = loadedSprite["Level_Makeup/ringpopup/r-3.png"];
        part4.sprite = loadedSprite["Level_Makeup/ringpopup/r-4.png"];
        part5.sprite = loadedSprite["Level_Makeup/ringpopup/r-5.png"];
        ring.sprite = loadedSprite["Level_Makeup/ringpopup/Ring.png"];
        bg.sprite = loadedSprite["Level_Makeup/ringpopup/Bg.png"];
        wire.sprite = loadedSprite["Level_Makeup/ringpopup/wire.png"];
    }

    public void ShowLight()
    {
        wire.DOKill();
        wire.DOFade(1, 0.2f);
    }
    public void HideLight()
    {
        wire.DOKill();
        // DOKill cancels a pending fade-in so the latest call wins; the 0.4 s delay keeps the glow
        // briefly before it fades.
        wire.DOFade(0, 0.2f).SetDelay(0.4f);
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(Init());
    }

    /// <summary>
    /// After 0.3 s, each part tweens position, scale and rotation for 2 s with dragging disabled.
    /// Dragging is re-enabled afterwards, then the hand hint loops from (-84, -233) to (-36, 140)
    /// every 1.6 s.
    /// </summary>
    IEnumerator Init()
    {
        yield return new WaitForSeconds(0.3f);
        AudioManager.Instance.PlaySoundEffect("Common/GlassCrackCrunch1");
        for (int i = 0; i < topParts.childCount; i++)
        {
            var child = topParts.GetChild(i);
            var point = bottomPartsPoints.Find(child.name);
            child.DOLocalMove(point.localPosition, 2).SetEase(Ease.InOutQuart);
            child.DOScale(point.localScale, 2);
            child.DOLocalRotate(point.localEulerAngles, 2, RotateMode.FastBeyond360);
            child.GetComponent<UGUIDrag>().enabled = false;
            m_Childs.Add(child);
        }
        yield return new WaitForSeconds(2);

        for (int i = 0; i < topParts.childCount; i++)
        {
            var child = topParts.GetChild(i);
            child.GetComponent<UGUIDrag>().enabled = true;
        }
        if (handTip)
        {
            handTip.gameObject.SetActive(true);
            handTip.anchoredPosition= new Vector2(-84, -233);
            handTip.DOAnchorPos(new Vector2(-36, 140), 1.6f).SetLoops(-1);
        }
    }

    /// <summary>
    /// Timeline from the call: move onto the target during 0–0.5 s and grow to 1.2 during 0.5–1.0
    /// s. From 1 s the part shrinks back to 1 and spins two extra turns over 1.5 s, then it is
    /// reparented, sorted and counted.
    /// </summary>
    public void OnPartHover(CollisionTriggerTool tool)
    {
        var part = tool.transform;
        var dest = tool.currentCollider.transform;
        part.DOMove(dest.position, 0.5f);
        part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);

        AudioManager.Instance.PlaySoundEffect("UI/Click");

        part.DOScale(Vector3.one, 1.5f).SetDelay(1).SetEase(Ease.InBack);
        part.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 360 * 2), 1.5f, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(() =>
        {
            part.SetParent(topParts);
            Sort();
            MakeupPageManager.Instance.togetherParticle.transform.position = dest.position;
            MakeupPageManager.Instance.togetherParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            m_Count++;
            // E.g. with 5 points, the third placed part sets progress to 3/5 = 0.6.
            proBar.progress = (float)m_Count / bottomPartsPoints.childCount;
            // The completing path shows a BlockLayer that CompleteClose removes at the very end.
            if (m_Count == bottomPartsPoints.childCount)
            {
                BlockLayer.Show("BlockLayer2");
                Destroy(ring.gameObject);
                StartCoroutine(Complete());
            }
        });

        // Destroying the collider, drag component and trigger tool right away stops the part from
        // being dragged or matched again while it animates.
        Destroy(tool.currentCollider);
        Destroy(tool.drager);
        Destroy(tool);
    }

    void Sort()
    {
        // Sorts by name with string.Compare, then gives each part still under topParts its list
        // position as its sibling index, so draw order follows name order.
        m_Childs.Sort(delegate (Transform x, Transform y)
        {
            return string.Compare(x.name, y.name);
        });

        for (int i = 0; i < m_Childs.Count; i++)
        {
            if (m_Childs[i].parent == topParts)
            {
                m_Childs[i].SetSiblingIndex(i);
            }
        }
    }

    /// <summary>
    /// topParts grows to 1.2 and drops 100 units over 1 s. After 2.4 s the popup is marked complete
    /// and closing starts.
    /// </summary>
    IEnumerator Complete()
    {
        AudioManager.Instance.PlaySoundEffect("Level_Makeup/shiningmagic");
        AudioManager.Instance.PlaySoundEffect("Level_Makeup/lv1_2");
        topParts.DOScale(1.2f, 1);
        topParts.DOLocalMoveY(topParts.localPosition.y - 100, 1);
        MakeupPageManager.Instance.ringParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/Star_Dust_SFX");
        yield return new WaitForSeconds(2.4f);

        m_isCompleted = true;
        StartCoroutine(CompleteClose());
    }

    IEnumerator CompleteClose()
    {
        // Raycasts are turned off on the listed graphics so nothing reacts during the closing
        // animation.
        foreach (var item in animDisables)
        {
            if (item != null)
            {
                item.raycastTarget = false;
            }
        }

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        // topParts is moved onto the popup's root before the container animates away.
        topParts.SetParent(transform);
        if (animType == AnimType.TopToCenter)
        {
            yield return container.DOAnchorPosY(1200, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        }
        else
        {
            if (scaleCenter)
            {
                container.DOMove(scaleCenter.position, 0.6f).SetEase(Ease.OutQuart);
            }
            yield return container.DOScale(0, 0.6f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        // OnClose runs before the mask fade, and BlockLayer is removed only after the fade.
        OnClose();

        mask.raycastTarget = false;
        yield return mask.DOFade(0, 0.35f).WaitForCompletion();
        BlockLayer.Remove();
    }

    /// <summary>
    /// Shrinks topParts and flies it to world point (0.9, -1.5, 0) over 1 s after a 0.2 s delay,
    /// then destroys the whole popup.
    /// </summary>
    public void ShowOnElla()
    {
        topParts.DOScale(0, 1).SetEase(Ease.InBack).SetDelay(0.2f);
        topParts.DOMove(new Vector3(0.9f, -1.5f, 0), 1f).SetDelay(0.2f).OnComplete(() =>
         {
             Destroy(gameObject);
         });
    }
}
