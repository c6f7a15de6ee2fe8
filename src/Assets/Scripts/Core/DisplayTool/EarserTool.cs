/*
 * A drag tool that paints onto a set of RenderTexturePainter canvases at the tool's on-screen
 * position. Drag begin plays the particle and fires m_OnToolStart. Each drag step converts the
 * trigger point to screen space through the main camera and calls Drawing on every initialized
 * painter. Drag end calls EndDraw and fires m_OnToolEnd, and the particle stops only after the
 * return tween finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class EarserTool : BaseTool
{
    [Space]
    [Header("Earser Tool")]
    public RenderTexturePainter[] painterCanvas;
    public ParticleSystem dragingParticle;

    // Use this for initialization
    protected override void Start () {
        base.Start();
    }

    #region define implemented methods
    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (dragingParticle)
            dragingParticle.Play();
        m_OnToolStart.Invoke();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // The trigger point is used when one is set; otherwise the dragged object's own position
        // is used.
        Transform spwanNode = (m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget);
        foreach (var item in painterCanvas)
        {
            // Painters that are not yet initialized are skipped both here and at EndDraw.
            if(item.isInited)
                item.Drawing(Camera.main.WorldToScreenPoint(spwanNode.position), null);
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        foreach(var item in painterCanvas)
        {
            if(item.isInited)
                item.EndDraw();
        }
        m_OnToolEnd.Invoke();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        // The particle keeps playing through the return tween and stops only when the tween is
        // over.
        if (dragingParticle)
            dragingParticle.Stop();
    }
    #endregion

    #region implemented methods
    public override void ResetStatus() {
    }

    public override void InitStatus() {
    }
    #endregion
}
