/*
 * Cycles an Image through a list of frames on each press, loading every frame by path through
 * ResManager. It also raises the same down and click events and plays the same sounds as a
 * touch-scale button. Start resets both indexes and shows the first frame, and each pointer down
 * that passes CheckEnable advances one frame. The click sound plays on press or on click, as
 * downPlaySound chooses.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class UITouchSpriteAnim :MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public Transform target;


    /// <summary>
    /// Paths handed to ResManager's streaming-asset loader, not sprites.
    /// </summary>
    public string[] m_FrameList;
    int m_CurrentIndex;
    public bool m_IsLoop = true;
    public Image m_ChangeTarget;


    private Button m_btn;
    private Toggle m_Toggle;
    [SerializeField]
    public UnityEvent onTouchDown;
    [SerializeField]
    public UnityEvent onTouchClick;

    public string clickSound = "UI/button_common";
    public AudioClip clickSoundClip;
    public bool downPlaySound;

    void Start()
    {
        if (!target)
        {
            target = transform;
        }
        m_btn = target.GetComponent<Button>();
        m_Toggle = target.GetComponent<Toggle>();

        // Starting at -1 makes the ChangeSprite call below show frame 0.
        m_CurrentIndex = -1;
        m_LastFrameIndex = -1;
        ChangeSprite();
    }

    /// <summary>
    /// Index last requested, so asking for the same frame again skips the load.
    /// </summary>
    int m_LastFrameIndex = -1;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CheckEnable() == false)
        {
            return;
        }
        onTouchDown.Invoke();
        ChangeSprite();

        if (downPlaySound)
        {
            if (clickSoundClip != null)
            {
                AudioManager.Instance.PlaySoundEffect(clickSoundClip);
            }
            else if (!string.IsNullOrEmpty(clickSound))
            {
                AudioManager.Instance.PlaySoundEffect(clickSound);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (CheckEnable() == false)
        {
            return;
        }
        if (!downPlaySound)
        {
            if (clickSoundClip != null)
            {
                AudioManager.Instance.PlaySoundEffect(clickSoundClip);
            }
            else if (!string.IsNullOrEmpty(clickSound))
            {
                AudioManager.Instance.PlaySoundEffect(clickSound);
            }
        }

        onTouchClick.Invoke();
    }

    bool CheckEnable()
    {
        if (this.enabled == false)
        {
            return false;
        }
        if (m_Toggle != null)
        {
            if (m_Toggle.IsInteractable() == false || m_Toggle.enabled == false)
            {
                return false;
            }
        }
        if (m_btn != null)
        {
            if (m_btn.IsInteractable() == false || m_btn.enabled == false)
            {
                return false;
            }
        }

        return true;
    }

    public void ChangeSprite()
    {
        m_CurrentIndex++;
        // Past the end, looping wraps to 0 and non-looping holds the last frame: with 3 frames and
        // no loop, presses after start show 1, then 2, then stay on 2 without reloading.
        if (m_CurrentIndex >= m_FrameList.Length)
        {
            if (m_IsLoop)
            {
                m_CurrentIndex = 0;
            }
            else
            {
                m_CurrentIndex = m_FrameList.Length - 1;
            }
        }
        if (m_LastFrameIndex != m_CurrentIndex)
        {
            // The sprite arrives in a callback with a centred pivot, and the Image is resized to
            // its native size when it does.
            ResManager.Instance.LoadSpriteFromStreamingAsset(m_FrameList[m_CurrentIndex], (sp) =>
            {
                m_ChangeTarget.sprite = sp;
                m_ChangeTarget.SetNativeSize();
            }, new Vector2(0.5f, 0.5f), false);
            // Marked as shown as soon as the load is requested, before the callback runs.
            m_LastFrameIndex = m_CurrentIndex;
        }
    }
}
