/*
 * Shows a one-button tip dialog. CreateAlert builds the GameTipAlertPop prefab under the
 * Canvas-tagged object, and Show sets the text, raises event_popup and scales the panel in.
 * OnClickClose plays the exit tweens, then runs the registered callbacks and destroys the object.
 * instance holds the last dialog to wake and is cleared on destroy.
 */
using DG.Tweening;
using UnityEngine;
using System;
using UnityEngine.UI;

public class GameTipPopUpController : MonoBehaviour
{
    public static GameTipPopUpController instance;

    public Image mask;
    public RectTransform container;
    public Text word;

    public event Action OnCallBack;
    private void Awake()
    {
        instance = this;
        Color maskColor = mask.color;
        maskColor.a = 0;
        mask.color = maskColor;

        container.localScale = Vector3.zero;
    }

    public void Show(string tip, Action callBack)
    {
        Messenger.DispatchEvent("event_popup");
        word.text = tip;
        mask.DOFade(.5f, .25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        container.DOScale(Vector3.one, .3f).SetEase(Ease.OutBack).SetDelay(.2f);
        // Callbacks add up across calls to Show.
        OnCallBack += callBack;
    }

    public void OnClickClose()
    {
        if (enabled)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            Close();
        }
    }

    private void Close()
    {
        // With the component disabled, further clicks do nothing; DOKill stops any opening tween
        // still running, so the close tweens start from the current state.
        enabled = false;

        mask.DOKill();
        container.DOKill();
        mask.DOFade(0, .25f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        // Callbacks run when the 0.3 s scale-out completes, and the object is destroyed right
        // after them.
        container.DOScale(Vector3.zero, .3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (OnCallBack != null)
                OnCallBack();
            Destroy(gameObject);
        });
    }

    public static GameTipPopUpController CreateAlert()
    {
        RectTransform prefab = Resources.Load<RectTransform>("GameTipAlertPop");
        if (prefab)
        {
            RectTransform popup = Instantiate<RectTransform>(prefab);
            popup.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            popup.localScale = Vector3.one;
            popup.localPosition = Vector3.zero;
            return popup.GetComponent<GameTipPopUpController>();
        }
        return null;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
