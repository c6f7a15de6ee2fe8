/*
 * Lets a tool be dragged across the screen, then returns it to where it was. At drag start it
 * records the target's parent, sibling index and local transform, reparents the target under the
 * object tagged Canvas, and stores the offset between the target and the press point. Each drag
 * event moves the target to the pointer plus that offset and can probe a circle at the trigger
 * point for hover messages. On release, if the target is still following, it reparents back and
 * tweens to the recorded pose. Listeners can veto a drag start and observe each phase through
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// UGUI拖动：按住工具拖到场景中，松手后飞回原位。
/// 拖动时dragTarget放到Canvas最上层，可发送hover消息给同一物体上的脚本(如CollisionTriggerTool)。
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private const float BACK_DURATION = 0.3f;

    public Transform dragTarget;//被拖动的物体，为空时拖动自己
    public Transform triggerPos;//工具的触发点，为空时用dragTarget
    public float triggerRadius = 0.2f;//触发点检测半径(世界单位)

    [Header("Hover")]
    public bool sendHoverEvent = false;
    public string onHoverMethodName;
    public string onHoverOutMethodName;

    [HideInInspector]
    public Transform prevParent;//拖动前的父节点

    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenStartAction;
    public event Action<UGUIDrag> OnTweenOverAction;
    /// <summary>
    /// Every registered check runs in order, and the first false cancels the drag start.
    /// </summary>
    public event Func<PointerEventData, bool> DragValidCheckEvent;

    private bool m_canDrag = true;
    public bool canDrag
    {
        get { return m_canDrag; }
        set
        {
            m_canDrag = value;
            // Setting this false mid-drag stops following and makes OnEndDrag skip the return
            // tween. m_isDragging stays true until the drag ends.
            if (!value)
            {
                //拖动中禁止：立即停止跟随，松手时不再回位
                m_isFollowing = false;
            }
        }
    }

    private bool m_isDragging = false;
    public bool isDragging { get { return m_isDragging; } }

    //dragTarget相对触发点的偏移：DOMove(目标 + 偏移) 让触发点落在目标上
    public Vector3 orginToTriggerOffset
    {
        get
        {
            if (triggerPos == null)
            {
                return Vector3.zero;
            }
            // For example, a target at (1, 0) with a trigger at (1.5, 0.5) gives (-0.5, -0.5).
            // Moving to a goal plus this offset puts the trigger on the goal.
            return dragTarget.position - triggerPos.position;
        }
    }

    private bool m_isFollowing = false;
    private bool m_isHovering = false;
    /// <summary>
    /// This is the world offset from the press point to the target, so the target keeps its grab
    /// point instead of jumping onto the pointer.
    /// </summary>
    private Vector3 m_grabOffset;
    /// <summary>
    /// Colliders belonging to this tool, which CheckHover ignores.
    /// </summary>
    private List<Collider2D> m_ownColliders = new List<Collider2D>();

    private Vector3 m_defaultPos;
    private Vector3 m_defaultRotation;
    private Vector3 m_defaultScale;
    private int m_defaultSiblingIndex;
    private Tween m_backMoveTween;
    private Tween m_backRotateTween;
    private Tween m_backScaleTween;

    void Awake()
    {
        // Other members dereference dragTarget without null checks, so it is defaulted here before
        // they run.
        if (dragTarget == null)
        {
            dragTarget = transform;
        }
    }

    void Start()
    {
        // The first record of the resting pose. It is taken again at each drag start.
        RecordDefault();
    }

    void OnDisable()
    {
        //禁用/销毁时收不到松手事件，这里结束本次拖动(不回位)
        if (m_isDragging)
        {
            m_isDragging = false;
            m_isFollowing = false;
            if (OnEndDragAction != null)
            {
                // Listeners receive null event data in this case.
                OnEndDragAction(this, null);
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!enabled || !m_canDrag || m_isDragging)
        {
            return;
        }
        if (DragValidCheckEvent != null)
        {
            // Each delegate in the invocation list is called separately, because invoking a
            // multicast Func directly returns only the last result.
            foreach (Func<PointerEventData, bool> check in DragValidCheckEvent.GetInvocationList())
            {
                if (!check(eventData))
                {
                    return;
                }
            }
        }

        // Any return tween still running is completed first, so the defaults come from the rest
        // pose and not from mid-flight.
        CompleteBackTween();
        RecordDefault();

        //放到Canvas最上层，显示在工具栏上面
        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        if (canvas != null)
        {
            dragTarget.SetParent(canvas.transform);
            dragTarget.SetAsLastSibling();
        }

        // This uses pressPosition, where the pointer went down, rather than the current position.
        m_grabOffset = dragTarget.position - ScreenToWorld(eventData.pressPosition);//保持按下时的抓取点
        m_ownColliders.Clear();
        m_ownColliders.AddRange(GetComponentsInChildren<Collider2D>(true));
        // Colliders are collected from both objects, inactive ones included, because dragTarget
        // may be a different object from this one.
        m_ownColliders.AddRange(dragTarget.GetComponentsInChildren<Collider2D>(true));
        m_isHovering = false;
        m_isDragging = true;
        m_isFollowing = true;

        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_isDragging || !m_isFollowing)
        {
            return;
        }
        Vector3 pos = ScreenToWorld(eventData.position) + m_grabOffset;
        // The target's own z is kept, because ScreenToWorld zeroes z.
        pos.z = dragTarget.position.z;
        dragTarget.position = pos;

        if (OnDragAction != null)
        {
            OnDragAction(this, eventData);
        }
        if (sendHoverEvent && m_isFollowing)
        {
            CheckHover();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_isDragging)
        {
            return;
        }
        // This is read before it is cleared: a drag that lost following through canDrag = false
        // ends without returning.
        bool back = m_isFollowing;
        m_isDragging = false;
        m_isFollowing = false;
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
        if (back)
        {
            BackPosition();
        }
    }

    /// <summary>
    /// 回到拖动前的位置，duration小于0时用默认时间
    /// </summary>
    public void BackPosition(float duration = -1)
    {
        m_isFollowing = false;
        if (duration < 0)
        {
            duration = BACK_DURATION;
        }
        if (OnTweenStartAction != null)
        {
            OnTweenStartAction(this);
        }
        // The target is reparented before the tweens start, because the local targets are relative
        // to prevParent.
        dragTarget.DOKill();//停掉dragTarget上别的动画(包括上一次回位)
        RestoreParent();
        m_backRotateTween = dragTarget.DOLocalRotate(m_defaultRotation, duration);
        m_backScaleTween = dragTarget.DOScale(m_defaultScale, duration);
        // Only the move tween has a completion callback. The rotation and scale tweens share its
        // duration and are killed there.
        m_backMoveTween = dragTarget.DOLocalMove(m_defaultPos, duration).OnComplete(OnBackTweenOver);
    }

    public void SetDefaultPosition()
    {
        CompleteBackTween();
        RestoreParent();
        dragTarget.localPosition = m_defaultPos;
    }

    public void SetDefaultRotation()
    {
        CompleteBackTween();
        RestoreParent();
        dragTarget.localEulerAngles = m_defaultRotation;
    }

    public void SetDefaultScale()
    {
        CompleteBackTween();
        RestoreParent();
        dragTarget.localScale = m_defaultScale;
    }

    private void OnBackTweenOver()
    {
        m_backMoveTween = null;
        m_backRotateTween.Kill();
        m_backScaleTween.Kill();
        m_backRotateTween = null;
        m_backScaleTween = null;
        // After the tweens are killed, all three values are set exactly to the recorded pose.
        dragTarget.localPosition = m_defaultPos;
        dragTarget.localEulerAngles = m_defaultRotation;
        dragTarget.localScale = m_defaultScale;
        if (OnTweenOverAction != null)
        {
            OnTweenOverAction(this);
        }
    }

    private void CompleteBackTween()
    {
        if (m_backMoveTween != null)
        {
            m_backMoveTween.Kill(true);//完成并触发OnBackTweenOver
            m_backMoveTween = null;
        }
    }

    private void RecordDefault()
    {
        // The recorded values are local, so they only make sense under prevParent.
        prevParent = dragTarget.parent;
        m_defaultSiblingIndex = dragTarget.GetSiblingIndex();
        m_defaultPos = dragTarget.localPosition;
        m_defaultRotation = dragTarget.localEulerAngles;
        m_defaultScale = dragTarget.localScale;
    }

    private void RestoreParent()
    {
        // The sibling index is restored only when the parent actually changes.
        if (dragTarget.parent != prevParent)
        {
            dragTarget.SetParent(prevParent);
            dragTarget.SetSiblingIndex(m_defaultSiblingIndex);
        }
    }

    private void CheckHover()
    {
        Vector3 tip = triggerPos != null ? triggerPos.position : dragTarget.position;
        List<Collider2D> hits = new List<Collider2D>();
        // Uses 2D physics colliders only. Hits that belong to this tool are dropped.
        foreach (Collider2D c in Physics2D.OverlapCircleAll(tip, triggerRadius))
        {
            if (!m_ownColliders.Contains(c))
            {
                hits.Add(c);
            }
        }
        if (hits.Count > 0)
        {
            m_isHovering = true;
            if (!string.IsNullOrEmpty(onHoverMethodName))
            {
                // Hover is sent on every drag event while something is under the tip, not only on
                // entering.
                gameObject.SendMessage(onHoverMethodName, hits.ToArray(), SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (m_isHovering)
        {
            // Hover-out is sent once, on the change from hovering to not hovering.
            m_isHovering = false;
            if (!string.IsNullOrEmpty(onHoverOutMethodName))
            {
                gameObject.SendMessage(onHoverOutMethodName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private Vector3 ScreenToWorld(Vector2 screenPos)
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
        // z is forced to 0, so grab offsets and positions stay in the z = 0 plane.
        world.z = 0;
        return world;
    }
}
