/*
 * Companion to a SpriteDrag that makes the dragged sprite act as a trigger. Its colliders are
 * disabled at Start and enabled only while a drag is in progress. While dragging, the sprite is
 * swapped to usedSprite and the shadow is hidden; both are restored after the drag. SpriteDrag is
 * configured to call the hover methods by name, and onHover is raised when the first hovered
 * collider belongs to cols. Sounds, particles and tips are switched on and off around the drag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class SpriteCollisionTriggerTool : MonoBehaviour {
	public Sprite usedSprite;
	public GameObject shadow;

    /// <summary>
    /// Cleared on tween-back and on disable. With sendHoverOnce set, it blocks further hover
    /// handling until then.
    /// </summary>
    protected bool m_isSendedHover;

    private Collider2D m_hoverCollider2D;
    public Collider2D hoverCollider2D {
        get { return m_hoverCollider2D; }
    }

    /// <summary>
    /// Hover fires only for these colliders, and they are enabled only during a drag.
    /// </summary>
    public Collider2D[] cols;

    [HideInInspector]
    public SpriteDrag m_drag;

    /// <summary>
    /// Hover检测回调只发送一次
    /// </summary>
    public bool sendHoverOnce;


    public UnityEvent onHover {
        get { return m_onHover; }
    }

    [SerializeField]
    protected UnityEvent m_onHover = new UnityEvent();
    public UnityEvent onBeginDrag
    {
        get { return m_onBeginDrag; }
    }

    [SerializeField]
    protected UnityEvent m_onBeginDrag = new UnityEvent();

    public UnityEvent onEndDrag
    {
        get { return m_onEndDrag; }
    }


    [SerializeField]
    protected UnityEvent m_onEndDrag = new UnityEvent();

    protected SpriteRenderer m_render;
    protected Sprite m_default;

    public Sprite defaultSprite {
        get { return m_default; }
    }


    /// <summary>
    /// 开始拖动的音效
    /// </summary>
    public string beginDragSoundPath;
    /// <summary>
    /// 拖动中的音效
    /// </summary>
    public string draggingSoundPath;
    /// <summary>
    /// 触发Hover的音效
    /// </summary>
    public string hoverSoundPath;

    /// <summary>
    /// 开始拖动的提示音效
    /// </summary>
    public string startDragSoundTipPath;

    /// <summary>
    /// 拖动时候的粒子
    /// </summary>
    public ParticleSystem dragingParticle;

    /// <summary>
    /// 拖动提示
    /// </summary>
    public Transform tips;

    /// <summary>
    /// 拖动中的提示
    /// </summary>
    public Transform draggingTips;
    protected virtual void Start() {
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].enabled = false;
        }

        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        m_drag.sendHoverEvent = true;
        // These strings must keep matching the hover method names below for hover handling to run.
        m_drag.onHoverMethodName = "OnToolHover";
        m_drag.onHoverOutMethodName = "OnToolHoverOut";

        m_drag.OnTweenBackAction += OnTweenBackAction;
        
        // Falls back to this object's transform. The renderer is looked up on the drag target, and
        // its sprite is captured once as the default.
        if (m_drag.dragTarget == null)
        {
            m_drag.dragTarget = m_drag.transform;
        }
        m_render = m_drag.dragTarget.GetComponent<SpriteRenderer>();
        if(m_render)
        {
            m_default = m_render.sprite;
        }
    }

    /// <summary>
    /// Shows the shadow again after the tween back and clears the hover flag, so the next drag can
    /// hover again.
    /// </summary>
    protected virtual void OnTweenBackAction(SpriteDrag obj)
    {
        if(draggingTips)
        {
            draggingTips.gameObject.SetActive(false);
        }

        if(shadow)
        {
            shadow.SetActive(true);
        }
        m_isSendedHover = false;
    }

    /// <summary>
    /// Does nothing; hover handling is done only by the Collider2D[] overload.
    /// </summary>
    protected virtual void OnToolHover(GameObject target)
    {

    }

    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        if (sendHoverOnce && m_isSendedHover)
        {
            return;
        }

        // Only the first hovered collider is checked, matched by GameObject against each entry in
        // cols.
        var col = hoverObjs[0];
        
        for (int i = 0; i < cols.Length; i++)
        {
            var temp = cols[i];

            if (temp && temp.gameObject == col.gameObject)
            {
                if(!string.IsNullOrEmpty(hoverSoundPath)) {
                    // With sendHoverOnce the hover sound plays as a one-shot effect; otherwise it
                    // plays through PlayMusic and is stopped by path on hover-out or drag end.
                    if (sendHoverOnce) {
                        AudioManager.Instance.PlaySoundEffect(hoverSoundPath);
                    } else {
                        AudioManager.Instance.PlayMusic(hoverSoundPath);
                    }
                }
                m_hoverCollider2D = col;
                m_onHover.Invoke();
                m_isSendedHover = true;
                break;
            }
        }
    }

    protected virtual void OnToolHoverOut()
    {
        if (!string.IsNullOrEmpty(hoverSoundPath)) {
            AudioManager.Instance.StopMusicByPath(hoverSoundPath);
        }
        m_hoverCollider2D = null;
    }

    protected virtual void OnBeginDragAction(SpriteDrag drag)
    {

        if(dragingParticle) {
            dragingParticle.Play();
        }

        if(draggingTips) {
            draggingTips.gameObject.SetActive(true);
        }

        if (tips) {
            tips.gameObject.SetActive(false);
        }

        if(!string.IsNullOrEmpty(beginDragSoundPath)) {
            AudioManager.Instance.PlaySoundEffect(beginDragSoundPath);
        }

        if(!string.IsNullOrEmpty(draggingSoundPath)) {
            AudioManager.Instance.PlayMusic(draggingSoundPath);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath)) {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false);
        }
        
        // Colliders are live only during the drag, so hovers cannot fire while the tool is at
        // rest.
        for (int i = 0; i < cols.Length; i++)
        {
            var temp = cols[i];

            if (temp)
            {
                temp.enabled = true;
            }
        }

        if(shadow)
        {
            shadow.SetActive(false);
        }

        if(m_render)
        {
            // The sprite is swapped only when both a renderer and usedSprite exist.
            if(usedSprite)
                m_render.sprite = usedSprite;
        }
        m_onBeginDrag.Invoke();
    }

    protected virtual void OnEndDragAction(SpriteDrag drag)
    {
        if (dragingParticle) {
            dragingParticle.Stop();
        }
        if (draggingTips) {
            draggingTips.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty(hoverSoundPath)) {
            AudioManager.Instance.StopMusicByPath(hoverSoundPath);
        }
        if (!string.IsNullOrEmpty(draggingSoundPath)) {
            AudioManager.Instance.StopMusicByPath(draggingSoundPath);
        }
        for (int i = 0; i < cols.Length; i++) {
            var temp = cols[i];
            if (temp) {
                temp.enabled = false;
            }
        }

        // Clears the hover collider and stops the hover sound even if SpriteDrag never sent a
        // hover-out.
        OnToolHoverOut();

        if (m_render)
        {
            if(m_default)
                m_render.sprite = m_default;
        }

        m_hoverCollider2D = null;
        m_onEndDrag.Invoke();
    }

    private void OnDisable()
    {
        m_isSendedHover = false;
        // Runs the full end path with a null drag, which this class never reads, so effects,
        // sounds and colliders are shut off on disable.
        OnEndDragAction(null);
    }
}
