/*
 * Drives a progress bar from a 0–1 value. Setting progress clamps the value, slides the bar to
 * BAR_POS times it, and tweens the fill width. Once the light sweep has passed 269, it restarts
 * from -270 after a one-second delay.
 */
using DG.Tweening;
using UnityEngine;

public class ProgressBar : MonoBehaviour {
  public RectTransform bar, lights, probar;
  private const float Light_POS = 270, BAR_POS = 335, MIN_Pro = 30, MAX_pro = 367;
  private float m_Progress;

  public float progress {
    get {
      return m_Progress;
    }

    set {
      m_Progress = value;
      m_Progress = Mathf.Clamp01(m_Progress);
      if (lights.anchoredPosition.x >= 269) {
        lights.DOKill(false);
        lights.anchoredPosition = new Vector2(-270, lights.anchoredPosition.y);
        lights.DOAnchorPosX(Light_POS, 0.5f, false).SetDelay(1);
      }

      bar.DOKill(false);
      bar.DOAnchorPosX(BAR_POS * m_Progress, 0.15f, false);
      // Example: 0.5 gives 198.5, which is above 183.5, so it drops to 183.5; 0 gives 15, which
      // the clamp raises to MIN_Pro 30.
      float width = MAX_pro * m_Progress + 15;

      if (width > 183.5f) {
        width -= 15;
      }

      Vector2 size = new Vector2(Mathf.Clamp(width, MIN_Pro, MAX_pro), probar.sizeDelta.y);
      probar.DOSizeDelta(size, 0.15f, false);
    }
  }
}
