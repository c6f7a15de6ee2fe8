/*
 * Puts an optional lock on a toolbar icon's Button. Start gives an empty id a default from the
 * object name. If UnlockManager reports a lockable icon as still locked, Start adds a child lock
 * Image. The Button is interactable only while this script is enabled and no lock image exists,
 * and OnPointerClick acts only while locked, opening the video or purchase popup. A video unlock
 * returns through OnVideoUnlock to Unlock(true), which saves it and plays effects; Unlock(false)
 * only removes the lock.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// 工具栏里的图标按钮，可以加锁(看视频或内购解锁)。
/// 锁定或本脚本禁用时同一物体上的Button不响应；锁定时点击弹出解锁弹窗。
/// </summary>
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public enum LockType
    {
        None = 0,
        Iap = 1,
        Video = 2
    };

    public string id;
    public LockType lockType = LockType.None;
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
    public Sprite lockSprite;//锁定时显示的小锁

    private Image m_lockImg;

    void Start()
    {
        if (string.IsNullOrEmpty(id))
        {
            id = "icon_" + gameObject.name;
        }
        if (lockType != LockType.None && !UnlockManager.instance.GetSideIconUnlockStatus(this))
        {
            SetLocked();
        }
    }

    void OnEnable()
    {
        RefreshButton(true);
    }

    void OnDisable()
    {
        RefreshButton(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A null lock image means unlocked, so the Button handles the click itself. A drag that
        // ends on the icon opens no popup.
        if (m_lockImg == null || eventData.dragging)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        if (lockType == LockType.Video)
        {
            IapPopUp iapPopUp = BasePopUp.Show<IapPopUp>("MiniIapPopup");
            iapPopUp.shopType = iapShopType;
            iapPopUp.SetVideoUnlockCallback(id, OnVideoUnlock);
        }
        else
        {
            BasePopUp.Show<IapPopUp>("IapPopUp");
        }
    }

    private void OnVideoUnlock()
    {
        Unlock(true);
    }

    /// <summary>
    /// 解锁。byVideo：看完视频解锁，保存解锁时间并播放解锁效果；否则(内购已保存)只去掉锁
    /// </summary>
    public void Unlock(bool byVideo)
    {
        if (byVideo)
        {
            UnlockManager.instance.SaveSideIconUnlock(this);
            AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");

            Transform particle = Instantiate(Resources.Load<Transform>("IconParticle"));
            particle.SetParent(transform);
            particle.localScale = Vector3.one;
            particle.localPosition = Vector3.zero;
            Destroy(particle.gameObject, 3);

            Sequence s = DOTween.Sequence();
            // Both target scales are read now, before either tween runs. From a uniform scale of
            // 1, the icon grows to 1.2 over 0.2 s, then returns to 1 over the next 0.2 s, with all
            // three axes set to the x value.
            s.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
            s.Append(transform.DOScale(transform.localScale.x, 0.2f));
            s.Play();
        }
        if (m_lockImg != null)
        {
            Destroy(m_lockImg.gameObject);
            m_lockImg = null;
        }
        RefreshButton(isActiveAndEnabled);
    }

    private void SetLocked()
    {
        GameObject go = new GameObject("lockImg");
        m_lockImg = go.AddComponent<Image>();
        // Off so the lock image does not take the raycast meant for the icon beneath it.
        m_lockImg.raycastTarget = false;
        m_lockImg.sprite = lockSprite;
        go.transform.SetParent(transform, false);
        m_lockImg.SetNativeSize();
        // Start runs after OnEnable, so the Button must be switched off again here once the lock
        // exists.
        RefreshButton(isActiveAndEnabled);
    }

    private void RefreshButton(bool on)
    {
        GetComponent<Button>().interactable = on && m_lockImg == null;
    }
}
