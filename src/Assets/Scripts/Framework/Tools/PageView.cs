/*
 * Drags a row of pages horizontally and snaps to a page when released. While dragging, content
 * follows the pointer's horizontal movement since the drag began. On release, the offset is
 * rounded to a page index, which GotoPage clamps and tweens to.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// 分页工具栏：左右拖动内容，松手后吸附到最近的一页。
/// content的每个子节点是一页，第n页时content.anchoredPosition.x = -n * pageWidth。
/// 工具(BaseTool)把自己收到的拖动事件转给这里。
/// </summary>
public class PageView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private const float TWEEN_TIME = 0.3f;//翻页动画时间

    public RectTransform content;//所有页的父节点
    public float pageWidth = 1136f;//一页的宽度(像素)

    [HideInInspector]
    public int currentPage = 0;

    private float m_startContentX;
    private float m_startPointerX;

    public void GotoPage(int page)
    {
        // The page is clamped to 0..childCount-1. With no children the result is 0.
        currentPage = Mathf.Max(0, Mathf.Min(page, content.childCount - 1));
        content.DOKill();
        content.DOAnchorPosX(-currentPage * pageWidth, TWEEN_TIME);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        content.DOKill();
        m_startContentX = content.anchoredPosition.x;
        m_startPointerX = eventData.position.x;
    }

    public void OnDrag(PointerEventData eventData)
    {
        //UI单位与屏幕像素1:1
        Vector2 pos = content.anchoredPosition;
        pos.x = m_startContentX + eventData.position.x - m_startPointerX;
        content.anchoredPosition = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // For example, with pageWidth 1136 and x = -1700, 1700/1136 ≈ 1.50 rounds to page 1.
        GotoPage((int)System.Math.Round(-content.anchoredPosition.x / pageWidth));
    }
}
