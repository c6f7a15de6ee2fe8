/*
 * Turns a pointer drag into joins between path points. While the button is held, each frame
 * ray-tests the pointer. When the pointer moves from one point to another that is still listed as
 * its partner, it animates a line between them, plays a bell and deletes the link on both ends.
 * After every join it checks all points and raises OnFinish once none has links left. Releasing
 * the button ends the stroke and forgets both remembered points.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class PathPointManager : MonoBehaviour
{
	public PathPoint[] m_PathPointList;
	public LayerMask m_DragRayMask;
	public Material m_LineMat;
	public Transform m_LineObjectRoot;
	private PathPoint m_LastTouchedPathPoint;
	private PathPoint m_CurrentTouchedPathPoint;
	public event Action OnFinish;
	public event Action OnTouched;
	private bool m_isDown;
	void Start ()
	{

	}
	
	void Update ()
	{
		if (!this.isActiveAndEnabled)
			return;
		//PC 和手机兼容
		//在点击或者滑动时，发射射线的判断碰撞物体
		if (Input.touchCount < 2)
		{
			// Only single-pointer input is handled, and a frame with two or more touches is
			// skipped entirely.
			if (Input.GetMouseButtonDown(0))
			{
				if (OnTouched != null)
					OnTouched();
				m_isDown = true;
			}
			else if (m_isDown && Input.GetMouseButton(0))
			{

				PathPoint p1 = CheckCollectPathPoint(Input.mousePosition, m_DragRayMask);


				if (p1 != null)
				{
					if (m_LastTouchedPathPoint != null)
					{
						// Staying on the same point does nothing, so a join is not repeated every
						// frame while the pointer rests on it.
						if (p1 == m_LastTouchedPathPoint)
						{
							return;
						}
					}

					m_CurrentTouchedPathPoint = p1;


					if (m_LastTouchedPathPoint != null)
					{
						if (m_LastTouchedPathPoint.IsLink(m_CurrentTouchedPathPoint))
						{
							AddLineRenderer(transform, m_LastTouchedPathPoint.transform.position, m_CurrentTouchedPathPoint.transform.position);
							AudioManager.Instance.PlaySoundEffect("Level_Party/Bell", 1, 0);
							// Both directions are removed so the pair cannot be joined again from
							// either end.
							m_LastTouchedPathPoint.RemoveLink(m_CurrentTouchedPathPoint);
							m_CurrentTouchedPathPoint.RemoveLink(m_LastTouchedPathPoint);
							if (CheckPathPainIsFinish())
							{
								if (OnFinish != null)
									OnFinish();
							}
						}
					}
					// The current point becomes the start of the next segment even when no join
					// was made, so the stroke can continue from any point touched.
					m_LastTouchedPathPoint = m_CurrentTouchedPathPoint;

				}
			}
			else if (m_isDown && Input.GetMouseButtonUp(0))
			{
				m_isDown = false;
				m_CurrentTouchedPathPoint = null;
				m_LastTouchedPathPoint = null; 
			}
		}
	}

	private PathPoint CheckCollectPathPoint(Vector2 inputPos, LayerMask rayMask)
	{
		// A zero-length cast with zero direction acts as a point test at the pointer's world
		// position. The first hit that carries a PathPoint is returned.
		RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(inputPos), Vector2.zero, 0f, rayMask);
		if (hits != null && hits.Length > 0)
		{
			foreach (RaycastHit2D hit in hits)
			{
				PathPoint pp = hit.collider.transform.GetComponent<PathPoint>();
				if (pp != null)
					return pp;
			}
		}
		return null;
	}

	///<summary>检查线路图是否连接完成</summary>
	private bool CheckPathPainIsFinish()
	{
		// Returns true only when every point's list is empty, and an empty array also counts as
		// finished.
		foreach (var item in m_PathPointList)
		{
			if (!item.IsFinish())
			{
				return false;
			}
		}
		return true;
	}

	///<summary>添加Lin动画</summary>
	///<param name="startPos">添加动画的起始点</param>
	///<param name="endPos">添加动画的】终点</param>
	public void AddLineRenderer(Transform parent, Vector3 startPos, Vector3 endPos)
	{
		GameObject lineObj = new GameObject();
		GameObject flowObj = new GameObject();
		if (parent != null)
		{
			lineObj.transform.SetParent(parent);
			flowObj.transform.SetParent(parent);
			lineObj.transform.position = startPos;
			flowObj.transform.position = startPos;
		}
		lineObj.AddComponent<LineRenderer>();
		LineRenderer lr = lineObj.GetComponent<LineRenderer>();

		//贴图模式,渲染方式
		lr.material = m_LineMat;
		lr.textureMode = LineTextureMode.Stretch;
		lr.material.SetTextureScale("_MainTex", new Vector2(1.0f, 1.0f));
		lr.sortingLayerName = "UI";


		//设置起始位置和终点位置
		Vector3[] points = {startPos, startPos, };
		lr.positionCount = points.Length;
		lr.SetPositions(points);

		//线宽度
		lr.endWidth = 0.1f;
		lr.startWidth = 0.1f;

		StartCoroutine(LineMove(lr, flowObj, startPos, endPos));
	}

	///<summary>动画移动过程方法</summary>
	///<param name="lr">持有渲染线</param>
	///<param name="flowObj">动画的粒子对象</param>
	///<param name="startPos">添加动画的起始点</param>
	///<param name="endPos">添加动画的】终点</param>
	IEnumerator LineMove(LineRenderer lr, GameObject flowObj, Vector3 startPos, Vector3 endPos)
	{
		bool isMoving = true;
		Vector3[] positions = new Vector3[2];
		positions[0] = startPos;
		//动画粒子飘动到终点
		flowObj.transform.DOMove(endPos, 0.5f).OnComplete(() =>
		{
			isMoving = false;
		});

		// Each frame the second vertex follows the moving flow object. After the 0.5 s tween
		// completes, it is snapped exactly to endPos.
		while (isMoving)
		{
			//添加新节点坐标
			positions[1] = flowObj.transform.position;
			lr.SetPositions(positions);
			yield return null;
		}
		positions[1] = endPos;
		lr.SetPositions(positions);

	}

}
