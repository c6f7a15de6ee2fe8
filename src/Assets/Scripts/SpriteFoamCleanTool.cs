/*
 * Drives a drag tool that wipes away foam placed by a SpriteFoamTool. On each drag event it clamps
 * the dragged object's height, asks foamTool to remove the foam around the tool tip, and ends the
 * task once foamTool reports that no foam is left. SpriteDrag callbacks hooked up in Start send
 * begin, drag, end and tween-back events here. The sprite swap, tips, particles and looping drag
 * sound are switched in step with those events. Over disables dragging and sends the tool back,
 * and onComplete then fires from the tween-back callback, but only after m_isOver has been set.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteFoamCleanTool : MonoBehaviour
{
    public Sprite used;
    public float triggerRadius = 0.5f;
    public ParticleSystem dragParticle;
    public SpriteFoamTool foamTool;
    public System.Action onComplete;
    public GameObject tip;
    public GameObject draggingTip;
    public float maxY;

    [Header("Sound Effect")]
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string startDragSoundTipPath;

    /// <summary>
    /// Protected so that subclasses overriding the drag handlers can reach the same SpriteDrag.
    /// </summary>
    protected SpriteDrag m_drag;
    private int m_count;
    private bool m_isOver;
    /// <summary>
    /// Idle sprite, captured in Start from whichever renderer is used and restored on every tween
    /// back.
    /// </summary>
    private Sprite m_default;
    private SpriteRenderer m_render;

    private void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnTweenBackAction += OnTweenBackAction;
        m_drag.OnDragAction += OnDragAction;
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        if (m_drag.dragTarget)
        {
            // The renderer lives on dragTarget when one is set, so the 'used' sprite swap shows on
            // the moved object rather than on this one.
            m_render = m_drag.dragTarget.GetComponent<SpriteRenderer>();
        }
        else
        {
            m_render = transform.GetComponent<SpriteRenderer>();
        }
        m_default = m_render.sprite;
    }

    private void OnTweenBackAction(SpriteDrag obj)
    {
        // A return home after a drag that did not finish the cleaning only resets the sprite;
        // completion is reported only once Over has run.
        if (m_isOver)
        {
            if (onComplete != null)
                onComplete();
        }
        m_render.sprite = m_default;
    }

    protected virtual void OnDragAction(SpriteDrag obj)
    {
        var pos = obj.dragTarget.localPosition;
        // Only the upper side is clamped: with maxY 2, a drag to y 3.5 puts the tool at y 2, while
        // any lower y is kept.
        if (pos.y > maxY)
        {
            pos.y = maxY;
        }
        obj.dragTarget.localPosition = pos;

        Transform trans = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
        // Requires foamTool to have run Init, since RemoveFoam walks the foam points that Init
        // stores.
        foamTool.RemoveFoam(trans.position, triggerRadius);
        // Checked after every removal pass; IsCleanOver only tests that no placed foam remains.
        if (foamTool.IsCleanOver())
        {
            Over();
        }
    }

    protected void Over()
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        m_drag.canDrag = false;
        m_isOver = true;
        m_drag.BackPosition();
        Destroy(GetComponent<Collider2D>());
        if (dragParticle)
        {
            dragParticle.Stop();
        }
        if (tip)
        {
            tip.SetActive(false);
        }
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
    }

    protected virtual void OnBeginDragAction(SpriteDrag drag)
    {
        if (used)
        {
            m_render.sprite = used;
        }
        if (tip)
        {
            tip.SetActive(false);
        }
        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }
        if (dragParticle)
        {
            dragParticle.Play();
        }

        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.PlayMusic(dragingToolSoundPath,1,true,false);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath,1,false,false);
        }
    }

    protected virtual void OnEndDragAction(SpriteDrag drag)
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
        if (dragParticle)
        {
            dragParticle.Stop();
        }
    }
}
