using UnityEngine;

/// <summary>
/// 完成度检测：挂在画布(RenderTexturePainter)上。画布上按半个笔刷大小分格，
/// 能画的格子(蒙版、sourceTexture不透明)被笔刷扫过就算画过，Progress = 画过的格子 / 能画的格子。
/// 擦除工具也一样用。
/// </summary>
public class PaintCompleteChecker : MonoBehaviour {
    private RenderTexturePainter m_painter;
    private Texture2D m_canvas;//格子对应的画布，画布重新Init后重新计算
    private float m_cellSize;
    private int m_cols;
    private int m_rows;
    private bool[] m_valid;
    private bool[] m_painted;
    private int m_validCount;
    private int m_paintedCount;
    private bool m_hasLastPoint = false;
    private Vector2 m_lastPoint;

    /// <summary>
    /// 完成度 0..1
    /// </summary>
    public float Progress {
        get {
            if (m_validCount == 0) {
                return 0;
            }
            return m_paintedCount / (float)m_validCount;
        }
    }

    /// <summary>
    /// 和画布画同样的一笔，记下扫过的格子
    /// </summary>
    public void Drawing(Vector3 screenPos, Camera camera = null, bool isDebug = false) {
        if (m_painter == null) {
            m_painter = GetComponent<RenderTexturePainter>();
        }
        if (m_painter == null || !m_painter.isInited || !m_painter.penTex) {
            return;
        }
        if (m_canvas != m_painter.renderTexture) {
            BuildGrid();
        }
        Texture2D pen = m_painter.penTex;
        float bw = pen.width * m_painter.brushScale, bh = pen.height * m_painter.brushScale;
        Vector2 p = m_painter.ScreenToCanvas(screenPos, camera);
        if (!m_hasLastPoint) {
            Mark(p, bw, bh);
        } else {
            float dist = Vector2.Distance(m_lastPoint, p);
            float step = Mathf.Max(1, (int)(Mathf.Min((int)bw, (int)bh) * 0.25f));
            int count = Mathf.Max(1, (int)System.Math.Ceiling(dist / step));
            for (int i = 1; i <= count; i++) {
                Mark(m_lastPoint + (p - m_lastPoint) * (i / (float)count), bw, bh);
            }
        }
        m_lastPoint = p;
        m_hasLastPoint = true;
        if (isDebug) {
            Debug.Log(name + " paint progress " + Progress);
        }
    }

    /// <summary>
    /// 结束这一笔
    /// </summary>
    public void EndDraw() {
        m_hasLastPoint = false;
    }

    private void BuildGrid() {
        m_canvas = m_painter.renderTexture;
        Texture2D pen = m_painter.penTex;
        m_cellSize = Mathf.Max(1, (int)(Mathf.Min((int)(pen.width * m_painter.brushScale), (int)(pen.height * m_painter.brushScale)) * 0.5f));
        m_cols = Mathf.Max(1, (int)System.Math.Ceiling(m_canvas.width / m_cellSize));
        m_rows = Mathf.Max(1, (int)System.Math.Ceiling(m_canvas.height / m_cellSize));
        m_valid = new bool[m_cols * m_rows];
        m_painted = new bool[m_cols * m_rows];
        m_validCount = 0;
        m_paintedCount = 0;
        m_hasLastPoint = false;
        bool useSource = m_painter.sourceTexture && (m_painter.paintType == RenderTexturePainter.PaintType.Scribble || m_painter.paintType == RenderTexturePainter.PaintType.Normal);
        for (int r = 0; r < m_rows; r++) {
            for (int c = 0; c < m_cols; c++) {
                float u = System.Math.Min(c * m_cellSize + m_cellSize * 0.5f, m_canvas.width - 0.5f) / m_canvas.width;
                float v = System.Math.Min(r * m_cellSize + m_cellSize * 0.5f, m_canvas.height - 0.5f) / m_canvas.height;
                bool valid = true;
                if (m_painter.maskTexture) {
                    valid = At(m_painter.maskTexture, u, v).a > 0;
                }
                if (valid && useSource) {
                    valid = At(m_painter.sourceTexture, u, v).a > 0;
                }
                m_valid[r * m_cols + c] = valid;
                if (valid) {
                    m_validCount++;
                }
            }
        }
    }

    /// <summary>
    /// 笔刷盖住格子中心就算画过
    /// </summary>
    private void Mark(Vector2 center, float bw, float bh) {
        int c0 = Mathf.Max(0, (int)((center.x - bw * 0.5f) / m_cellSize));
        int c1 = Mathf.Min(m_cols - 1, (int)((center.x + bw * 0.5f) / m_cellSize));
        int r0 = Mathf.Max(0, (int)((center.y - bh * 0.5f) / m_cellSize));
        int r1 = Mathf.Min(m_rows - 1, (int)((center.y + bh * 0.5f) / m_cellSize));
        for (int r = r0; r <= r1; r++) {
            for (int c = c0; c <= c1; c++) {
                int i = r * m_cols + c;
                if (!m_valid[i] || m_painted[i]) {
                    continue;
                }
                int x = (int)System.Math.Min(c * m_cellSize + m_cellSize * 0.5f, m_canvas.width - 1);
                int y = (int)System.Math.Min(r * m_cellSize + m_cellSize * 0.5f, m_canvas.height - 1);
                if (m_painter.BrushAlpha(m_painter.penTex, center, bw, bh, x, y) > 0) {
                    m_painted[i] = true;
                    m_paintedCount++;
                }
            }
        }
    }

    private static Color At(Texture2D tex, float u, float v) {
        return tex.GetPixel((int)(u * tex.width), (int)(v * tex.height));
    }
}
