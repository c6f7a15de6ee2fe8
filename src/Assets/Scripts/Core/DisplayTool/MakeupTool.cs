/*
 * Erases into one or two RenderTexturePainter canvases during a drag, with a temporary scribble
 * painter that follows the same stroke for each canvas. On drag start each canvas gets its source
 * texture, is initialised once, and is set to erase with penTex; fresh temporary painters are then
 * built. Each drag event turns the trigger's position into a screen point and draws it into every
 * real and temporary painter. On drag end the temporary painter's render texture is stamped onto
 * its real canvas with that painter's material, drawing is ended, and the temporaries are
 * destroyed, so OnDragTool depends on OnDragToolBegin having run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MakeupTool : BaseTool
{
    [Space]
    [Header("Makeup Tool")]
    public RenderTexturePainter painterCanvas;
    /// <summary>
    /// Shared by both canvases; a temporary painter uses its canvas's own pen when this is null.
    /// </summary>
    public Texture2D penTex;
    /// <summary>
    /// Takes precedence over sourceTexPath, which is looked up in BasePageManager.loadedTexture2D.
    /// </summary>
    public Texture2D sourceTex;
    public string sourceTexPath;

    [Header("第二个")]
    public RenderTexturePainter painterCanvas2;
    public Texture2D sourceTex2;
    public string sourceTexPath2;

    /// <summary>
    /// Exist only between drag begin and drag end.
    /// </summary>
    protected RenderTexturePainter m_tempPainterCanvas;
    protected RenderTexturePainter m_tempPainterCanvas2;

    /// <summary>
    /// Real canvases get 0.9 of this and the temporaries get the full value; for example 2 gives
    /// 1.8 and 2.
    /// </summary>
    public float penScale = 1;

    #region define implemented methods
    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        currentTool = this;
        if (!painterCanvas.isInited)
        {
            if (sourceTex)
            {
                painterCanvas.sourceTexture = sourceTex;
            }
            else {
                painterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
            }

            // In Normal mode the canvas is given a new clamped ARGB32 texture of the same size in
            // place of the source pixels.
            if (painterCanvas.paintType == RenderTexturePainter.PaintType.Normal)
            {
                Texture2D resultTex = new Texture2D(painterCanvas.sourceTexture.width, painterCanvas.sourceTexture.height, TextureFormat.ARGB32, false);
                resultTex.wrapMode = TextureWrapMode.Clamp;
                painterCanvas.sourceTexture = resultTex;
            }
            painterCanvas.Init();
        }
        else {
            // On an already initialised canvas only the source texture is refreshed; with no
            // texture and an empty path it stays unchanged.
            if (sourceTex)
            {
                painterCanvas.sourceTexture = sourceTex;
            }
            else if (!string.IsNullOrEmpty(sourceTexPath))
            {
                painterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
            }
        }
        // Erase mode is turned on again here at every drag start, because OnDragToolEnd turns it
        // off.
        painterCanvas.penColor = Color.white;
        painterCanvas.canvasColor = Color.white;
        painterCanvas.isErase = true;
        painterCanvas.penTex = penTex;
        painterCanvas.brushScale = penScale * 0.9f;
        painterCanvas.penMat.SetFloat("_Cutoff", 0.99f);
        if (painterCanvas2)
        {
            if (!painterCanvas2.isInited)
            {
                if (sourceTex2)
                {
                    painterCanvas2.sourceTexture = sourceTex2;
                }
                else {
                    painterCanvas2.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath2];
                }

                if (painterCanvas2.paintType == RenderTexturePainter.PaintType.Normal)
                {
                    Texture2D resultTex = new Texture2D(painterCanvas2.sourceTexture.width, painterCanvas2.sourceTexture.height, TextureFormat.ARGB32, false);
                    resultTex.wrapMode = TextureWrapMode.Clamp;
                    painterCanvas2.sourceTexture = resultTex;
                }
                painterCanvas2.Init();
            }
            else
            {
                if (sourceTex2)
                {
                    painterCanvas2.sourceTexture = sourceTex2;
                }
                else if (!string.IsNullOrEmpty(sourceTexPath2))
                {
                    painterCanvas2.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath2];
                }
            }

            painterCanvas2.penColor = Color.white;
            painterCanvas2.canvasColor = Color.white;
            painterCanvas2.isErase = true;
            painterCanvas2.penTex = penTex;
            painterCanvas2.brushScale = penScale * 0.9f;
            painterCanvas2.penMat.SetFloat("_Cutoff", 0.99f);
        }

        // Runs on every drag start; OnDragToolEnd destroys the previous temporaries.
        CreateTempPainter();

        m_OnToolStart.Invoke();
    }

    /// <summary>
    /// Virtual so subclasses can build the temporary painters another way. Each temporary copies
    /// its canvas's sorting, size, shaders, mask, mesh and transform under the same parent, offset
    /// by -0.0001 on local z. isAutoInit is false, so Init is called here only after all fields are
    /// set; penMat exists for the _Cutoff call only after Init.
    /// </summary>
    protected virtual void CreateTempPainter() {
        GameObject tempPaintCanvas = new GameObject("temp paint canvas");
        m_tempPainterCanvas = tempPaintCanvas.AddComponent<RenderTexturePainter>();
        m_tempPainterCanvas.sortingLayerName = painterCanvas.sortingLayerName;
        m_tempPainterCanvas.sortingOrder = painterCanvas.sortingOrder;
        m_tempPainterCanvas.useSourceTexSize = false;
        m_tempPainterCanvas.canvasWidth = painterCanvas.canvasWidth;
        m_tempPainterCanvas.canvasHeight = painterCanvas.canvasHeight;
        m_tempPainterCanvas.paintShader = painterCanvas.paintShader;
        m_tempPainterCanvas.scribbleShader = painterCanvas.scribbleShader;
        m_tempPainterCanvas.paintType = RenderTexturePainter.PaintType.Scribble;
        if (sourceTex)
        {
            m_tempPainterCanvas.sourceTexture = sourceTex;
        }
        else {
            m_tempPainterCanvas.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath];
        }

        m_tempPainterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
        m_tempPainterCanvas.maskTexture = painterCanvas.maskTexture;
        m_tempPainterCanvas.brushScale = penScale;
        m_tempPainterCanvas.isAutoInit = false;
        m_tempPainterCanvas.isAutoDestroy = true;
        m_tempPainterCanvas.transform.parent = painterCanvas.transform.parent;
        m_tempPainterCanvas.transform.localPosition = painterCanvas.transform.localPosition + new Vector3(0, 0, -0.0001f);
        m_tempPainterCanvas.transform.localScale = painterCanvas.transform.localScale;
        m_tempPainterCanvas.transform.localRotation = painterCanvas.transform.localRotation;
        m_tempPainterCanvas.Init();
        m_tempPainterCanvas.penMat.SetFloat("_Cutoff", 0.99f);
        m_tempPainterCanvas.GetComponent<MeshFilter>().sharedMesh = painterCanvas.GetComponent<MeshFilter>().sharedMesh;

        if (painterCanvas2) {
            GameObject tempPaintCanvas2 = new GameObject("temp paint canvas");
            m_tempPainterCanvas2 = tempPaintCanvas2.AddComponent<RenderTexturePainter>();
            m_tempPainterCanvas2.sortingLayerName = painterCanvas2.sortingLayerName;
            m_tempPainterCanvas2.sortingOrder = painterCanvas2.sortingOrder;
            m_tempPainterCanvas2.useSourceTexSize = false;
            m_tempPainterCanvas2.canvasWidth = painterCanvas2.canvasWidth;
            m_tempPainterCanvas2.canvasHeight = painterCanvas2.canvasHeight;
            m_tempPainterCanvas2.paintShader = painterCanvas2.paintShader;
            m_tempPainterCanvas2.scribbleShader = painterCanvas2.scribbleShader;
            m_tempPainterCanvas2.paintType = RenderTexturePainter.PaintType.Scribble;
            if (sourceTex2)
            {
                m_tempPainterCanvas2.sourceTexture = sourceTex2;
            }
            else {
                m_tempPainterCanvas2.sourceTexture = BasePageManager.loadedTexture2D[sourceTexPath2];
            }
            m_tempPainterCanvas2.penTex = penTex != null ? penTex : painterCanvas2.penTex;
            m_tempPainterCanvas2.maskTexture = painterCanvas2.maskTexture;
            m_tempPainterCanvas2.brushScale = penScale;
            m_tempPainterCanvas2.isAutoInit = false;
            m_tempPainterCanvas2.isAutoDestroy = true;
            m_tempPainterCanvas2.transform.parent = painterCanvas2.transform.parent;
            m_tempPainterCanvas2.transform.localPosition = painterCanvas2.transform.localPosition + new Vector3(0, 0, -0.0001f);
            m_tempPainterCanvas2.transform.localScale = painterCanvas2.transform.localScale;
            m_tempPainterCanvas2.transform.localRotation = painterCanvas2.transform.localRotation;
            m_tempPainterCanvas2.Init();
            m_tempPainterCanvas2.penMat.SetFloat("_Cutoff", 0.99f);
            m_tempPainterCanvas2.GetComponent<MeshFilter>().sharedMesh = painterCanvas2.GetComponent<MeshFilter>().sharedMesh;
        }
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // Uses the tool's stored m_drag rather than the drag parameter, and prefers triggerPos,
        // falling back to dragTarget.
        Transform spwanNode = (m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget);
        var screenPos = Camera.main.WorldToScreenPoint(spwanNode.position);
        painterCanvas.Drawing(screenPos, null);
        m_tempPainterCanvas.Drawing(screenPos, null);
        // Checks the temporary painter, which exists only if painterCanvas2 was assigned when the
        // drag began.
        if (m_tempPainterCanvas2) {
            painterCanvas2.Drawing(screenPos, null);
            m_tempPainterCanvas2.Drawing(screenPos, null);
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        // Erase mode stays off after the stroke until the next OnDragToolBegin sets it again.
        painterCanvas.isErase = false;
        m_tempPainterCanvas.canvasMat.SetFloat("_BlendSrc", 1.0f);
        m_tempPainterCanvas.canvasMat.SetFloat("_BlendDst", 0.0f);
        // Stamps the temporary painter's whole render texture onto the canvas at the temporary
        // painter's screen position, using its canvas material with the blend values set just
        // above.
        painterCanvas.ClickDraw(Camera.main.WorldToScreenPoint(m_tempPainterCanvas.transform.position), Camera.main, m_tempPainterCanvas.renderTexture, 1.0f, m_tempPainterCanvas.canvasMat, null);
        painterCanvas.EndDraw();
        m_tempPainterCanvas.EndDraw();
        // Destroyed immediately and cleared, so the next drag start builds fresh temporaries; a
        // drag event after this and before a new begin would find the field null.
        DestroyImmediate(m_tempPainterCanvas.gameObject);
        m_tempPainterCanvas = null;
        if (m_tempPainterCanvas2) {
            painterCanvas2.isErase = false;
            m_tempPainterCanvas2.canvasMat.SetFloat("_BlendSrc", 1.0f);
            m_tempPainterCanvas2.canvasMat.SetFloat("_BlendDst", 0.0f);
            painterCanvas2.ClickDraw(Camera.main.WorldToScreenPoint(m_tempPainterCanvas2.transform.position), Camera.main, m_tempPainterCanvas2.renderTexture, 1.0f, m_tempPainterCanvas2.canvasMat, null);
            painterCanvas2.EndDraw();
            m_tempPainterCanvas2.EndDraw();
            DestroyImmediate(m_tempPainterCanvas2.gameObject);
            m_tempPainterCanvas2 = null;
        }
        // Fires only after both canvases have been stamped and their temporaries destroyed.
        m_OnToolEnd.Invoke();
    }
    #endregion
}
