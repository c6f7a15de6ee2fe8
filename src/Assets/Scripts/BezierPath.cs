using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 贝塞尔曲线：经过给定的每个点，相邻两点之间是一段三次贝塞尔曲线，
/// 控制点沿前后两点的方向取（曲线在每个点处平滑）
/// </summary>
public class BezierPath
{
    //每段曲线的采样数
    private const int SEGMENT_POINTS = 10;
    //控制点离端点的距离（相对前后两点的距离）
    private const float SMOOTH = 0.25f;

    /// <summary>
    /// 生成经过 points 各点的曲线上的点（首尾为第一个和最后一个点）
    /// </summary>
    public List<Vector3> CreateCurve(List<Vector3> points)
    {
        List<Vector3> curve = new List<Vector3>();
        if (points.Count < 2)
        {
            curve.AddRange(points);
            return curve;
        }
        for (int i = 0; i < points.Count - 1; i++)
        {
            Vector3 p0 = points[i];
            Vector3 p3 = points[i + 1];
            Vector3 p1 = p0 + (p3 - points[Mathf.Max(i - 1, 0)]) * SMOOTH;
            Vector3 p2 = p3 - (points[Mathf.Min(i + 2, points.Count - 1)] - p0) * SMOOTH;
            for (int j = 0; j < SEGMENT_POINTS; j++)
            {
                curve.Add(CalculateBezierPoint((float)j / SEGMENT_POINTS, p0, p1, p2, p3));
            }
        }
        curve.Add(points[points.Count - 1]);
        return curve;
    }

    private Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1 - t;
        return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
    }
}
