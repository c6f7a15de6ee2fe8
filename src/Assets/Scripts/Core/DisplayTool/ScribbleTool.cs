/*
 * Paints on a RenderTexturePainter in one of two modes. In MouseMove mode, a click toggles this
 * tool as the shared static currentTool and shows a hand image. Update then polls the mouse, moves
 * the hand and paints once the press has moved more than 10 pixels. In DragPen mode, the drag
 * callbacks select the tool and paint at the drag target instead. Both modes prepare the canvas
 * the same way and drive the same completion checker. ResetStatus fades out and disposes the
 * painting unless keepStatus is set.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScribbleTool : BaseTool {
    /// <summary>
    /// MouseMove paints from Update while this tool is current; DragPen paints only from the drag
    /// callbacks.
    /// </summary>
    public enum ScribbleMode { MouseMove, DragPen }

    [Space]
    [Header("Scribble Tool")]
    public ScribbleMode scribbleMode;
    public RenderTexturePainter painterCanvas;
    public Image hand;
    public Texture2D penTex;
    /// <summary>
    /// 蒙版路径
    /// </summary>
    public Texture2D sourceTex;

    /// <summary>
    /// Key into BasePageManager.loadedTexture2D, used only when sourceTex is unassigned.
    /// </summary>
    public string sourceTexPath;
    [Header("Complete Checker")]
    public PaintCompleteChecker check;
    public UnityEvent OnCheckComplete;

    /// <summary>
    /// Cleared only by ResetStatus when keepStatus is false, so the completion event fires at most
    /// once per reset.
    /// </summary>
    private bool m_SendComplete;
    /// <summary>
    /// Kept so that a repeated ResetStatus stops the running fade before starting a new one.
    /// </summary>
    private Coroutine m_FadeCoroutine;

    /// <summary>
    /// The hand's resting local position, captured in Start and restored every time the tool is
    /// selected.
    /// </summary>
    private Vector3 m_cacheHandPos;
    /// <summary>
    /// Set once the current press has moved more than 10 pixels; it gates painting and the
    /// end-of-stroke handling.
    /// </summary>
    private bool m_isMouseMoved;
    private Vector3 m_mousePressPos;

    public float penScale = 1f;

    /// <summary>
    /// 完成度
    /// </summary>
    public float completeRate = 0.9f;

    protected override void Start() {
        base.Start();
        if (scribbleMode == ScribbleMode.MouseMove) {
            // Only MouseMove caches the position, so in that mode hand must be assigned or Start
            // fails here.
            m_cacheHandPos = hand.transform.localPosition;
        }
    }

    protected override void OnClickTool() {
        base.OnClickTool();
        // DragPen ignores clicks; it becomes current in OnDragToolBegin instead.
        if (scribbleMode == ScribbleMode.DragPen) {
            return;
        }
        // Also runs when the current tool is this one; the else branch below then deselects it.
        if (currentTool != null && currentTool is ScribbleTool) {
            currentTool.ResetAnim();
        }
        // Clicking a tool that is already selected deselects it and fades the hand out; clicking
        // any other tool selects this one.
        if (this != currentTool) {
            PlayRotateAnim();
            currentTool = this;

            // Texture priority is sourceTex first, then the loaded texture by path; with neither
            // set, the canvas keeps its previous sourceTexture.
            if (sourceTex) {
                painterCanvas.sourceTexture = sourceTex;
            } else if (!string.IsNullOrEmpty(sourceTexPath)) {
                painterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
            }

            // Brush and pen are set before Init so that initialisation uses them. They are set
            // again below so the settings also apply to a canvas that is already initialised.
            if (!painterCanvas.isInited) {
                painterCanvas.brushScale = penScale;
                painterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
                painterCanvas.Init();
            }

            painterCanvas.brushScale = penScale;
            painterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
            // Forces draw mode, since ScribbleCleanTool switches shared canvases to erase mode.
            painterCanvas.isErase = false;

            hand.gameObject.SetActive(true);
            // Required for drawing: Update paints only while the hand is the last sibling of its
            // parent.
            hand.transform.SetAsLastSibling();
            // Killing tweens first stops a pending fade-out's OnComplete from deactivating the
            // hand after it has been shown again.
            hand.DOKill();
            hand.transform.localPosition = m_cacheHandPos;
            // Starts fully transparent and fades to opaque over 0.5 seconds.
            hand.color = new Color(1, 1, 1, 0);
            hand.DOFade(1, 0.5f);
        } else {
            currentTool = null;
            if (hand) {
                hand.DOKill();
                hand.DOFade(0, 0.5f).OnComplete(() => {
                    hand.gameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// 关闭当前擦除工具
    /// </summary>
    public static void DisableCurrentScribbleTool() {
        // Acts on whichever ScribbleTool is current, from either mode; ResetAnim is called only
        // for MouseMove tools.
        if (currentTool != null && currentTool is ScribbleTool) {
            var tool = currentTool as ScribbleTool;
            if (tool.scribbleMode == ScribbleMode.MouseMove) {
                tool.ResetAnim();
            }
            if (tool.hand) {
                tool.hand.DOKill();
                tool.hand.DOFade(0, 0.5f).OnComplete(() => {
                    tool.hand.gameObject.SetActive(false);
                });
            }
            currentTool = null;
        }
    }

    /// <summary>
    /// With i stepping 0, 2, …, 98, alpha goes 1.0, 0.98, …, 0.02 over 50 frames, and then the
    /// canvas is disposed.
    /// </summary>
    protected IEnumerator FadeOutPaintCanvas() {
        if (painterCanvas.isInited) {
            for (int i = 0; i < 100; i += 2) {
                painterCanvas.canvasAlpha = 1 - i * 0.01f;
                yield return new WaitForEndOfFrame();
            }
            painterCanvas.Dispose();
        }
    }
    public override void ResetStatus() {
        // With keepStatus set, both the painting and the completion latch survive the reset.
        if (!keepStatus) {
            if (m_FadeCoroutine != null) StopCoroutine(m_FadeCoroutine);
            m_FadeCoroutine = StartCoroutine(FadeOutPaintCanvas());
            m_SendComplete = false;
        }
        // The tool is deselected even when keepStatus preserves the painting.
        DisableCurrentScribbleTool();
    }

    public override void InitStatus() {
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData) {
        base.OnDragToolBegin(drag, eventData);
        if (scribbleMode == ScribbleMode.DragPen) {
            // In DragPen mode the tool becomes current on drag begin; no hand animation is
            // involved.
            currentTool = this;
            if (sourceTex) {
                painterCanvas.sourceTexture = sourceTex;
            } else if (!string.IsNullOrEmpty(sourceTexPath)) {
                painterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
            }

            if (!painterCanvas.isInited) {
                painterCanvas.brushScale = penScale;
                painterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
                painterCanvas.Init();
            }

            painterCanvas.brushScale = penScale;
            if (penTex) {
                painterCanvas.penTex = penTex;
            }
            painterCanvas.isErase = false;
        }
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData) {
        base.OnDragTool(drag, eventData);
        if (scribbleMode == ScribbleMode.DragPen && m_drag) {
            var screenTarget = m_drag.triggerPos ? m_drag.triggerPos : m_drag.dragTarget;
            var pos = Camera.main.WorldToScreenPoint(screenTarget.position);
            painterCanvas.Drawing(pos, null);

            if (check) {
                check.Drawing(pos, null, false);
                if (!m_SendComplete && check.Progress > completeRate) {
                    m_SendComplete = true;
                    OnCheckComplete.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Only DragPen strokes end here; MouseMove strokes end in Update on mouse release.
    /// </summary>
    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData) {
        base.OnDragToolEnd(drag, eventData);
        if (scribbleMode == ScribbleMode.DragPen) {
            painterCanvas.EndDraw();
            m_OnToolEnd.Invoke();
            if (check) {
                check.EndDraw();
            }
        }
    }

    private void Update() {
        if (scribbleMode == ScribbleMode.DragPen) {
            return;
        }
        if (currentTool == this) {
            // The start event and sound fire on every press, even one that never moves far enough
            // to paint.
            if (Input.GetMouseButtonDown(0)) {
                if (!m_isMouseMoved) {
                    m_mousePressPos = Input.mousePosition;
                }
                m_OnToolStart.Invoke();
                if (startDragSound) {
                    AudioManager.Instance.PlaySoundEffect(startDragSound);
                } else if (!string.IsNullOrEmpty(startDragSoundPath)) {
                    AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
                }
            }
            if (Input.GetMouseButton(0)) {
                if (!m_isMouseMoved) {
                    // The threshold is measured in screen pixels. From a press at (100,100),
                    // (106,108) is exactly 10 away and does not start painting, while (107,108) is
                    // about 10.6 away and does.
                    if (Vector3.Distance(Input.mousePosition, m_mousePressPos) > 10f) {
                        m_isMouseMoved = true;
                        if (dragingToolSound) {
                            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound);
                        } else if (!string.IsNullOrEmpty(dragingToolSoundPath)) {
                            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath);
                        }
                    }
                }
                if (m_isMouseMoved) {
                    Vector2 local;
                    // The mouse is mapped into the hand's parent rect. On success the hand follows
                    // the mouse and painting uses the hand's screen position. Without a hand, or
                    // if the mapping fails, painting uses the raw mouse position.
                    if (hand && RectTransformUtility.ScreenPointToLocalPointInRectangle(hand.transform.parent as RectTransform, Input.mousePosition, Camera.main, out local)) {
                        // While another sibling is drawn above the hand, nothing is painted in
                        // this frame.
                        if (hand.transform.GetSiblingIndex() == hand.transform.parent.childCount - 1) {
                            hand.rectTransform.anchoredPosition = local;
                            var pos = Camera.main.WorldToScreenPoint(hand.transform.position);
                            painterCanvas.Drawing(pos, null);
                            if (check) {
                                check.Drawing(pos, null, false);
                                if (!m_SendComplete && check.Progress > completeRate) {
                                    m_SendComplete = true;
                                    OnCheckComplete.Invoke();
                                }
                            }
                        }
                    } else {
                        painterCanvas.Drawing(Input.mousePosition, null);
                        if (check) {
                            check.Drawing(Input.mousePosition, null, false);
                            if (!m_SendComplete && check.Progress > completeRate) {
                                m_SendComplete = true;
                                OnCheckComplete.Invoke();
                            }
                        }
                    }
                }
            }
            if (Input.GetMouseButtonUp(0)) {
                // A press released within 10 pixels plays no end sound, calls no EndDraw and skips
                // m_OnToolEnd, although m_OnToolStart already fired.
                if (m_isMouseMoved) {
                    if (endDragSound) {
                        AudioManager.Instance.PlaySoundEffect(endDragSound);
                    } else if (!string.IsNullOrEmpty(endDragSoundPath)) {
                        AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
                    }

                    if (!string.IsNullOrEmpty(m_dragingToolSoundId)) {
                        AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
                        m_dragingToolSoundId = null;
                    }
                    // The hover loop is stopped together with the dragging loop at the end of a
                    // stroke.
                    if (!string.IsNullOrEmpty(m_hoverSoundId)) {
                        AudioManager.Instance.StopMusicByGUID(m_hoverSoundId);
                        m_hoverSoundId = null;
                    }

                    m_isMouseMoved = false;
                    painterCanvas.EndDraw();
                    if (check) {
                        check.EndDraw();
                    }
                    m_OnToolEnd.Invoke();
                }
            }
        }
    }
}
