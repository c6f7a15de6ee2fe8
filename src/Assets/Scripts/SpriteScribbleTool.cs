/*
 * Turns a dragged tool into a brush over one or more RenderTexturePainter surfaces, each paired
 * with a PaintCompleteChecker on the same object. On every drag event it projects the tool tip to
 * screen space, then paints and checks all surfaces. It either reports progress or, once every
 * surface reaches checkOverRate, ends painting, disables and returns the tool, and fires
 * onComplete directly.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteScribbleTool : MonoBehaviour
{
    public System.Action onComplete;
    public System.Action<float> onProgress;

    public Sprite usedSprite;
    public RenderTexturePainter[] painters;
    public float checkOverRate = 0.9f;
    public GameObject tip;
    public GameObject draggingTip;

    [Header("Sound Effect")]
    public string startDragSoundPath;
    public string dragingToolSoundPath;

    /// <summary>
    /// Matched to painters by index and filled in Start; a painter with no checker leaves a null
    /// slot.
    /// </summary>
    private PaintCompleteChecker[] m_checkers;
    private SpriteDrag m_drag;
    private Sprite m_default;
    private SpriteRenderer m_render;
    private void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        // Unlike the foam tools, the sprite swap always uses this object's own renderer.
        m_render = GetComponent<SpriteRenderer>();
        m_default = m_render.sprite;
        m_drag.OnDragAction += OnDragAction;
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;

        m_checkers = new PaintCompleteChecker[painters.Length];
        for (int i = 0; i < painters.Length; i++)
        {
            m_checkers[i] = painters[i].GetComponent<PaintCompleteChecker>();
        }
    }
  

    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (tip)
        {
            tip.SetActive(false);
        }
        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }

        if (usedSprite)
        {
            m_render.sprite = usedSprite;
        }

        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, true);
        }
    }

    private void OnDragAction(SpriteDrag obj)
    {
        Transform trans = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
        // Painters take screen coordinates, so this relies on Camera.main being the camera that
        // views the surfaces.
        Vector3 pos = Camera.main.WorldToScreenPoint(trans.position);

        bool allOver = true;
        float totalProgress = 0f;
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].Drawing(pos);
            m_checkers[i].Drawing(pos);
            // Finishing needs every surface at or above the rate, not just the average; with no
            // painters allOver stays true, so the first drag event finishes.
            if (m_checkers[i].Progress < checkOverRate) allOver = false;
            totalProgress += m_checkers[i].Progress;
        }

        if (allOver)
        {
            OnOver();
        }
        else if (onProgress != null)
        {
            // Average plus the unreached share, so the bar reaches 1 at the threshold: checkers at
            // 0.8 and 0.9 with rate 0.9 report 0.85 + 0.1 = 0.95.
            onProgress(totalProgress / painters.Length + 1 - checkOverRate);
        }

    }

    private void OnOver()
    {
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
        m_drag.canDrag = false;
        m_drag.BackPosition();
        m_drag.transform.localScale = Vector3.one;
        m_render.sprite = m_default;
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }

        // Invoked right away, not after the tool's tween back.
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void OnEndDragAction(SpriteDrag obj)
    {
        m_render.sprite = m_default;
        // Each release ends the current stroke on every painter and checker.
        for (int i = 0; i < painters.Length; i++)
        {
            painters[i].EndDraw();
            m_checkers[i].EndDraw();
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
    }
}
