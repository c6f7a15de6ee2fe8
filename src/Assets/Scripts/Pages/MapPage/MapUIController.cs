/*
 * Animates the map page's buttons into place and keeps the sound toggle in step with the stored
 * "audio" preference. The home, more-games, sound and store buttons slide in with OutBack tweens
 * delayed 0, 0.1, 0.2 and 0.4 s, each with a rope-swing sound.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class MapUIController : MonoBehaviour {
    public Toggle btnSound;
    public RectTransform btnHome;
    public RectTransform btnMoregame;
    public RectTransform btnStore;
    public void Init()
    {
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.1f);
        btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
        btnMoregame.DOAnchorPosY(-170f, 0.2f).SetDelay(0.1f).SetEase(Ease.OutBack);
        ((RectTransform)btnSound.transform).DOAnchorPosY(-50f, 0.2f).SetDelay(0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
        btnStore.DOAnchorPosX(70f, 0.3f).SetDelay(0.4f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);

        // The stored value 1 (the default) means sound on and 0 means muted. The toggle shows the
        // muted state, so isOn is true only when audio is 0.
        int audio = PlayerPrefs.GetInt("audio", 1);
        btnSound.GetComponent<Toggle>().isOn = (audio == 0);
        // The listener is added after isOn is set, so the initial sync does not call
        // OnAudioChange.
        btnSound.GetComponent<Toggle>().onValueChanged.AddListener(OnAudioChange);
    }

    void OnAudioChange(bool isMuted)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f, 0f);
        btnSound.GetComponent<Toggle>().isOn = isMuted;
        PlayerPrefs.SetInt("audio", isMuted ? 0 : 1);
        // AudioListener.volume mutes or unmutes all audio, and the choice is saved immediately.
        AudioListener.volume = isMuted ? 0 : 1;
        PlayerPrefs.Save();
    }
}
