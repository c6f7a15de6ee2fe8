/*
 * Lets a sprite be dragged by the mouse or first touch, with all input polled in Update. While
 * idle, a press that is not over UGUI and whose first overlapped collider belongs to this object
 * or dragTarget starts a drag. While dragging, each frame moves dragTarget to the pointer until
 * the button is released. BeginDrag records the start z and the grab offset, and caches the
 * object's own colliders so that CheckHover ignores them. BackPosition tweens back to the local
 * position recorded in Start, and the next BeginDrag completes that tween first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 场景中精灵(SpriteRenderer + Collider2D)的拖动：按下时点中自己的碰撞体开始拖动，物体跟随手指移动。
/// 松手后不自动回位(贴纸留在原地)，需要回位时调用BackPosition。
/// 可发送hover消息给同一物体上的脚本(如SpriteCollisionTriggerTool)。
/// </summary>
public class SpriteDrag : MonoBehaviour {
	private const float BACK_DURATION = 0.3f;

	public Transform dragTarget;//被拖动的物体，为空时拖动自己
	public Transform triggerPos;//工具的触发点，为空时用dragTarget

	/// <summary>
	/// While dragging, false only stops Follow; m_isDragging stays true until release, so
	/// OnEndDragAction still fires.
	/// </summary>
	public bool canDrag = true;//为false时不能开始拖动，拖动中设为false立即停止跟随

	[Header("Hover")]
	public bool sendHoverEvent = false;
	/// <summary>
	/// Sent on every drag frame while any collider that is not our own lies under the trigger
	/// point, with those colliders as a Collider2D[].
	/// </summary>
	public string onHoverMethodName;
	/// <summary>
	/// Sent once, when the trigger point leaves every foreign collider after a hover.
	/// </summary>
	public string onHoverOutMethodName;

	[Header("Drag Setting")]
	public bool dragCheckUGUI = true;//在UI上按下时不拖动
	public float dragOffsetZ = 0f;//拖动中z的偏移(负数显示在前面)
	public bool isDragOriginPoint = false;//true：物体中心放在手指位置+dragOffset，false：保持按下时的抓取点
	public Vector2 dragOffset;
	/// <summary>
	/// Used only for the press test; CheckHover tests all layers.
	/// </summary>
	public int dragRayCastMask = Physics2D.DefaultRaycastLayers;//按下时检测的层

	public event Action<SpriteDrag> OnBeginDragAction;
	public event Action<SpriteDrag> OnDragAction;
	public event Action<SpriteDrag> OnEndDragAction;
	public event Action<SpriteDrag> OnTweenBackAction;

	private bool m_isDragging = false;
	public bool isDragging { get { return m_isDragging; } }
	/// <summary>
	/// True from BeginDrag until EndDrag or BackPosition, so a drag can stay held while the object
	/// no longer tracks the pointer.
	/// </summary>
	private bool m_isFollowing = false;
	private bool m_isHovering = false;
	/// <summary>
	/// Example: object at (2,1) pressed at (1.5,1) gives offset (0.5,0); when the pointer moves to
	/// (4,3), Follow places the object at (4.5,3).
	/// </summary>
	private Vector3 m_grabOffset;
	/// <summary>
	/// Follow and EndDrag both derive z from this, so dragOffsetZ never accumulates.
	/// </summary>
	private float m_startZ;
	private List<Collider2D> m_ownColliders = new List<Collider2D>();

	private Vector3 m_defaultPos;
	private Tween m_backTween;

	void Awake() {
		if (dragTarget == null) {
			dragTarget = transform;
		}
	}

	void Start() {
		m_defaultPos = dragTarget.localPosition;//回位的位置
	}

	void OnDisable() {
		//禁用/销毁时收不到松手，这里结束本次拖动(不回位)
		if (m_isDragging) {
			EndDrag();
		}
	}

	void Update() {
		if (m_isDragging) {
			if (!Input.GetMouseButton(0)) {
				EndDrag();
				return;
			}
			if (m_isFollowing && canDrag) {
				Follow();
			}
			return;
		}

		if (Input.GetMouseButtonDown(0) && canDrag) {
			if (dragCheckUGUI && EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) {
				return;
			}
			Collider2D[] hits = Physics2D.OverlapPointAll(PointerWorld(), dragRayCastMask);
			// Only the first collider returned is tested, so if another object's collider comes
			// first, no drag starts even when our own collider is also under the pointer.
			if (hits.Length > 0 && IsOwn(hits[0])) {
				BeginDrag();
			}
		}
	}

	private void BeginDrag() {
		if (m_backTween != null) {
			// Completing snaps the target to m_defaultPos before the start z and grab offset are
			// read from it.
			m_backTween.Kill(true);//完成上一次回位
			m_backTween = null;
		}
		m_startZ = dragTarget.position.z;
		m_grabOffset = dragTarget.position - PointerWorld();
		m_grabOffset.z = 0;

		m_ownColliders.Clear();
		m_ownColliders.AddRange(GetComponentsInChildren<Collider2D>(true));
		m_ownColliders.AddRange(dragTarget.GetComponentsInChildren<Collider2D>(true));

		Vector3 pos = dragTarget.position;
		pos.z = m_startZ + dragOffsetZ;
		dragTarget.position = pos;

		m_isHovering = false;
		m_isDragging = true;
		m_isFollowing = true;
		if (OnBeginDragAction != null) {
			OnBeginDragAction(this);
		}
	}

	private void Follow() {
		Vector3 world = PointerWorld();
		Vector3 pos = isDragOriginPoint ? world + (Vector3)dragOffset : world + m_grabOffset;
		pos.z = m_startZ + dragOffsetZ;
		dragTarget.position = pos;

		if (OnDragAction != null) {
			OnDragAction(this);
		}
		// Rechecked because an OnDragAction handler may have called BackPosition or cleared
		// canDrag.
		if (sendHoverEvent && m_isFollowing && canDrag) {
			CheckHover();
		}
	}

	private void EndDrag() {
		// The z offset is removed only if still following; after BackPosition, the tween's local
		// target decides z.
		bool following = m_isFollowing;
		m_isDragging = false;
		m_isFollowing = false;
		if (following) {
			Vector3 pos = dragTarget.position;
			pos.z = m_startZ;
			dragTarget.position = pos;
		}
		if (OnEndDragAction != null) {
			OnEndDragAction(this);
		}
	}

	/// <summary>
	/// 回到原来的位置(拖动中调用时停止跟随)
	/// </summary>
	public void BackPosition() {
		m_isFollowing = false;
		if (m_backTween != null) {
			// Killed without completing, so the earlier tween's OnComplete, and OnTweenBackAction,
			// does not run.
			m_backTween.Kill();
		}
		m_backTween = dragTarget.DOLocalMove(m_defaultPos, BACK_DURATION).OnComplete(() => {
			m_backTween = null;
			if (OnTweenBackAction != null) {
				OnTweenBackAction(this);
			}
		});
	}

	/// <summary>
	/// 立即放回原来的位置
	/// </summary>
	public void SetDefaultPosition() {
		if (m_backTween != null) {
			m_backTween.Kill(true);
			m_backTween = null;
		}
		dragTarget.localPosition = m_defaultPos;
	}

	private void CheckHover() {
		Vector3 tip = triggerPos ? triggerPos.position : dragTarget.position;
		List<Collider2D> hits = new List<Collider2D>();
		foreach (Collider2D c in Physics2D.OverlapPointAll(tip)) {
			if (!m_ownColliders.Contains(c)) {
				hits.Add(c);
			}
		}
		if (hits.Count > 0) {
			m_isHovering = true;
			if (!string.IsNullOrEmpty(onHoverMethodName)) {
				gameObject.SendMessage(onHoverMethodName, hits.ToArray(), SendMessageOptions.DontRequireReceiver);
			}
		} else if (m_isHovering) {
			m_isHovering = false;
			if (!string.IsNullOrEmpty(onHoverOutMethodName)) {
				gameObject.SendMessage(onHoverOutMethodName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private bool IsOwn(Collider2D col) {
		// IsChildOf is also true for the transform itself.
		return col.transform.IsChildOf(transform) || col.transform.IsChildOf(dragTarget);
	}

	private Vector3 PointerWorld() {
		Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		world.z = 0;
		return world;
	}
}
