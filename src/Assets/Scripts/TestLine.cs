/*
 * Keeps a LineRenderer's vertices on the positions of the m_PointList transforms, copying them
 * each frame into m_PostionsBuffer. drawBezierCurve instead draws a Bezier curve built from the
 * buffered points, raised 0.5 units in y.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestLine: MonoBehaviour
{
    public Transform[] m_PointList;
    private LineRenderer m_LineRenderer;
    private List<Vector3> m_PostionsBuffer;

    private void Start()
    {
        m_LineRenderer = transform.GetComponent<LineRenderer>();
        m_PostionsBuffer = new List<Vector3>();
        for (int i = 0; i < m_PointList.Length; i++)
        {
            m_PostionsBuffer.Add(m_PointList[i].position);
            // SetPosition needs an index below the LineRenderer's position count, so that count
            // must cover every point in the list.
            m_LineRenderer.SetPosition(i, m_PointList[i].position);
        }
        m_LineRenderer.sortingLayerName = "UI";
        m_LineRenderer.sortingOrder = 0;
    }
    private void Update()
    {
        if (m_LineRenderer != null)
        {
            for (int i = 0; i < m_PointList.Length; i++)
            {
                m_PostionsBuffer[i] = m_PointList[i].position;
                m_LineRenderer.SetPosition(i, m_PointList[i].position);
            }
        }
    }
    private void drawBezierCurve()
    {
        if (m_PostionsBuffer.Count > 0)
        {
            var bezierPostions = new BezierPath().CreateCurve(m_PostionsBuffer);
            // The vertex count is resized to the curve's point count before each point is written.
            m_LineRenderer.SetVertexCount(bezierPostions.Count);
            for (int i = 0; i < bezierPostions.Count; i++)
            {
                Vector3 pos = bezierPostions[i];
                pos += new Vector3(0, 0.5f, 0);
                m_LineRenderer.SetPosition(i, pos);
            }
        }
    }
}
