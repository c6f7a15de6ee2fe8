/*
 * A node in a line-connecting puzzle. m_Link holds the points it still has to be joined to, and
 * entries are removed as joins are drawn, so an empty list means the node is done.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathPoint : MonoBehaviour 
{
	public LineTextureMode textureMode;
	public float tileAmount = 1f;
	private LineRenderer[] m_LineRenderer;

	///<summary>连接节点列表，完成后为空</summary>
	public List<PathPoint> m_Link;
	private Collider m_Collider; 
	
	private void Start()
	{

	}

	///<summary>节点是否全部连接完成</summary>
	public bool IsFinish()
	{
		if (m_Link.Count == 0)
		{
			return true;
		}
		return false;
	}

	///<summary>判断节点时候有连接关系</summary>
	public bool IsLink(PathPoint pathPoint)
	{
		if (m_Link.Count > 0)
		{
			foreach (var item in m_Link)
			{
				if (pathPoint == item )
				{
					return true;
				}
			}
		}
		return false;
	}

	///<summary>移除此连接点上某个的连接</summary>
	public void RemoveLink(PathPoint pp)
	{
		// List.Remove drops only the first matching entry.
		m_Link.Remove(pp);
	}
}
