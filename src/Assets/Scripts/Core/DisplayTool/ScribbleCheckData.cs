/*
 * An asset holding a sampling grid size and the check points sampled on it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 涂抹/泡沫的检测数据：按gridSize(像素)网格在可涂区域内采样的检测点(容器的本地坐标)
/// </summary>
public class ScribbleCheckData : ScriptableObject
{
    public Vector2 gridSize;
    public List<Vector2> checkPoints = new List<Vector2>();
}
