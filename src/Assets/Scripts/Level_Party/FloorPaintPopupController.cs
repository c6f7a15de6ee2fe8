/*
 * Runs a painting popup where the player draws on a render-texture canvas, places up to 20
 * stickers, picks a background color and a desk mesh image, then hands the result to the party
 * level's view. Tool bars are parked hidden, and ShowSecondBar moves one at a time into
 * secondContent. Which bar sits there decides whether Update draws with the pen and whether
 * stickers respond to colliders and multi-touch. Update also moves, scales and rotates the
 * selected sticker. Close renders the screenshot camera into a texture cropped between two marker
 * children, and OnClose passes that texture on with the background color and the mesh index.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FloorPaintPopupController : BasePopUp
{
    [Space]
    public RectTransform secondContent;
    public RectTransform penIcons;
    public RectTransform stickerIcons;
    public RectTransform bgColorIcons;
    public RectTransform m_DeskMeshIcons;
    public Image bg;
    public RenderTexturePainter paintCanvas;
    public Transform stickerContainer;
    public Camera screenShotCamera;
    public Transform rect;
    private GameObject m_SelectedSticker;
    private Texture2D m_ScreenTexture;
    public Material maskMat;
    public RectTransform handTip;
    public Image m_Mesh;
    /// <summary>
    /// -1 means no desk mesh has been chosen. Clear restores it, and OnClose passes it on as it
    /// stands.
    /// </summary>
    private int m_CurrentDeskMeshIndex = -1;


    /// <summary>
    /// Clip paths handed to the shared page manager in OnShow; PlayRandomSound picks from them
    /// after each tool action.
    /// </summary>
    private string[] m_Sounds = new string[] { "Common/satisfying2", "Common/nice", "Common/perfect", "Common/stunning", "Common/great", "Common/good_job" };

    /// <summary>
    /// All bars start hidden until ShowSecondBar brings one in.
    /// </summary>
    private void Awake()
    {
        penIcons.gameObject.SetActive(false);
        stickerIcons.gameObject.SetActive(false);
        bgColorIcons.gameObject.SetActive(false);
        m_DeskMeshIcons.gameObject.SetActive(false);
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(penIcons);
        UnlockToolIcons(stickerIcons);
        UnlockToolIcons(bgColorIcons);
        UnlockToolIcons(m_DeskMeshIcons);
    }

    protected override void OnShow()
    {
        base.OnShow();
        GamePageManager.gamePageInstance.ResetSoundRandCount();
        GamePageManager.gamePageInstance.SetSounds(m_Sounds);
        
        // The popup opens on the pen bar, so drawing is live straight away.
        ShowSecondBar(penIcons);
        paintCanvas.canvasMat.SetFloat("_BlendSrc", 1f);
    }

    /// <summary>
    /// Only one bar sits in secondContent at a time, and Update checks child 0 to tell which tool
    /// is active. Example: a bar 400 wide starts at x = 120 and slides to 0 over one second after a
    /// 0.1 s delay.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {     
        ClearSecondBarContent();
        bar.gameObject.SetActive(true);
        //注意要先设置parent,因为设置parent还会调整transform 信息
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        // secondContent takes the bar's width so the holder fits the bar it shows.
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;
        // Killing earlier tweens stops a half-finished slide from fighting the new one.
        bar.DOKill();
        bar.DOAnchorPosX(0, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
        // Sticker colliders and multi-touch are on only while the sticker bar is shown, so
        // stickers cannot be grabbed or pinched while painting.
        if (bar == stickerIcons)
        {
            foreach(var oc in stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                oc.enabled = true;
            }
            Input.multiTouchEnabled = true;
        }
        else
        {
            foreach (var oc in stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                oc.enabled = false;
            }
            Input.multiTouchEnabled = false;
        }
    }

    /// <summary>
    /// Moves the current bar back under the popup, far offscreen and hidden, so the next bar
    /// becomes child 0.
    /// </summary>
    private void ClearSecondBarContent()
    {
        if (secondContent.childCount > 0)
        {
            RectTransform bar = secondContent.GetChild(0) as RectTransform;
            bar.SetParent(transform);
            bar.anchoredPosition = new Vector2(2000, 2000);
            bar.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // While a purchase popup exists, no drawing or sticker input is handled.
        if (IapPopUp.Instance != null)
        {
            return;
        }
        
        // Drawing runs only while the pen bar is the active bar. Releasing the button ends the
        // stroke.
        if (secondContent.childCount > 0 && secondContent.GetChild(0) == penIcons)
        {
            if (Input.GetMouseButton(0))
            {
                paintCanvas.Drawing(Input.mousePosition, null);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                paintCanvas.EndDraw();
            }
        }


        if (m_SelectedSticker)
        {
            // One finger or the mouse drags the sticker to the pointer's world position, keeping
            // its own z. This is skipped while a two-finger gesture is still flagged, so the
            // sticker does not jump when one finger lifts.
            if (Input.touchCount < 2)
            {
                if (!isTwoFinger)
                {
                    Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    pos.z = m_SelectedSticker.transform.position.z;
                    m_SelectedSticker.transform.position = pos;
                }
            }
            else//双指放大,旋转
            {
                Touch oneFingerTouch = Input.touches[0];
                Touch twoFingerTouch = Input.touches[1];
                float distanceX = (oneFingerTouch.position.x - twoFingerTouch.position.x);

                float distanceY = (oneFingerTouch.position.y - twoFingerTouch.position.y);

                float distence = Mathf.Sqrt(distanceX*distanceX + distanceY*distanceY);

                float scaleStep;
                // On the first two-finger frame the baseline is the current spacing, so the first
                // scale step is zero.
                if (isTwoFinger == false)
                {                    
                    lastDistance = distence;
                }

                // The change in finger spacing, in pixels, is added straight to the scale: spacing
                // going from 200 to 210 adds 10 to x and y. Only x is checked against the 70 to
                // 300 range, and a clamp sets z to 1.
                scaleStep = (distence - lastDistance) * 1f;
                m_SelectedSticker.transform.localScale = m_SelectedSticker.transform.localScale + new Vector3(scaleStep, scaleStep, 0);
                if (m_SelectedSticker.transform.localScale.x < 70f)
                {
                    m_SelectedSticker.transform.localScale = new Vector3(70f, 70f, 1);
                }
                else if (m_SelectedSticker.transform.localScale.x > 300f)
                {
                    m_SelectedSticker.transform.localScale = new Vector3(300f, 300f, 1);
                }
                lastDistance = distence;


                // Rotation follows the change in the angle of the line between the two touches,
                // converted to degrees. The first frame again uses itself as the baseline.
                float nowRadian = Mathf.Atan2(oneFingerTouch.position.y - twoFingerTouch.position.y, oneFingerTouch.position.x - twoFingerTouch.position.x);
                if (isTwoFinger == false)
                {
                    preRadian = nowRadian;
                }
                m_SelectedSticker.transform.Rotate(0, 0, Mathf.Rad2Deg * (nowRadian - preRadian));
                preRadian = nowRadian;
                isTwoFinger = true;
            }
            
        }
        // The two-finger flag is cleared only on iPhone and Android builds, and only once every
        // finger has lifted.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if (Input.touchCount == 0)
            {
                isTwoFinger = false;
            }
        }
    }

    /// <summary>
    /// Builds a draggable sprite copy of the "Icon" image under the pressed button. Once 20
    /// stickers exist, an error sound plays instead.
    /// </summary>
    public void AddSticker(GameObject go)
    {
        if (stickerContainer.childCount < 20)
        {
            GameObject stickerGo = new GameObject(go.name);
            SpriteRenderer renderer = stickerGo.AddComponent<SpriteRenderer>();
            renderer.material = maskMat;
            renderer.sortingLayerName = "UI";
            renderer.sortingOrder = 10;
            renderer.sprite = go.transform.Find("Icon").GetComponent<Image>().sprite;
            stickerGo.transform.parent = stickerContainer;
            stickerGo.layer = stickerContainer.gameObject.layer;
            // New stickers appear at the container's origin at unit scale.
            stickerGo.transform.localScale = Vector3.one;
            stickerGo.transform.localPosition = Vector3.zero;
            BoxCollider2D collider = stickerGo.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            SpriteDrag drager = stickerGo.AddComponent<SpriteDrag>();
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1;
            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2(-0.25f, 0.25f);
            string[] mask = { "DropLayer" };
            int maskNumber = LayerMask.GetMask(mask);
            drager.dragRayCastMask = LayerMask.GetMask(mask);
            // When a drag ends the scale resets. If no UI-layer collider lies under the sticker,
            // it is destroyed and a half-second shrink tween runs on its transform.
            drager.OnEndDragAction += (obj => {
                obj.transform.localScale = Vector3.one;
                var result = Physics2D.OverlapPointAll(obj.transform.position, (1 << LayerMask.NameToLayer("UI")));
                if (result == null || result.Length == 0)
                {
                    Transform temp = obj.transform;
                    Destroy(obj);
                    temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                    {
                        Destroy(temp.gameObject);

                    });
                }
            });
            // While the sticker is dragged outside every UI-layer collider, its scale changes each
            // frame by sin(frameCount) × 0.1 as a visual cue. Back over a collider, the scale
            // resets to 1.
            drager.OnDragAction += (obj => {
                var result = Physics2D.OverlapPointAll(obj.transform.position, (1 << LayerMask.NameToLayer("UI")));
                if (result == null || result.Length == 0)
                {
                    float factor = Mathf.Sin(Time.frameCount) * 0.1f;
                    drager.transform.localScale += new Vector3(factor, factor, 0);
                }
                else
                {
                    obj.transform.localScale = Vector3.one;
                }
            });

            GamePageManager.gamePageInstance.PlayRandomSound();

        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error", 1f, 0.2f);
        }
    }

    /// <summary>
    /// Gesture state kept across Update frames: whether a two-finger gesture is under way, and the
    /// finger spacing and angle from the previous frame.
    /// </summary>
    bool isTwoFinger = false;
    float lastDistance;
    float preRadian;


    /// <summary>
    /// Selects the pressed object only when nothing is selected and it is a direct child of the
    /// sticker container. It is moved to the last sibling, and each sticker's z is rewritten from
    /// its index, e.g. child 3 gets z = -0.003, so the selection sits nearest.
    /// </summary>
    private void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
        if (m_SelectedSticker == null && m_SelectedSticker != evt.pressObject && evt.pressObject.transform.parent == stickerContainer)
        {
            m_SelectedSticker = evt.pressObject;
            m_SelectedSticker.transform.SetAsLastSibling();

            for (int i = 0; i < stickerContainer.childCount; ++i)
            {
                var s = stickerContainer.GetChild(i);
                Vector3 pos = s.localPosition;
                pos.z = -i * 0.001f;
                s.localPosition = pos;
            }
        }
    }

    private void OnUp(SpriteLayerInputManager.TouchEvent evt)
    {

    }

    /// <summary>
    /// The button named "Item_0" switches to the colorful line; any other button sets DrawLine with
    /// the color of its "Color" child image.
    /// </summary>
    public void ChangePenColor(GameObject go)
    {
        if (go.name == "Item_0")
        {
            paintCanvas.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        }
        else
        {
            paintCanvas.paintType = RenderTexturePainter.PaintType.DrawLine;
            paintCanvas.penColor = go.transform.Find("Color").GetComponent<Image>().color;
        }

        GamePageManager.gamePageInstance.PlayRandomSound();
    }

    public void ChangeBgColor(GameObject go)
    {
        // Killing first keeps quick taps from stacking color tweens; each fade takes half a
        // second.
        bg.DOKill();
        bg.DOColor(go.transform.Find("Color").GetComponent<Image>().color, 0.5f);

        GamePageManager.gamePageInstance.PlayRandomSound();
    }

    public void ChangeDeskMesh(int index)
    {
        // The index is recorded before the image is requested. The mesh image is shown and a sound
        // plays in the load callback.
        m_CurrentDeskMeshIndex = index;
        StartCoroutine(LoadSpriteAndReplace("Level_Party/DeskPaint/Mesh/" + index + ".png", m_Mesh, (obj) => {
            m_Mesh.gameObject.SetActive(true);
            GamePageManager.gamePageInstance.PlayRandomSound();
        }));
    }

    public void Clear()
    {
        paintCanvas.ClearCanvas();
        // Children are copied to a list first so destroying them does not disturb the index loop.
        List<GameObject> tempList = new List<GameObject>();
        for (int i = 0; i < stickerContainer.childCount; ++i)
        {
            tempList.Add(stickerContainer.GetChild(i).gameObject);
        }
        foreach (var stickerGo in tempList)
        {
            Destroy(stickerGo);
        }
        // The mesh sprite and its texture are destroyed immediately rather than at frame end, and
        // the mesh image is hidden.
        if (m_Mesh.sprite && m_Mesh.sprite.texture)
        {
            DestroyImmediate(m_Mesh.sprite.texture, false);
            DestroyImmediate(m_Mesh.sprite, false);
            m_Mesh.gameObject.SetActive(false);
        }

        bg.DOKill();
        bg.DOColor(new Color32(248, 121, 167, 255), 0.5f);
        // Turns off the first background toggle found on and resets its graphic to white.
        foreach (var oc in bgColorIcons.GetComponentsInChildren<Toggle>(true))
        {
            if (oc.isOn)
            {
                oc.isOn = false;
                oc.graphic.color = Color.white;
                break;
            }
        }

        m_CurrentDeskMeshIndex = -1;

    }

    /// <summary>
    /// Antialiasing is switched off for the capture and restored afterwards. The crop comes from
    /// rect's first two children, used as top-left and bottom-right markers. Screen y grows upward,
    /// so the crop starts at the bottom-right's y. Example: top-left (100, 800) and bottom-right
    /// (900, 200) give x 100, y 200, width 800, height 600.
    /// </summary>
    public override void Close()
    {
        int cachedAntiAliasing = QualitySettings.antiAliasing;
        QualitySettings.antiAliasing = 0;
        // The target is cleared to transparent white, so anything the camera does not draw stays
        // transparent.
        RenderTexture rtex = new RenderTexture(Screen.width, Screen.height, 0);
        Graphics.SetRenderTarget(rtex); 
        GL.Clear(true, true, new Color(1, 1, 1, 0));
        RenderTexture.active = null;
        Vector3 topLeft = rect.GetChild(0).position;
        Vector3 bottomRight = rect.GetChild(1).position;
        Rect rex;        
        rex = new Rect();
        topLeft = Camera.main.WorldToScreenPoint(topLeft);
        bottomRight = Camera.main.WorldToScreenPoint(bottomRight);
        rex.x = topLeft.x;
        rex.y = bottomRight.y;

        rex.width = bottomRight.x - topLeft.x;
        rex.height = topLeft.y - bottomRight.y;

        screenShotCamera.gameObject.SetActive(true);
        screenShotCamera.targetTexture = rtex;
        screenShotCamera.Render();
        RenderTexture.active = rtex;
        // Pixels are read from the active render texture, within the crop, into a texture of the
        // crop's size. The render texture and the screenshot camera are then disposed of.
        m_ScreenTexture = new Texture2D((int)rex.width, (int)rex.height, TextureFormat.ARGB32, false);
        m_ScreenTexture.ReadPixels(rex, 0, 0, false);
        m_ScreenTexture.Apply();
        RenderTexture.active = null;
        rtex.Release();
        Destroy(rtex);
        Destroy(screenShotCamera.gameObject);

        QualitySettings.antiAliasing = cachedAntiAliasing;
        // m_ScreenTexture is already set by the time base.Close runs.
        base.Close();
    }

    protected override void OnClose()
    {
        // Hands the background color, the captured texture and the desk mesh index (-1 if none) to
        // the party level's view.
        PartyDecoaManager.Instance.viewController.ShowFloorPaint(bg.color, m_ScreenTexture, m_CurrentDeskMeshIndex);
        base.OnClose();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GamePageManager.gamePageInstance.ResetSoundRandCount();
        // Multi-touch, turned on for sticker gestures, is switched off globally when the popup is
        // destroyed.
        Input.multiTouchEnabled = false;
    }
}
