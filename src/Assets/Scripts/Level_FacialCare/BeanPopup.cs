/*
 * Runs a popup in which a two-finger pinch squeezes a bean. Awake enables multi-touch until the
 * popup closes. OnStart swaps loaded art into the background and into the shared finger material,
 * and OnDisable restores the material. Update tracks how far apart the first two touches are, and
 * a passing pinch calls PressBean, which blocks input and runs PlayBeanBomb. That coroutine plays
 * the burst and closes the popup, with a listener that counts the bean and may complete the level
 * step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
public class BeanPopup : BasePopUp
{
    [Space]
    public Transform m_Container;
    public Animator m_BeanAnimator;
    public Animator m_FingerAnimator;
    public Image m_Bg;
    public Material m_FingerMat;

    Texture m_CachedFingerTexture;
    [HideInInspector]
    public Transform m_SelectedBean;
    Vector2 m_StartPosition1;
    Vector2 m_StartPosition2;
    float m_FingerAnimationSpace;
    [HideInInspector]
    public bool m_BeanIsBomb;
    void Awake()
    {
        Input.multiTouchEnabled = true;
        onCloseEvent.AddListener(delegate ()
        {
            Input.multiTouchEnabled = false;
        });
    }

    /// <summary>
    /// Replays the base popup's opening setup. It places the panel off-screen at y 1200 or at zero
    /// scale according to animType, and waits one frame at a time until checkViewLoaded reports its
    /// preload done. Only then does it start this popup's preload and subscribe to the unlock
    /// messages.
    /// </summary>
    protected override IEnumerator Start()
    {
        m_ContainerPos = container.position;
        foreach (var graphic in animDisables)
        {
            if (graphic != null)
            {
                graphic.raycastTarget = false;
            }
        }
        // 初始化遮罩颜色
        mask.color = new Color(0, 0, 0, 0.5f);

        // 初始化内容面板的位置
        if (animType == AnimType.TopToCenter)
        {
            container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200f);
        }
        else
        {
            container.localScale = Vector3.zero;
        }
        if (checkViewLoaded)
        {
            while (!checkViewLoaded.isPreloaded)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        StartPreLoad();

        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);

    }

    protected override void OnStart()
    {
        base.OnStart();
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
        m_Bg.sprite = loadedSprite["Level_FacialCare/BeanPopup/Bg.png"];
        // Keeps the material's own texture so OnDisable can put it back; the material is shared,
        // so the swapped texture would otherwise stay on it.
        m_CachedFingerTexture = m_FingerMat.mainTexture;
        m_FingerMat.mainTexture = loadedTexture2D["Level_FacialCare/BeanPopup/Finger.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    void Update()
    {
        // Once the bean has burst, pinch detection and the idle finger hint both stop, so
        // PressBean can fire only once.
        if (m_BeanIsBomb) return;
        if (Input.touchCount > 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                // A zero start marks a new pinch: the positions from the first frame with two
                // touches down, where either one began or moved, become the reference for the rest
                // of the gesture.
                if (m_StartPosition1 == Vector2.zero)
                {
                    m_StartPosition1 = Input.GetTouch(0).position;
                    m_StartPosition2 = Input.GetTouch(1).position;
                }
                Vector2 nowPosition1 = Input.GetTouch(0).position;
                Vector2 nowPosition2 = Input.GetTouch(1).position;
                if (isPressBeanSuccess(m_StartPosition1, m_StartPosition2, nowPosition1, nowPosition2)) PressBean();
                Debug.Log("start:" + m_StartPosition1 + "|" + m_StartPosition2 + " current" + nowPosition1 + "|" + nowPosition2);
            }
        }
        else
        {
            // Dropping below two touches clears the reference, so the next pinch measures from its
            // own start.
            m_StartPosition1 = Vector2.zero;
            m_StartPosition2 = Vector2.zero;
        }
        if (m_FingerAnimationSpace >= 5)
        {
            m_FingerAnimator.Play("crush 0");
            m_FingerAnimationSpace = 0;
        }
        else
        {
            m_FingerAnimationSpace += Time.deltaTime;
        }
    }

    /// <summary>
    /// Passes when the touches are now closer than they started and at most 180 screen units apart.
    /// For example, starting 400 apart and now 150 passes, while now 200 fails; a pinch that starts
    /// under 180 passes as soon as the gap shrinks at all.
    /// </summary>
    bool isPressBeanSuccess(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        float oldLeng = Vector2.Distance(oP1, oP2);
        float newLeng = Vector2.Distance(nP1, nP2);
        Debug.Log("leng1:" + oldLeng + " leng2:" + newLeng);
        if (oldLeng > newLeng && newLeng <= 180)
        {
            return true;
        }
        return false;
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
    public void PressBean()
    {
        BlockLayer.Show("BlockLayer2");
        m_BeanIsBomb = true;
        if (m_SelectedBean != null)
        {
            Destroy(m_SelectedBean.gameObject);
        }
        StartCoroutine(PlayBeanBomb());

    }

    public IEnumerator PlayBeanBomb()
    {
        m_BeanAnimator.Play("BeanBomb");
        m_FingerAnimator.Play("crush");
        m_FingerAnimationSpace = 0;
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/tweezers_pullout",1f,0f);
        // The pressed count only rises in the close listener below, so this check sees the beans
        // finished before this one: the extra sound plays on the second bean.
        if (FacialCarePageManager.Instance.viewController.m_PressedBeanCount == 1)
        {
            AudioManager.Instance.PlaySoundEffect("Level_FacialCare/ow", 1f, 0f);
        }
        yield return new WaitForSeconds(0.5f);
        FacialCarePageManager.Instance.quanpingsmallParticle.transform.position = transform.position;
        FacialCarePageManager.Instance.quanpingsmallParticle.Play();

        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        // Added before Close so it runs when this popup closes. Once the count reaches s_BeanCount
        // the step is marked done and the level check runs, and the STEP_3 test keeps that from
        // repeating on later beans.
        onCloseEvent.AddListener(delegate ()
        {
            FacialCarePageManager.Instance.viewController.m_PressedBeanCount++;
            if (FacialCarePageManager.Instance.viewController.m_PressedBeanCount >= FacialCarePageViewController.s_BeanCount && !FacialCarePageManager.Instance.STEP_3)
            {
                FacialCarePageManager.Instance.quanpingParticle.Play();
                FacialCarePageManager.Instance.STEP_3 = true;
                FacialCarePageManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
            AudioManager.Instance.PlaySoundEffect("Level_FacialCare/itsdone",1f,0f);
            BlockLayer.Remove(0f);
        });
        Close();
    }

    void OnDisable()
    {
        if (m_CachedFingerTexture && m_FingerMat)
        {
            m_FingerMat.mainTexture = m_CachedFingerTexture;
        }
    }
}
