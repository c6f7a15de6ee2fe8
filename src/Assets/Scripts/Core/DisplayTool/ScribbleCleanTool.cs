/*
 * Turns a dragged tool into an eraser over several paint canvases. Drag begin switches each
 * initialised canvas into erase mode with this tool's pen. Each drag step paints at the drag
 * point's screen position, and drag end finishes the stroke and puts the canvases back into draw
 * mode. A completion checker is stroked along the same path and raises OnCheckComplete once its
 * progress passes completeRate.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScribbleCleanTool : BaseTool {
    [Header("Scribble Clean Tool")]
    public ParticleSystem draggingParticle;
    public RenderTexturePainter[] painterCanvas;
    public Texture2D penTex;

    [Header("Complete Checker")]
    public PaintCompleteChecker check;
    public UnityEvent OnCheckComplete;
    /// <summary>
    /// Latches once OnCheckComplete has fired so it fires only once; nothing in this class clears
    /// it.
    /// </summary>
    private bool m_SendComplete;

    public float penScale = 1f;

    /// <summary>
    /// 完成度
    /// </summary>
    public float completeRate = 0.9f;

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData) {
        base.OnDragToolBegin(drag, eventData);
        if (draggingParticle) {
            draggingParticle.Play();
        }
        foreach (var item in painterCanvas) {
            if (item != null && item.isInited) {
                // An unassigned penTex keeps the canvas's current pen.
                item.penTex = penTex != null ? penTex : item.penTex;
                item.brushScale = penScale;
                item.isErase = true;
            }
        }
        // Deselects any active ScribbleTool, so its Update loop, which paints only while it is
        // current, stops drawing on the canvas during erasing.
        ScribbleTool.DisableCurrentScribbleTool();
        m_OnToolStart.Invoke();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData) {
        base.OnDragTool(drag, eventData);
        // triggerPos takes priority over dragTarget; its world position is converted to screen
        // coordinates for Drawing.
        var screenTarget = m_drag.triggerPos ? m_drag.triggerPos : m_drag.dragTarget;
        var pos = Camera.main.WorldToScreenPoint(screenTarget.position);
        foreach (var item in painterCanvas) {
            if (item != null && item.isInited) {
                item.Drawing(pos, null);
            }
        }
        if (check) {
            check.Drawing(pos, null, false);
            if (!m_SendComplete && check.Progress > completeRate) {
                m_SendComplete = true;
                OnCheckComplete.Invoke();
            }
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData) {
        base.OnDragToolEnd(drag, eventData);
        foreach (var item in painterCanvas) {
            if (item != null && item.isInited) {
                item.EndDraw();
                // Puts the canvas back into draw mode, because the same canvas may also be used by
                // a ScribbleTool.
                item.isErase = false;
            }
        }
        m_OnToolEnd.Invoke();
        if (check) {
            check.EndDraw();
        }
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag) {
        base.OnDragToolTweenOver(drag);
        if (draggingParticle) {
            draggingParticle.Stop();
        }
    }

    public override void ResetStatus() {
    }

    public override void InitStatus() {
    }

    private void OnDisable() {
        // Runs the end path on disable with a null event, so the canvases are not left in erase
        // mode mid-stroke.
        OnDragToolEnd(m_drag, null);
    }
}
