/*
 * Shows a yes/no confirmation dialog. CreateAlert builds the ConfirmPopUp prefab under /Canvas,
 * and Show sets the text, raises event_popup and plays the opening tweens. Either button records
 * the answer and calls Close, which disables the component and every child button so later clicks
 * are ignored. After the closing tweens, Close passes the answer to each registered callback and
 * destroys the object. instance points at the last dialog to wake and is cleared when it is
 * destroyed.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : MonoBehaviour
{
    public static ConfirmPopUpController instance;
    public Image mask;
    public RectTransform container;
    public Text txtInfo;
    public event Action<bool> OnCallBack;

    private bool m_result;
    private void Awake()
    {
        instance = this;
        Color maskColor = mask.color;
        maskColor.a = 0;
        mask.color = maskColor;

        container.localScale = Vector3.zero;
    }

    public void Show(string info, System.Action<bool> callBack)
    {
        // A null or empty info keeps the prefab's own text.
        if (!string.IsNullOrEmpty(info))
        {
            txtInfo.text = info;
        }
        Messenger.DispatchEvent("event_popup");

        container.localScale = Vector3.zero;

        // Callbacks add up, so calling Show twice registers both of them.
        OnCallBack += callBack;

        mask.DOFade(.5f, .25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open", 1, .5f);
        container.DOScale(Vector3.one, .7f).SetEase(Ease.OutQuart).SetDelay(.5f);
    }

    public void OnClickYES()
    {
        if (enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            m_result = true;
            Close();
        }
    }

    public void OnClickNO()
    {
        if (enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            m_result = false;
            Close();
        }
    }

    private void Close()
    {
        enabled = false;

        foreach (Button item in GetComponentsInChildren<Button>())
        {
            item.enabled = false;
        }
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close", 1, .5f);
        container.DOScale(0, .7f).SetEase(Ease.InQuart).SetDelay(.5f);
        // The mask fade starts after 1 s and ends at about 1.3 s, after the 0.5 s delay plus 0.7 s
        // scale-out; only then are the callbacks invoked, cleared and the object destroyed.
        mask.DOFade(0, .3f).SetDelay(1).OnComplete(() =>
        {
            if (OnCallBack != null)
                OnCallBack(m_result);
            OnCallBack = null;
            Destroy(gameObject);
        });
    }

    public static ConfirmPopUpController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("ConfirmPopUp");
        if (prefab)
        {
            RectTransform popup = Instantiate<RectTransform>(prefab);
            popup.SetParent(GameObject.Find("/Canvas").transform);
            popup.localScale = Vector3.one;
            popup.localPosition = Vector3.zero;
            return popup.GetComponent<ConfirmPopUpController>();
        }
        return null;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
