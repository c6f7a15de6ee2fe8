/*
 * A drag tool that removes foam from its FoamTools within the drag's trigger radius around the
 * trigger point on each drag step. Drag begin plays the shower particle, calls the static
 * FoamTool.DisableCurrentFoamTool and fires m_OnToolStart. onCleanComplete fires when a single
 * step takes the total foam count from above zero to zero. The shower stops after the return
 * tween, and disabling the object runs the drag-end handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FoamCleanTool : BaseTool
{
    [Space]
    [Header("Foam Clean Tool")]
    public ParticleSystem showerParticle;
    public FoamTool[] foamTools;

    public UnityEvent onCleanComplete;

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (showerParticle)
            showerParticle.Play();
        FoamTool.DisableCurrentFoamTool();
        m_OnToolStart.Invoke();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // The total foam count is summed before and after removal; for example, 3 before and 0
        // after fires the event, while 0 before and 0 after does not, so further strokes on an
        // already clean surface stay silent.
        int foamCountBefore = 0;
        for(int i = 0; i < foamTools.Length; ++i)
        {
            foamCountBefore += foamTools[i].foamCount;
        }
        for (int i = 0; i < foamTools.Length; ++i)
        {
            // The position comes from m_drag's trigger point, but the radius comes from the drag
            // passed in.
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, drag.triggerRadius);
        }
        int foamCountAfter = 0;
        for (int i = 0; i < foamTools.Length; ++i)
        {
            foamCountAfter += foamTools[i].foamCount;
        }
        if (foamCountBefore > 0 && foamCountAfter == 0) {
            onCleanComplete.Invoke();
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        m_OnToolEnd.Invoke();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if (showerParticle)
            showerParticle.Stop();
    }

    #region implemented methods
    public override void ResetStatus() {
    }

    public override void InitStatus() {
    }
    #endregion

    void OnDisable()
    {
        // Unlike CollisionTriggerTool, this passes the stored drag rather than null.
        OnDragToolEnd(m_drag, null);
    }
}
