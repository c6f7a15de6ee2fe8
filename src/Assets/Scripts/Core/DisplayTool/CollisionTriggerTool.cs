/*
 * A draggable tool that enables a set of 2D colliders only while it is being dragged and reacts
 * when the drag reports hovering over one of them. Start wires the UGUIDrag's hover callbacks and
 * disables every listed collider. OnDragToolBegin enables them and resets the hover count, and
 * OnDragToolEnd disables them, stops the particles and fires m_OnToolEnd. While dragging,
 * OnToolHover checks whether any hovered collider is one of this tool's colliders; on a match it
 * records that collider, starts the hover particle and a hover sound, and fires
 * onHoverCollisionsEvt. OnToolHoverOut stops the sound and the particle. The collider list comes
 * from the inspector, from collidersContainer in Start, or from SetCollider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CollisionTriggerTool : BaseTool
{
    [Header("Collision Trigger Tool")]
    public bool sendHoverEvtOnce = false;//hover后是否只发一次hover事件

    public Collider2D[] colliders;
    public Transform collidersContainer;
    public ParticleSystem dragingParticle;
    public ParticleSystem hoverParticle;
    /// <summary>
    /// Counts hover calls that matched a collider since the last drag begin or ResetStatus; with
    /// sendHoverEvtOnce, any value above zero makes OnToolHover return early.
    /// </summary>
    protected int m_sendCount = 0;
    private Collider2D m_currentCollider;
    public Collider2D currentCollider {
        get { return m_currentCollider; }
    }

    [SerializeField]//序列化 unityEvent可以赋值
    protected UnityEvent m_onHoverCollisions = new UnityEvent();
    public UnityEvent onHoverCollisionsEvt
    {
        get { return m_onHoverCollisions; }
    }

    #region define methods
	protected override void Start () {
        base.Start();
        // The drag component is given the names of the hover handlers below, so these strings and
        // the method names must stay in step.
        if (m_drag)
        {
            m_drag.sendHoverEvent = true;
            m_drag.onHoverMethodName = "OnToolHover";
            m_drag.onHoverOutMethodName = "OnToolHoverOut";
        }
        // When a container is set, its child colliders replace whatever array was assigned in the
        // inspector.
        if(collidersContainer != null)
        {
            colliders = collidersContainer.GetComponentsInChildren<Collider2D>();
        }
        //所有碰撞默认关闭
        if (colliders != null)
        {
            foreach (var item in colliders)
            {
                if (item)
                {
                    item.enabled = false;
                }
            }
        }
    }

    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        if(sendHoverEvtOnce && m_sendCount > 0)
        {
            return;
        }
        if(colliders != null && colliders.Length > 0)
        {
            bool isHoverColl = false;
            // m_currentCollider takes the first match in hoverObjs order; for example, if
            // hoverObjs is [A, B] and both are listed, A is kept. The coll check also skips
            // colliders that have been destroyed.
            foreach (var hoverObj in hoverObjs)
            {
                foreach (var coll in colliders)
                {
                    if(hoverObj == coll && coll)
                    {
                        if (!isHoverColl)
                        {
                            m_currentCollider = hoverObj;
                        }
                        isHoverColl = true;
                    }
                }
            }
            if (isHoverColl)//碰撞的到
            {
                if (hoverParticle && !hoverParticle.isPlaying)
                    hoverParticle.Play();
                // Increases once per matching hover call, not once per matching collider.
                ++m_sendCount;
                //hover音效
                if (m_hoverSoundId == null)
                {
                    if (hoverSound)
                    {
                        m_hoverSoundId = AudioManager.Instance.PlayMusic(hoverSound, 1.0f, true, false);
                    }
                    else if (!string.IsNullOrEmpty(hoverSoundPath))
                    {
                        m_hoverSoundId = AudioManager.Instance.PlayMusic(hoverSoundPath, 1.0f, true, false);
                    }
                }
                // Fires on every matching hover call unless sendHoverEvtOnce stops the calls after
                // the first one.
                m_onHoverCollisions.Invoke();
            }
        }
    }
    //hover后也会停止hoversound
    public void StopHoversound() {
        if (!string.IsNullOrEmpty(m_hoverSoundId))
        {
            // Clearing the id lets the next matching hover start the sound again.
            AudioManager.Instance.StopMusicByGUID(m_hoverSoundId);
            m_hoverSoundId = null;
        }
    }
    protected virtual void OnToolHoverOut()
    {
        //hover音效停止
        StopHoversound();
        if (hoverParticle)
            hoverParticle.Stop();
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (colliders != null && colliders.Length > 0 && colliders != null)
        {
            foreach(var item in colliders)
            {
                if (item)
                {
                    item.enabled = true;
                }
            }
        }
        
        if (dragingParticle)
            dragingParticle.Play();
        // The reset gives each drag a fresh chance at the one-time hover event.
        m_sendCount = 0;
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        if (colliders != null && colliders.Length > 0 && colliders != null)
        {
            foreach (var item in colliders)
            {
                if (item)
                {
                    item.enabled = false;
                }
            }
        }
        if (dragingParticle)
            dragingParticle.Stop();
        if(hoverParticle && hoverParticle.isPlaying)
            hoverParticle.Stop();
        // Also runs from OnDisable, where drag and eventData are both null.
        m_OnToolEnd.Invoke();
    }
    #endregion

    #region implemented methods
    public override void ResetStatus() {
        // With keepStatus set, the colliders keep their current enabled state and only the hover
        // count is reset.
        if (!keepStatus)
        {
            foreach (var item in colliders) {
                if (item) {
                    item.enabled = false;
                }
            }
        }
        m_sendCount = 0;
    }

    void OnDisable()
    {
        // Disabling the object runs the same cleanup as ending a drag, passing nulls for drag and
        // eventData.
        OnDragToolEnd(null, null);
    }

    public override void InitStatus() {
    }
    #endregion

    /// <summary>
    /// 设置碰撞持有者 未激活时碰撞关闭
    /// </summary>
    /// <param name="colliderOwner"></param>
    public void SetCollider(Transform colliderOwner) {
        // A null owner keeps the existing array, but its colliders are still disabled.
        if (colliderOwner != null)
        {
            colliders = colliderOwner.GetComponentsInChildren<Collider2D>();
        }
        //所有碰撞默认关闭
        if (colliders != null)
        {
            foreach (var item in colliders)
            {
                if (item)
                {
                    item.enabled = false;
                }
            }
        }
    }
    /// <summary>
    /// Restores m_tool_default_sprite on the SpriteRenderer or the Image, depending on
    /// UseSpriteRender; the Image path also resizes to the sprite's native size.
    /// </summary>
    public void SetDefauleSprite() {
        if (UseSpriteRender)
        {
            tool_default_SpriteRender.sprite = m_tool_default_sprite;
        }
        else {
            tool_default_Image.sprite = m_tool_default_sprite;
            tool_default_Image.SetNativeSize();
        }
    }
}
