/*
 * Gives a UI element press feedback: on pointer down it raises onTouchDown and plays a short scale
 * tween on target, and on click it raises onTouchClick. A click sound plays on press or on click,
 * as downPlaySound chooses, and clickSoundClip is preferred over the clickSound path. Both
 * handlers do nothing while this component is disabled, or while a Button or Toggle on target is
 * disabled or not interactable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    /// <summary>
    /// Defaults to this transform in Start; the Button and Toggle that CheckEnable tests are looked
    /// up on it.
    /// </summary>
    public Transform target;
    public bool onlyScale;

    public float changeScale = 0.14f;
    public float during = 0.5f;
    public bool animable = true;
    private Button m_btn;
    private Toggle m_Toggle;
    /// <summary>
    /// Rest scale that the tweens start from and return to; the settle step in both branches writes
    /// z as 1.
    /// </summary>
    public Vector3 baseScale = Vector3.one;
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
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CheckEnable() == false)
        {
            return;
        }
        onTouchDown.Invoke();
        if (animable)
        {
            Anim();
        }

        // Exactly one of the two handlers plays the sound, so a press followed by a click never
        // plays it twice.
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

    /// <summary>
    /// play anim
    /// </summary>
    public void Anim()
    {
        if (onlyScale)
        {
            Sequence seq = DOTween.Sequence();
            // Uniform pulse: grows by the changeScale fraction in half the duration, then settles
            // back; with base 1 and 0.14 it peaks at 1.14.
            seq.Append(target.DOScale(baseScale * (1f + changeScale), during / 2));
            seq.Append(target.DOScale(new Vector3(baseScale.x, baseScale.y, 1), during / 2));
            seq.Play();
            return;
        }
        else
        {
            Sequence seq = DOTween.Sequence();
            // The signs of x and y decide the squash. With the same signs, base (1,1) and 0.14 go
            // to (1.14, 0.86), then to (0.86, 1.14). With mixed signs, both values are first
            // lowered and then raised by 0.14.
            if (baseScale.x * baseScale.y > 0)
            {
                seq.Append(target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y - changeScale, 1), during / 4));
                seq.Append(target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y + changeScale, 1), during / 4));
            }
            else
            {
                seq.Append(target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y - changeScale, 1), during / 4));
                seq.Append(target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y + changeScale, 1), during / 4));
            }
            // Settles in a third of the duration, so the default 0.5 s takes 0.125 + 0.125 + about
            // 0.167, roughly 0.42 s in total.
            seq.Append(target.DOScale(new Vector3(baseScale.x , baseScale.y , 1), during / 3));
            seq.Play();
        }
    }

}
