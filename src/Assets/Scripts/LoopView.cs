/*
 * Runs a horizontal carousel whose items are the children of Content, kept in left-to-right order
 * by sibling index. Dragging shifts every item by the pointer delta and moves whichever item
 * passes an edge to the other end, so the row loops endlessly. After a drag, Update snaps the
 * items toward slot boundaries. OnClickPositionCheck slides a tapped item one slot with SmoothDamp
 * while dragging and item buttons are locked. Start plays a short intro slide before enabling the
 * items.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoopView : MonoBehaviour,IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public string DragSound;

    public float FixMoveSpeed = 10f; //吸附移动的速度

    public bool CanDrag = true;      //是否可以移动

    public Transform Content;        //内容

    public float ItemWidth;          //物体宽度

    public float ItemSpace;          //物体间距

    [HideInInspector]
    public Transform CurrentItem;    //当前物体

    /// <summary>
    /// Pointer position at the last drag event, so each OnDrag applies only the change since then.
    /// </summary>
    private Vector2 DragStart;              //拖拽的起始位置

    private float fixDis;            //吸附的距离 

    private bool IsNeedFix;          //是否需要吸附

    private bool IsClickMove;        //是否需要点击吸附移动

    private int MoveDirect = 1;      //吸附的方向，1正向

    private float smoothTime = 0.3f; //平滑的时间

    private float smoothVelocity;    //平滑变化量

    private float currentValue;      //当前数值

    private float lastValue;         //上一次数值

        public GameObject Tips;

    /// <summary>
    /// 拖拽结束时设置固定点
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!CanDrag)
        {
            return;
        }
        // Measures how far the first item is from a slot edge. With width 200 and space 20, an
        // item at x = -250 gives 250 % 200 - 20 = 30. Only the sign is kept here, so the snap
        // starts as a unit step, and CheckPos replaces it with the real distance on the next
        // Update.
        Transform firstItem = Content.GetChild(0);
        float disX = Mathf.Abs(firstItem.localPosition.x) % ItemWidth - ItemSpace;
        //当超过半个的时候吸附相反方向
        if (disX > ItemWidth / 2)
        {
            disX = ItemWidth - disX;
        }
        fixDis = disX;
        if (Mathf.Abs(fixDis) > 0.1)
        {
            IsNeedFix = true;
        }
        fixDis = fixDis / (Mathf.Abs(fixDis));
    }


    /// <summary>
    /// 检查偏移量
    /// </summary>
    void CheckPos()
    {
        // Same measure as OnEndDrag, but past half a width the distance turns negative and items
        // move the other way. Snapping stops once the distance is 0.1 or less.
        Transform firstItem = Content.GetChild(0);
        float disX = Mathf.Abs(firstItem.localPosition.x) % ItemWidth - ItemSpace;
        //当超过半个的时候吸附相反方向
        if (disX > ItemWidth / 2)
        {
            disX = -(ItemWidth - disX);
        }

        fixDis = disX;
        if (Mathf.Abs(fixDis) > 0.1)
        {
            IsNeedFix = true;
        }
        else
        {
            IsNeedFix = false;
        }
    }

    /// <summary>
    /// 拖拽复位
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        if (!CanDrag)
        {
            return;
        }
        float delX = eventData.position.x - DragStart.x;

        // Items move before recycling is checked, so an item that crossed an edge during this
        // event wraps at once.
        RefresItemPos(delX);
        //判断正反向
        if (delX < 0)
        {
            CheckFirstItem();
        }
        else
        {
            CheckLastItem();
        }
        DragStart = eventData.position;
        // The drag sound is played through the music channel on every drag event.
        AudioManager.Instance.PlayMusic(DragSound, 1, false, false);

    }

    /// <summary>
    /// 检查第一个物体
    /// </summary>
    void CheckFirstItem()
    {
        // When the first item passes 1.5 widths left of zero (below -300 for width 200), it is
        // placed one slot after the last item.
        Transform firstItem = Content.transform.GetChild(0);
        //1.5个物体偏移后置为最后
        if (firstItem.localPosition.x < -(ItemWidth * 2 - ItemWidth / 2))
        {

            Vector3 targetPos = firstItem.localPosition;

            targetPos.x = Content.transform.GetChild(Content.childCount - 1).localPosition.x + ItemSpace + ItemWidth;
            firstItem.localPosition = targetPos; //放置到最后
            firstItem.SetAsLastSibling();
        }
    }

    /// <summary>
    /// 检查最后一个物体
    /// </summary>
    void CheckLastItem()
    {
        Transform lastItem = Content.transform.GetChild(Content.childCount - 1);
        // When the last item passes 4.5 widths (900 for width 200), it is placed one slot before
        // the first.
        if (lastItem.localPosition.x > (ItemWidth * 4 + ItemWidth / 2))
        {
            Vector3 targetPos = lastItem.localPosition;
            targetPos.x = Content.transform.GetChild(0).localPosition.x - ItemSpace - ItemWidth;
            lastItem.localPosition = targetPos;
            //放置到最前面
            lastItem.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// 物体位置刷新
    /// </summary>
    /// <param name="delx"></param>
    void RefresItemPos(float delx)
    {
        for (int i = 0; i < Content.childCount; i++)
        {
            Transform item = Content.transform.GetChild(i);
            Vector3 targetPos = item.localPosition;
            targetPos.x += delx; //设置偏移
            item.localPosition = targetPos;
        }
    }

    /// <summary>
    /// 拖拽开始
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Tips hide on any drag attempt, even while dragging is locked.
        Tips.SetActive(false);
        if (!CanDrag)
        {
            return;
        }
        DragStart = eventData.position;
    }

    /// <summary>
    /// Each child is expected to hold a ToolIconButton somewhere below it.
    /// </summary>
    public void EnableItem(bool enable)
    {
        for (int i = 0; i < Content.childCount; i++)
        {
            var item = Content.GetChild(i).GetComponentInChildren<ToolIconButton>();

            item.enabled = enable;
        }
    }

    /// <summary>
    /// The center slot is at x = width + space, and a tap within 5 units of it returns true.
    /// Otherwise dragging and item buttons are locked. The direction is +1 if the item is left of
    /// the slot and -1 if it is right, and Update carries out the move.
    /// </summary>
    public bool OnClickPositionCheck(Transform trans)
    {
        if (Mathf.Abs(trans.localPosition.x - ItemWidth - ItemSpace) < 5)
        {
            return true;
        }
        EnableItem(false);
        CanDrag = false;
        if (trans.localPosition.x < ItemWidth + ItemSpace)
        {
            MoveDirect = 1;
        }
        else
        {
            MoveDirect = -1;
        }
        IsClickMove = true;
        return false;
    }
    void Start()
    {
        EnableItem(false);
        StartCoroutine(PlayItemMoveDelay());

        // Child 1 is taken as the current item at start.
        CurrentItem = Content.GetChild(1);
    }

    IEnumerator PlayItemMoveDelay()
    {
        yield return new WaitForSeconds(1);
        Vector3 pos = Content.localPosition;
        Content.localPosition = pos;
        // Intro slide: Content goes to -550 and back to 0, then the tips show and the items are
        // enabled.
        Content.DOLocalMoveX(-550, 1.5f).SetEase(Ease.OutBack); ;
        yield return new WaitForSeconds(1f);
        Content.DOKill();
        Content.DOLocalMoveX( 0, 1.5f).SetEase(Ease.OutBack).OnComplete(()=> {
            Tips.gameObject.SetActive(true);
                        EnableItem(true);

                    });
    }

    void Update()
    {
        if (IsNeedFix)
        {
            // Each frame moves items by deltaTime × FixMoveSpeed × fixDis, so the step shrinks as
            // the remaining distance shrinks.
            float disX = Time.deltaTime * FixMoveSpeed * fixDis;
            for (int i = 0; i < Content.childCount; i++)
            {
                Transform item = Content.transform.GetChild(i);
                Vector3 targetPos = item.localPosition;
                targetPos.x += disX;   //设置偏移
                item.localPosition = targetPos;
            }
            CheckPos();
        }

        //点击吸附
        if (IsClickMove)
        {
            // currentValue eases from 0 toward one slot width, and only its change since last
            // frame is applied, so the shifts add up to one slot. Within 1 unit the move ends,
            // controls unlock and CheckPos snaps the remainder.
            currentValue = Mathf.SmoothDamp(currentValue, (ItemWidth + ItemSpace), ref smoothVelocity, smoothTime);

            float disX = MoveDirect * (currentValue - lastValue);

            if (Mathf.Abs(currentValue - ItemSpace - ItemWidth) < 1)
            {
                IsClickMove = false;
                currentValue = 0;
                lastValue = 0;
                EnableItem(true);
                CanDrag = true;
                CheckPos();
            }

            for (int i = 0; i < Content.childCount; i++)
            {
                Transform item = Content.GetChild(i);

                Vector3 targetPos = item.localPosition;
                targetPos.x += disX; //设置偏移
                item.localPosition = targetPos;
            }

            lastValue = currentValue;

            //检查物体
            if (MoveDirect > 0)
            {
                // Moving right can push the last item past its edge; moving left, the first.
                CheckLastItem();
            }
            else
            {
                CheckFirstItem();
            }
        }
    }
}
