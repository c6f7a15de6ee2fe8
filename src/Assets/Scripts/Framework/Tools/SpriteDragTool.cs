/*
 * Companion to a SpriteDrag that decorates a drag. On drag begin it records the target's current
 * sprite or material texture and swaps in the configured ones. It also enables the colliders and
 * starts effects and sounds. Each drag step clamps the target into dragZone and raises onDragMove
 * when the target moved more than moveDistance since the previous step. Drag end restores the
 * recorded visuals and undoes the rest.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class SpriteDragTool : MonoBehaviour {
	[HideInInspector]
	public SpriteDrag m_drag;

	public Sprite usedSprite;
	public Texture usedTexture;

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

	/// <summary>
	/// 拖动区域
	/// </summary>
	[Header("Drager Settting")]
	public Collider2D dragZone;

	/// <summary>
	/// The target position at the previous drag step, reset at drag begin.
	/// </summary>
	Vector2 m_dragPos;
	
	/// <summary>
	/// 记录拖拽时，拖拽物体的图片，不保存在图集中
	/// </summary>
	private Sprite m_defaultSprite;
	/// <summary>
	/// Recorded at every drag begin and restored at drag end.
	/// </summary>
	private Texture m_defaultTexture;

	private SpriteRenderer m_sr;
	private MeshRenderer m_mr;
	
	public Collider2D[] colliders;
	public UnityEvent onDragMove {
		get { return m_onDragMove; }
	}
	[SerializeField]
	protected UnityEvent m_onDragMove = new UnityEvent();
	public UnityEvent onDragStart {
		get { return m_onDragStart; }
	}
	[SerializeField]
	protected UnityEvent m_onDragStart = new UnityEvent();
	public UnityEvent onDragEnd {
		get { return m_onDragEnd; }
	}
	[SerializeField]
	protected UnityEvent m_onDragEnd = new UnityEvent();
    /// <summary>
    /// Measured per step in world units, because m_dragPos is updated on every call. With 0.02, a
    /// step from (0,0) to (0.015,0.015), about 0.021, fires onDragMove, while a step to
    /// (0.01,0.01), about 0.014, does not. Slow movement that stays under the threshold at every
    /// step therefore never fires the event.
    /// </summary>
    public float moveDistance = 0.02f;
    protected virtual void Start() {
		m_drag = GetComponent<SpriteDrag>();
		m_drag.OnBeginDragAction += OnBeginDragAction;
		m_drag.OnEndDragAction += OnEndDragAction;
		m_drag.OnDragAction += OnDragAction;
		if (colliders != null) {
			for (int i = 0; i < colliders.Length; i++) {
				var col = colliders[i];
				if (col) {
					col.enabled = false;
				}
			}
		}
	}

	protected virtual void OnDragAction(SpriteDrag drag) {
		if (dragZone) {
			// Clamps x and y into dragZone's world-space bounding box and leaves z unchanged; with
			// bounds from -2 to 2 on x, a target at x = 3 is moved to x = 2.
			var Pos = m_drag.dragTarget.position;
			var bounds = dragZone.bounds;
			Pos.x = Mathf.Clamp(Pos.x, bounds.min.x, bounds.max.x);
			Pos.y = Mathf.Clamp(Pos.y, bounds.min.y, bounds.max.y);
			m_drag.dragTarget.position = Pos;
		}

		Vector2 nowPos = m_drag.dragTarget.position;
		if (Vector2.Distance (nowPos, m_dragPos) > moveDistance) {
			m_onDragMove.Invoke();
		}
		m_dragPos = nowPos;
	}

	protected virtual void OnBeginDragAction(SpriteDrag drag)
	{

		m_sr = m_drag.dragTarget.GetComponent<SpriteRenderer> ();
		if (m_sr)
		{
			m_defaultSprite = m_sr.sprite;
		}

		m_mr = m_drag.dragTarget.GetComponent<MeshRenderer> ();
		if (m_mr)
		{
			// Renderer.material returns this renderer's own material instance, so the texture swap
			// affects only this renderer.
			m_defaultTexture = m_mr.material.mainTexture;
		}

		if (usedSprite && m_sr)
		{
			m_sr.sprite = usedSprite;
		}
		
		if (usedTexture && m_mr)
        {
            
			m_mr.material.mainTexture = usedTexture;
		}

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

		// Seeds the previous position so that the first drag step compares against the starting
		// point.
		m_dragPos = m_drag.dragTarget.position;
		if (colliders != null && colliders.Length > 0 && colliders != null) {
			for (int i = 0; i < colliders.Length; i++) {
				var col = colliders[i];
				if (col) {
					col.enabled = true;
				}
			}
		}
		m_onDragStart.Invoke();
	}

	protected virtual void OnEndDragAction(SpriteDrag drag)		
	{
		// Restores only when a swap was configured, using the sprite and texture recorded at the
		// latest drag begin.
		if (usedSprite && m_sr)
		{
			m_sr.sprite = m_defaultSprite;
		}
		
		if (usedTexture && m_mr)
		{
			m_mr.material.mainTexture = m_defaultTexture;
		}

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
		if (colliders != null && colliders.Length > 0 && colliders != null) {
			for (int i = 0; i < colliders.Length; i++) {
				var col = colliders[i];
				if (col) {
					col.enabled = false;
				}
			}
		}
		m_onDragEnd.Invoke();
	}

	private void OnDisable()
	{
		// Unlike the trigger tool, this runs the end path only while SpriteDrag reports an active
		// drag.
		if (m_drag && m_drag.isDragging)
			OnEndDragAction(null);
	}
}
