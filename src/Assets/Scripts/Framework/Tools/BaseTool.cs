/*
 * Turns a UI element into a tool the player can tap or drag out, working with a UGUIDrag on the
 * same object and a PageView scroller found among its parents. Start caches the visual's default
 * pose, sprite and enabled state, subscribes to UGUIDrag's callbacks, and locks the tool through
 * UnlockManager when lockType is set. A drag runs begin (swap sprite, show tips, start sounds),
 * end (stop looping sounds, snap the page back) and tween-over (restore the cached sprite and
 * visibility). The flags m_isDown and m_isDragTool link Unity's pointer handlers to those
 * callbacks: they decide whether motion scrolls the PageView and whether the tool accepts
 * raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;


/// <summary>
/// Because of ICanvasRaycastFilter, the tool stops catching raycasts whenever m_isDragTool is true
/// (see IsRaycastLocationValid).
/// </summary>
public class BaseTool : MonoBehaviour, IDragHandler,IPointerClickHandler,IEndDragHandler,IBeginDragHandler,ICanvasRaycastFilter
{
    /// <summary>
    /// Start runs the lock check only when this is not None; a click on a locked tool opens the
    /// video popup for Video and the IAP popup for Iap.
    /// </summary>
    public  enum  LockType
    {
        None = 0,
        Iap = 1,
        Video = 2
    };

    public static BaseTool currentTool;
    public bool keepStatus = false;

    /// <summary>
    /// If left empty, Start fills it with "tool_" plus the GameObject name; it is passed to the
    /// video popup's unlock callback.
    /// </summary>
    public string id;
    /// <summary>
    /// When non-empty, tools with the same groupId under the same parent share one lock. SetLocked
    /// disables all their drags and parents the badge to that parent; SetUnlocked re-enables them.
    /// </summary>
    public string groupId;
    public LockType lockType = LockType.None;
    [Header("Unlock Settting")]
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Level;
    public Sprite iapUnlockSprite; //工具锁定时显示的充值图标
    public Sprite adUnlockSprite; //工具锁定时显示的广告图标
    public Material unlockMat;
    /// <summary>
    /// The position is multiplied by lockImgScale in SetLocked, so pos (10,20) with scale 2 places
    /// the badge at local (20,40).
    /// </summary>
    public Vector2 lockImgPos;//锁定时显示的小锁的位置
    public float lockImgScale = 1f; //锁定时显示小锁的缩放值


    [Header("Images")]
    public bool UseSpriteRender;
    //default image to show tool
    public Image tool_default_Image;
    public SpriteRenderer tool_default_SpriteRender;
    //the bottom image to show when dragging and back
    public Image tool_bottom_img;
    //the new images to show when dragging
    public Sprite tool_used_sprite;

    [Header("Anim")]
    public bool enableClickAnim = false;
    public float jumpHeight = 25f;
    public float rotateAngle = 15f;

    [Header("Edge Flip")]
    public bool canEdgeFlip = false;
    public float edgeDistance = 20f;

    [Header("Sound AudioClip")]
    public AudioClip clickToolSound;
    public AudioClip startDragSound;
    public AudioClip startDragVoice;
    public AudioClip dragingToolSound;
    public AudioClip hoverSound;
    public AudioClip endDragSound;

    //有些音效是直接播音效路径，而不是拿AudioClip
    public string clickToolSoundPath;
    public string startDragSoundPath;
    public string startDragVoicePath;
    public string dragingToolSoundPath;
    public string hoverSoundPath;
    public string endDragSoundPath;

    [Header("Call Functions")]
    [SerializeField]
    protected UnityEvent m_OnToolPreStart = new UnityEvent();
    public UnityEvent onToolPreStart {get{return m_OnToolPreStart;}}
    [SerializeField]
    protected UnityEvent m_OnToolStart = new UnityEvent();
    public UnityEvent onToolStart { get { return m_OnToolStart; } }
    [SerializeField]
    protected UnityEvent m_OnToolEnd = new UnityEvent();
    public UnityEvent onToolEnd { get { return m_OnToolEnd; } }
    [SerializeField]
    protected UnityEvent m_OnToolClick = new UnityEvent();
    public UnityEvent onToolClick { get { return m_OnToolClick; } }

    /// <summary>
    /// Set from the chosen visual in Start and restored by OnDragToolTweenOver after a drag.
    /// </summary>
    protected Sprite m_tool_default_sprite;
    protected bool m_tool_default_enable_flag;
    protected UGUIDrag m_drag;
    public UGUIDrag drager { get { return m_drag;} }

    protected PageView m_pageView;

    /// <summary>
    /// The default pose is captured once in Start; edge flip, jump, rotate and ResetAnim all
    /// measure from these values.
    /// </summary>
    protected Vector3 m_cacheToolScale;
    protected Vector3 m_cacheDefaultPos;
    protected Vector3 m_cacheDefaultRotate;
    /// <summary>
    /// Both hold handles returned by AudioManager.PlayMusic; StopSounds stops each one and clears
    /// it.
    /// </summary>
    protected string m_dragingToolSoundId;
    protected string m_hoverSoundId;

    [Header("Tips")]
    public GameObject dragDestroyTip;//拖动一次之后销毁
    public GameObject dragHideTip;//拖动一次之后隐藏
    public GameObject draggingTip;//拖动开始后显示
    public Transform[] draggingTips;//拖动开始后显示

    protected Image m_lockImg;
    public Image lockImg
    {
        get {
            return m_lockImg;
        }
        set
        {
            m_lockImg = value;
        }
    }

    /// <summary>
    /// Set by the group member whose SetLocked disabled this tool's drag.
    /// </summary>
    private BaseTool m_groupTool;
    public BaseTool groupTool
    {
        set
        {
            m_groupTool = value;
        }
    }

    /// <summary>
    /// True while the tool itself owns the pointer. It blocks raycasts to the tool, and it makes
    /// OnEndDrag snap the page back instead of finishing a swipe.
    /// </summary>
    protected bool m_isDragTool = false;

    /// <summary>
    /// Counts drag starts. After the second one the start voice is cleared: drag 1 plays it (count
    /// 1), drag 2 plays it and clears it (count 2), and drag 3 plays none.
    /// </summary>
    private int m_VoiceTime = 0;

    //是否按下，过滤重复drag
    protected bool m_isDown = false;

    /// <summary>
    /// A value of 0 or less turns off the timed hide that drag begin schedules.
    /// </summary>
    public float hideDragginTipsTime = 3f;//多少秒后自动隐藏

	/// <summary>
	/// Caching comes first so that later restores have values to use. The lock check comes last, so
	/// SetLocked can disable the UGUIDrag found just above it.
	/// </summary>
	protected virtual void Start ()
	{
        if (string.IsNullOrEmpty(id))
        {
            id = "tool_" + gameObject.name;
        }
		
        if (UseSpriteRender)
        {
            if (tool_default_SpriteRender)
            {
				m_cacheDefaultPos = tool_default_SpriteRender.GetComponent<RectTransform>().anchoredPosition;
                m_cacheToolScale = tool_default_SpriteRender.transform.localScale;
                m_cacheDefaultRotate = tool_default_SpriteRender.transform.localEulerAngles;
                m_tool_default_sprite = tool_default_SpriteRender.sprite;
                m_tool_default_enable_flag = tool_default_SpriteRender.enabled;
            }
        }
        else
        {
            if (tool_default_Image)
            {
                m_cacheDefaultPos = tool_default_Image.rectTransform.anchoredPosition;
                m_cacheToolScale = tool_default_Image.transform.localScale;
                m_cacheDefaultRotate = tool_default_Image.transform.localEulerAngles;
                m_tool_default_sprite = tool_default_Image.sprite;
                m_tool_default_enable_flag = tool_default_Image.enabled;
            }
        }
        // When no PageView is found, drags are not forwarded and OnDragToolEnd clears m_isDragTool
        // at once.
        m_pageView = GetComponentInParent<PageView>();
        m_drag = GetComponent<UGUIDrag>();
        if (m_drag)
        {
            // OnDestroy removes these same handlers.
            m_drag.OnBeginDragAction += OnDragToolBegin;
            m_drag.OnEndDragAction += OnDragToolEnd; 
            m_drag.OnDragAction += OnDragTool;
            m_drag.OnTweenOverAction += OnDragToolTweenOver;
            m_drag.OnTweenStartAction += OnDragToolTweenStart;
        }
        if (lockType != LockType.None)
        {
            // Full_Decora tools stay locked until all content is unlocked; other types ask
            // UnlockManager about this tool alone.
            if (iapShopType == IapPopUp.IapShopType.Full_Decora)
            {
                if (!(UnlockManager.instance.GetUnlockAllContent()))
                    SetLocked();
            }
            else if (!UnlockManager.instance.GetToolUnlockStatus(this))
            {
                SetLocked();
            }
        }
	}
    /// <summary>
    /// Returns true when this tool has a badge and an ad sprite. A grouped tool without a badge
    /// checks its same-group neighbours for one that has both. A tool that has a badge but no ad
    /// sprite returns false without checking the group.
    /// </summary>
    public bool IsAdsUnlockType()
    {
        if (m_lockImg)
        {
            if (adUnlockSprite != null)
                return true;
        }
        else if (!string.IsNullOrEmpty(groupId))
        {
            // GetComponentsInChildren searches the parent's whole subtree, including this tool, so
            // n != this is needed to skip it; inactive objects are left out.
            var arrNeighbours = transform.parent.GetComponentsInChildren<BaseTool>();
            foreach (var n in arrNeighbours)
            {
                if (n != this && n.groupId == groupId)
                {
                    if (n.lockImg != null && n.adUnlockSprite != null)
                        return true;
                }

            }
        }
        return false; 
    }
    /// <summary>
    /// OnUnlock is passed as the callback, so a successful video unlock runs the save, the sound
    /// and the effects.
    /// </summary>
    private void ShowVideoAlert()
    {       
        IapPopUp iapPopUp = BasePopUp.Show<IapPopUp>("MiniIapPopup");
        iapPopUp.shopType = iapShopType;
        iapPopUp.SetVideoUnlockCallback(id, OnUnlock);
    }

    /// <summary>
    /// Instantiates the "IapPopUp" prefab under the object tagged "Canvas" and resets its scale and
    /// position; no callback reaches this tool.
    /// </summary>
    private void ShowIapPopUp()
    {
        Transform t = Instantiate(Resources.Load<Transform>("IapPopUp"));
        t.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Saves and clears the lock, plays a sound, and spawns a particle that is destroyed after 3 s.
    /// </summary>
    private void OnUnlock()
    {
        Unlock();

        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");

        Transform particle = Instantiate(Resources.Load<Transform>("IconParticle"));
        particle.transform.SetParent(transform);
        particle.transform.localScale = Vector3.one;
        particle.transform.localPosition = Vector3.zero;
        Destroy(particle.gameObject, 3);

        Sequence s = DOTween.Sequence();
        // The target is read from localScale.x when the sequence is built: at scale 1 the tool
        // grows to 1.2 over 0.2 s and returns to 1 over 0.2 s, uniformly on all axes.
        s.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
        s.Append(transform.DOScale(transform.localScale.x, 0.2f));
        s.Play();
    }

    /// <summary>
    /// Saves the unlock before changing the visuals, so the stored status matches what Start will
    /// check next time.
    /// </summary>
    public void Unlock()
    {
        UnlockManager.instance.SaveToolUnlock(this);
        SetUnlocked();
    }

    public void SetUnlocked()
    {
        // The badge is removed only when an ad sprite exists, matching SetLocked, which creates it
        // only in that case.
        if (adUnlockSprite != null)
        {
            if (m_lockImg)
            {
                Destroy(m_lockImg.gameObject);
                m_lockImg = null;
            }
        }
        if (m_drag)
        {
            m_drag.enabled = true;
        }
        if (!string.IsNullOrEmpty(groupId))
        {
            var arrNeighbours = transform.parent.GetComponentsInChildren<BaseTool>();
            foreach (var n in arrNeighbours)
            {
                if (n != this && n.groupId == groupId)
                {
                    UGUIDrag drag = n.GetComponent<UGUIDrag>();
                    if (drag)
                    {
                        drag.enabled = true;
                    }
                }

            }
        }

    }

    /// <summary>
    /// The guard on m_lockImg keeps repeated calls from stacking badges. For grouped tools the
    /// badge sits on the shared parent, so lockImgPos is relative to that parent.
    /// </summary>
    public void SetLocked()
    {
        if (adUnlockSprite != null)
        {
            if (!m_lockImg)
            {
                GameObject go = new GameObject("lockImg");

                m_lockImg = go.AddComponent<Image>();
                m_lockImg.raycastTarget = false;
                m_lockImg.sprite = adUnlockSprite;
                if (string.IsNullOrEmpty(groupId))
                {
                    m_lockImg.rectTransform.SetParent(this.transform);

                }
                else
                {
                    m_lockImg.rectTransform.SetParent(transform.parent);
                }
                // The badge's position and scale are set first; SetNativeSize then sizes it to its
                // sprite.
                m_lockImg.transform.localPosition = lockImgPos * lockImgScale;
                m_lockImg.transform.localScale = Vector3.one * lockImgScale;
                m_lockImg.SetNativeSize();
            }
            
        }

        // Every same-group neighbour loses its drag and records this tool as the holder of the
        // lock.
        if (!string.IsNullOrEmpty(groupId))
        {
            var arrNeighbours = transform.parent.GetComponentsInChildren<BaseTool>();
            foreach (var n in arrNeighbours)
            {
                if (n != this && n.groupId == groupId)
                {
                    UGUIDrag drag = n.GetComponent<UGUIDrag>();
                    if (drag)
                    {
                        drag.enabled = false;
                    }
                    n.groupTool = this;
                }

            }

        }
        if (m_drag)
        {
            m_drag.enabled = false;
        }
    }

    /// <summary>
    /// Accepts only upward drags within 60° of vertical. Press (0,0) to (0,100) gives
    /// -atan2(-100,0) = 90° (accepted); to (100,100) gives 135° (accepted); to (100,10) gives about
    /// 174° (rejected). The current frame's delta.y must also be positive.
    /// </summary>
    protected virtual bool DragValidCheck(PointerEventData eventData)
    {
        float atanAngle = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * Mathf.Rad2Deg;
        if (eventData.delta.y > 0 && atanAngle > 30 && atanAngle < 150)
        {
            return true;
        }
        return false;

    }

    public virtual void ResetStatus()
    {
    
    }

    public virtual void InitStatus()
    {
      
    }

    /// <summary>
    /// onToolPreStart fires before any visual change and onToolStart fires after the sounds start,
    /// so listeners see the state before and after the drag set-up.
    /// </summary>
    protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        m_OnToolPreStart.Invoke();

        if (dragDestroyTip)
        {
            Destroy(dragDestroyTip);
        }
        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }
        if (dragHideTip)
        {
            dragHideTip.SetActive(false);
        }

        if (draggingTips != null)
        {
            foreach (Transform t in draggingTips)
            {
                if (t)
                {
                    t.gameObject.SetActive(true);
                }
            }
        }
        if (tool_used_sprite)
        {
            if (UseSpriteRender)
            {
                tool_default_SpriteRender.sprite = tool_used_sprite;
            }
            else
            {
                tool_default_Image.sprite = tool_used_sprite;
                tool_default_Image.SetNativeSize();
            }

        }
        // The visual is forced on even if it was hidden by default; OnDragToolTweenOver restores
        // the cached flag afterwards.
        if (UseSpriteRender)
        {
            if (tool_default_SpriteRender)
            {
                tool_default_SpriteRender.enabled = true;
            }
        }
        else
        {
            if (tool_default_Image)
            {
                tool_default_Image.enabled = true;
            }
        }
        if (tool_bottom_img)
        {
            // Kills any fade-in still running from the last tween-over, so the fade-out is not
            // overridden.
            tool_bottom_img.DOKill();
            tool_bottom_img.DOFade(0, 0.5f);
        }
        // From here on the tool ignores raycasts until the drag is finished.
        m_isDragTool = true;
        if (startDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(startDragSound);
        }
        else if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        // Played with PlayMusic so its handle can be kept and stopped when the drag ends.
        if (dragingToolSound)
        {
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound);
        }
        else if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath);
        }

        if (startDragVoice)
        {
            AudioManager.Instance.PlayMusic(startDragVoice);
        }
        else if (!string.IsNullOrEmpty(startDragVoicePath))
        {
            AudioManager.Instance.PlayMusic(startDragVoicePath);
        }
        m_VoiceTime++;
        if (m_VoiceTime >= 2)
        {
            startDragVoice = null;
            startDragVoicePath = null;
        }
        m_OnToolStart.Invoke();


        //自动隐藏提示
        if (hideDragginTipsTime > 0f)
        {
            // Cancelling first restarts the timer, so a new drag within the window gets the full 3
            // s again.
            CancelInvoke("HideTips");
            Invoke("HideTips", hideDragginTipsTime);
        }
    }

    void HideTips()
    {

        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
        if (draggingTips != null)
        {
            foreach (Transform t in draggingTips)
            {
                if (t)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }
    }

    protected virtual void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {

        FlipTool();

    }

    /// <summary>
    /// Compares the screen mouse position, not the event position. With edgeDistance 20 and a
    /// 1080-wide screen, x &lt; 20 mirrors the visual, x &gt; 1060 restores it, and anything
    /// between keeps the last state.
    /// </summary>
    protected virtual void FlipTool()
    {
        if (canEdgeFlip)
        {
            if (Input.mousePosition.x < edgeDistance)
            {
                if (UseSpriteRender)
                {
                    tool_default_SpriteRender.transform.localScale = new Vector3(-m_cacheToolScale.x, m_cacheToolScale.y, m_cacheToolScale.z);
                }
                else
                {
                    tool_default_Image.transform.localScale = new Vector3(-m_cacheToolScale.x, m_cacheToolScale.y, m_cacheToolScale.z);
                }
            }
            else if (Input.mousePosition.x > Screen.width - edgeDistance)
            {
                if (UseSpriteRender)
                {
                    tool_default_SpriteRender.transform.localScale = m_cacheToolScale;
                }
                else
                {
                    tool_default_Image.transform.localScale = m_cacheToolScale;
                }
            }
            
        }
    }

    /// <summary>
    /// With a PageView, m_isDragTool stays true after the page snaps back, so raycasts remain
    /// blocked until OnDragToolTweenOver clears it; without one, it is cleared at once.
    /// </summary>
    protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        HideDraggingTip();
        m_isDragTool = true;

        if (m_pageView)
        {
            m_pageView.GotoPage(m_pageView.currentPage);
        }
        else {
            m_isDragTool = false;
        }
        m_OnToolEnd.Invoke();

        StopSounds();
    }

    public void HideDraggingTip()
    {
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
        if (draggingTips != null)
        {
            foreach (Transform t in draggingTips)
            {
                if (t)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Each handle is nulled after stopping, so a second call does nothing.
    /// </summary>
    public void StopSounds()
    {
        if (!string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
            m_dragingToolSoundId = null;
        }
        if (!string.IsNullOrEmpty(m_hoverSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_hoverSoundId);
            m_hoverSoundId = null;
        }
    }
    /// <summary>
    /// Runs when UGUIDrag reports that its tween has started, and plays the end-drag sound then.
    /// </summary>
    protected virtual void OnDragToolTweenStart(UGUIDrag drag)
    {
        if (endDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(endDragSound);
        }
        else if (!string.IsNullOrEmpty(endDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
        }
    }

    /// <summary>
    /// Undoes the changes made at drag begin and clears m_isDragTool, so the tool accepts raycasts
    /// again.
    /// </summary>
    protected virtual void OnDragToolTweenOver(UGUIDrag drag)
    {
        if (tool_used_sprite)
        {
            if (UseSpriteRender)
            {
                tool_default_SpriteRender.sprite = m_tool_default_sprite;
            }
            else
            {
                tool_default_Image.sprite = m_tool_default_sprite;
                tool_default_Image.SetNativeSize();
            }
        }

        if (UseSpriteRender)
        {
            if (tool_default_SpriteRender)
            {
                tool_default_SpriteRender.enabled = m_tool_default_enable_flag;
            }
        }
        else
        {
            if (tool_default_Image)
            {
                tool_default_Image.enabled = m_tool_default_enable_flag;
            }
        }
        if (tool_bottom_img)
        {
            tool_bottom_img.DOFade(1, 0.5f);
        }
        m_isDragTool = false;
    }


    /// <summary>
    /// A locked tool with a badge only plays the button sound and, if the badge sprite matches the
    /// lock type and the pointer was not dragging, opens the matching popup. It then returns, so it
    /// never runs the normal click action.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (m_lockImg!=null && lockType != LockType.None)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common");

            if (lockType == LockType.Video && m_lockImg.sprite == adUnlockSprite)
            {
                if (!eventData.dragging)
                {
                    ShowVideoAlert();
                }              
            }
            else if (lockType == LockType.Iap && m_lockImg.sprite == iapUnlockSprite)
            {
                if (!eventData.dragging)
                {
                    ShowIapPopUp();
                }
            }
            
            return;
        }

        // A tiny drag still counts as a tap: the last delta must be under 1.1 px and the release
        // within 12 px of the press. Press (100,100) and release (105,103) are about 5.8 px apart,
        // so that counts as a tap.
        bool hasdrag = (eventData.dragging && eventData.delta.magnitude < 1.1f && Vector2.Distance(eventData.pressPosition, eventData.position) < 12);
        if (!eventData.dragging || hasdrag)
        {
            if (m_drag && m_drag.enabled == true && enableClickAnim)
            {
                PlayJumpAnim();
            }
            if (clickToolSound)
            {
                AudioManager.Instance.PlayMusic(clickToolSound);
            }
            else if (!string.IsNullOrEmpty(clickToolSoundPath))
            {
                AudioManager.Instance.PlayMusic(clickToolSoundPath);
            }
            OnClickTool();

        }

        // Runs whether or not the click counted as a tap.
        if (m_pageView)
        {
            m_pageView.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Until UGUIDrag starts dragging the tool, motion goes to the PageView so the page scrolls;
    /// once it is dragging, forwarding stops, and m_isDragTool follows isDragging.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!m_isDown) return;
        m_isDragTool = false;
        if (!m_drag)
        {
            if (m_pageView)
            {
                m_pageView.OnDrag(eventData);
            }
            return;
        }
        if (!(m_drag.isDragging) && m_pageView)
        {
            m_pageView.OnDrag(eventData);
        }
        m_isDragTool = m_drag.isDragging;

    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {     
        if (m_isDown) return;
        m_isDown = true;
        if (m_pageView)
        {
            m_pageView.OnBeginDrag(eventData);
        }
    }
    /// <summary>
    /// If the tool owned the drag, the page snaps back to its current page instead of taking the
    /// swipe.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (m_pageView)
        {
            if (m_isDragTool) m_pageView.GotoPage(m_pageView.currentPage);
            else m_pageView.OnEndDrag(eventData);
        }
        m_isDown = false;
    }
    protected virtual void OnClickTool()
    {
        m_OnToolClick.Invoke();
    }

    /// <summary>
    /// Turns off the drag and this component for the 0.4 s bounce and turns both back on when it
    /// completes. With y = 0 and jumpHeight 25, the visual moves 25, 0, 12.5, 0, while the bottom
    /// image blinks its alpha between 0.2 and 1 in step.
    /// </summary>
    public virtual void PlayJumpAnim()
    {
       
        if (m_drag)
        {
            m_drag.enabled = false;
        }

        enabled = false;
        Sequence s = DOTween.Sequence();
        float curPosY = m_cacheDefaultPos.y;

        if (UseSpriteRender)
        {
            RectTransform rtCache = tool_default_SpriteRender.GetComponent<RectTransform>();

            s.Append(rtCache.DOAnchorPosY(curPosY + jumpHeight, 0.1f));
            s.Append(rtCache.DOAnchorPosY(curPosY, 0.1f));
            s.Append(rtCache.DOAnchorPosY(curPosY + jumpHeight / 2f, 0.1f));
            s.Append(rtCache.DOAnchorPosY(curPosY, 0.1f));
        }
        else
        {
            s.Append(tool_default_Image.rectTransform.DOAnchorPosY(curPosY + jumpHeight, 0.1f));
            s.Append(tool_default_Image.rectTransform.DOAnchorPosY(curPosY, 0.1f));
            s.Append(tool_default_Image.rectTransform.DOAnchorPosY(curPosY + jumpHeight / 2f, 0.1f));
            s.Append(tool_default_Image.rectTransform.DOAnchorPosY(curPosY, 0.1f));
        }
        s.OnComplete(() =>
        {
            if (m_drag)
            {
                m_drag.enabled = true;
            }
            enabled = true;
        });
        s.Play();

        if (tool_bottom_img)
        {
            Sequence s2 = DOTween.Sequence();
            s2.Append(tool_bottom_img.DOFade(0.2f, 0.1f));
            s2.Append(tool_bottom_img.DOFade(1f, 0.1f));
            s2.Append(tool_bottom_img.DOFade(0.2f, 0.1f));
            s2.Append(tool_bottom_img.DOFade(1f, 0.1f));
            s2.Play();
        }
      
    }

    /// <summary>
    /// Raises the visual by jumpHeight, tilts it to +rotateAngle, then swings it between
    /// ±rotateAngle with no end (loops -1) until ResetAnim kills the tweens.
    /// </summary>
    public virtual void PlayRotateAnim()
    {
        if (UseSpriteRender)
        {
            RectTransform rt = tool_default_SpriteRender.GetComponent<RectTransform>();
            rt.DOKill();
            rt.DOAnchorPosY(m_cacheDefaultPos.y + jumpHeight, 0.5f);
            rt.DOLocalRotate(new Vector3(0f, 0f, rotateAngle), 0.25f).OnComplete(() =>
            {
                rt.DOLocalRotate(new Vector3(0f, 0f, - rotateAngle), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            });
        }
        else
        {
            tool_default_Image.rectTransform.DOKill();
            tool_default_Image.rectTransform.DOAnchorPosY(m_cacheDefaultPos.y + jumpHeight, 0.5f);
            tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0f, 0f, rotateAngle), 0.25f).OnComplete(() =>
            {
                tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0f, 0f, -rotateAngle), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            });
        }

        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();
            tool_bottom_img.DOFade(0, 0.5f);
        }
    }

    /// <summary>
    /// DOKill stops the endless swing from PlayRotateAnim before the visual tweens back to the pose
    /// cached in Start.
    /// </summary>
    public virtual void ResetAnim()
    {
        if (UseSpriteRender)
        {
            if (tool_default_SpriteRender)
            {
                RectTransform rt = tool_default_SpriteRender.GetComponent<RectTransform>();
                rt.DOKill();
                rt.DOAnchorPos(m_cacheDefaultPos, 0.5f);
                rt.DOLocalRotate(m_cacheDefaultRotate, 0.25f);
                rt.DOScale(m_cacheToolScale, 0.5f);
            }
        }
        else
        {
            if (tool_default_Image)
            {
                tool_default_Image.rectTransform.DOKill();
                tool_default_Image.rectTransform.DOAnchorPos(m_cacheDefaultPos, 0.5f);
                tool_default_Image.rectTransform.DOLocalRotate(m_cacheDefaultRotate, 0.25f);
                tool_default_Image.rectTransform.DOScale(m_cacheToolScale, 0.5f);
            }
        }
        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();
            tool_bottom_img.DOFade(1, 0.5f);
        }
    }

    /// <summary>
    /// Needs a Graphic on this same object and toggles only whether it receives raycasts.
    /// </summary>
    public virtual void SetTouchEnable(bool value)
    {
        GetComponent<Graphic>().raycastTarget = value;
    }

    public bool GetTouchEnable()
    {
        return GetComponent<Graphic>().raycastTarget;
    }

    /// <summary>
    /// Disabling also clears m_isDown, so OnDrag ignores further motion until a new begin. Enabling
    /// clears m_isDragTool, so raycasts are accepted again, and turns raycasts back on for the
    /// drag's Graphic.
    /// </summary>
    public virtual void SetDragEnable(bool value)
    {       
        if (!value)
        {
            if (m_drag)
            {
                m_drag.canDrag = false;
            }
            m_isDown = false;
        }
        else {
            if (m_drag)
            {
                m_isDragTool = false;
                m_drag.canDrag = true;
                m_drag.GetComponent<Graphic>().raycastTarget = true;
            }
        }
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return !m_isDragTool;
    }

    /// <summary>
    /// Acts only during an active drag. It leaves dragging disabled, so SetDragEnable(true) must be
    /// called before the tool can be dragged again.
    /// </summary>
    public void CancelDrag()
    {
        if (m_drag.isDragging)
        {
            SetDragEnable(false);
            m_drag.BackPosition();
        }
    }

    /// <summary>
    /// Unsubscribes so UGUIDrag stops calling handlers on a destroyed tool.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(m_drag)
        {
            m_drag.DragValidCheckEvent -= DragValidCheck;
            m_drag.OnBeginDragAction -= OnDragToolBegin;
            m_drag.OnEndDragAction -= OnDragToolEnd;
            m_drag.OnDragAction -= OnDragTool;
            m_drag.OnTweenOverAction -= OnDragToolTweenOver;
            m_drag.OnTweenStartAction -= OnDragToolTweenStart;

        }

    }
}
