/*
 * Runs the lip-painting popup. Three tool bars (lipstick colours, stickers and the bar that spawns
 * "Diamod" sprites) take turns in one slot, `secondContent`. `OnStart` gives the
 * `RenderTexturePainter` a mask texture and binds its render texture to the mouth-light material
 * as `_MaskTex`, so painted strokes show there. `Update` feeds mouse input to the painter only
 * while the lipstick bar is in the slot and no IAP popup exists. Button handlers read a suffix
 * from the clicked object's name to pick a colour or a sticker, or they spawn draggable sprites
 * under the mouth container's "Diamods" child.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class MakeupLisptickPopupController : BasePopUp {

    [Space]
    public Transform mouthContainer;
    public RectTransform secondContent;
    public RectTransform lisptickIcon;
    public RectTransform stickercolorIcons;
    public RectTransform tiezhiIcons;

    public RenderTexturePainter lisptickPaint;

    public Image head;
    public SpriteRenderer mouthlight;
    public SpriteRenderer sticker;

    public Material diamodSpriteMat;

    public RectTransform handTip;

    private float m_DiamodZOffset = 0f;

    /// <summary>
    /// Palette indexed by the number after the last underscore in a colour button's name. It has 30
    /// entries, so valid indices are 0 to 29; the suffix "-1" selects the colourful line mode
    /// instead.
    /// </summary>
    private Color32[] listickColors = new Color32[] {
        new Color32 (192, 61, 255, 255),
        new Color32 (101, 61, 255, 255),
        new Color32 (61, 114, 255, 255),
        new Color32 (61, 185, 255, 255),
        new Color32 (61, 255, 247, 255),
        new Color32 (61, 255, 166, 255),
        new Color32 (61, 255, 82, 255),
        new Color32 (153, 255, 61, 255),
        new Color32 (246, 255, 61, 255),
        new Color32 (255, 212, 61, 255),
        new Color32 (255, 160, 61, 255),
        new Color32 (255, 115, 61, 255),
        new Color32 (255, 61, 84, 255),
        new Color32 (255, 61, 154, 255),
        new Color32 (255, 61, 224, 255),
        new Color32 (164, 255, 165, 255),
        new Color32 (255, 251, 164, 255),
        new Color32 (255, 169, 164, 255),
        new Color32 (255, 164, 219, 255),
        new Color32 (213, 164, 255, 255),
        new Color32 (164, 215, 255, 255),
        new Color32 (164, 255, 254, 255),
        new Color32 (10, 178, 74, 255),
        new Color32 (158, 178, 10, 255),
        new Color32 (178, 21, 10, 255),
        new Color32 (178, 10, 135, 255),
        new Color32 (10, 10, 178, 255),
        new Color32 (0, 109, 193, 255),
        new Color32 (219, 219, 219, 255),
        new Color32 (0, 135, 123, 255),
    };


    // Use this for initialization
    void Awake () {
        // All three bars start hidden. `ShowSecondBar` is what activates one and parents it into
        // the slot, and `OnShow` does this first for the lipstick bar.
        lisptickIcon.gameObject.SetActive (false);
        stickercolorIcons.gameObject.SetActive (false);
        tiezhiIcons.gameObject.SetActive (false);
    }

    protected override IEnumerator Start () {
        // `checkViewLoaded` is pointed at the game view's loaded assets before the base coroutine
        // runs; `OnStart` later reads the mask texture and the mouth-shadow sprite from it.
        checkViewLoaded = MakeupPageManager.Instance.gameViewController;

        return base.Start ();
    }

    protected override void OnUnlockContents () {
        UnlockToolIcons (lisptickIcon);
        UnlockToolIcons (stickercolorIcons);
        UnlockToolIcons (tiezhiIcons);
    }

    protected override void OnStart () {
        base.OnStart ();

        // The mask and paint type are set before `Init`, and `renderTexture` is read for the
        // mouth-light material only after `Init`; keep this order when editing.
        lisptickPaint.maskTexture = checkViewLoaded.loadedTexture2D["Level_Makeup/mouthpopup/mouscecolor.png"];
        lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        lisptickPaint.Init ();

        mouthlight.material.SetTexture ("_MaskTex", lisptickPaint.renderTexture);
        lisptickPaint.canvasMat.SetFloat ("_BlendSrc", 1f);

        // head texture
        head.sprite = loadedSprite["Level_Makeup/mouthpopup/mousewindow.png"];

        // mouth light icon
        mouthlight.sprite = checkViewLoaded.loadedSprite["Level_Makeup/mouthpopup/mousecolorshadow.png"];

        // Random sounds
        GamePageManager.gamePageInstance.ResetSoundRandCount ("default");
    }


    protected override void OnShow () {
        base.OnShow ();

        ShowSecondBar (lisptickIcon);
    }

    /// <summary>
    /// Puts one bar into the slot: it first parks whatever bar is there, then starts the new bar
    /// 30% of its width to the right and slides it to x = 0. For example, a bar 400 wide starts at
    /// x = 120 and eases to 0 over 1 s with OutBack after 0.1 s. The slot's width is set to the
    /// bar's width.
    /// </summary>
    public void ShowSecondBar (RectTransform bar) {
        ClearSecondBarContent ();

        bar.gameObject.SetActive (true);
        bar.SetParent (secondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2 (bar.sizeDelta.x * 0.3f, 0f);
        secondContent.sizeDelta = new Vector2 (bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;

        // `DOKill` stops a slide still running from an earlier switch, so two tweens never drive
        // the same anchored position.
        bar.DOKill ();
        bar.DOAnchorPosX (0f, 1f)
               .SetEase (Ease.OutBack)
               .SetDelay (0.1f);

        // 禁用嘴部容器下的所有 2D Collider
        if (bar == lisptickIcon) {
            // While the lipstick bar is shown, every 2D collider under the mouth container is
            // disabled, inactive ones included. Any other bar turns them all back on.
            foreach (var item in mouthContainer.GetComponentsInChildren<Collider2D> (true)) {
                item.enabled = false;
            }

            if (handTip) {
                handTip.gameObject.SetActive (true);
                // The hand hint moves by (50, 90) over 0.85 s and restarts 4 times, about 3.4 s in
                // all, then destroys itself. Showing any other bar destroys it at once, and the
                // `handTip` check makes later calls skip it.
                handTip.DOAnchorPos (handTip.anchoredPosition + new Vector2 (50f, 90f), 0.85f)
                       .SetLoops (4, LoopType.Restart)
                       .OnComplete (() => {
                           Destroy (handTip.gameObject);
                       });
            }
        } else {
            foreach (var item in mouthContainer.GetComponentsInChildren<Collider2D> (true)) {
                item.enabled = true;
            }

            if (handTip) {
                Destroy (handTip.gameObject);
            }
        }

    }

    /// <summary>
    /// Only child 0 is moved back under the popup, pushed to (2000, 2000) and deactivated.
    /// `ShowSecondBar` always clears before adding, so the slot holds at most one bar.
    /// </summary>
    private void ClearSecondBarContent () {
        if (secondContent.childCount > 0) {
            RectTransform child = secondContent.GetChild (0) as RectTransform;

            child.SetParent (transform);
            child.anchoredPosition = new Vector2 (2000f, 2000f);
            child.gameObject.SetActive (false);
        }
    }

    void Update () {
        // `Drawing` is called every frame the left button is held. `EndDraw` is called on the
        // frame it is released, and only while the lipstick bar is the slot's child.
        if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild (0) == lisptickIcon) {
            if (Input.GetMouseButton (0)) {
                lisptickPaint.Drawing(Input.mousePosition);
            }else if (Input.GetMouseButtonUp (0)) {
                lisptickPaint.EndDraw ();
            }
        }
    }

    // 选择贴纸
    public void ChangeMouthSticker (GameObject go) {
        // The sticker id is the text after the last underscore. A name "Sticker_3" gives the path
        // ".../mousebilibili_3.png". With no underscore, `LastIndexOf` returns -1, so the whole
        // name is used.
        string stickerName = go.name.Substring (go.name.LastIndexOf ("_")+1);
        string path = "Level_Makeup/mouthpopup/stick/mousebilibili_" + stickerName +".png";

        // The sprite is loaded and swapped onto `sticker` inside a coroutine, so the change can
        // land after this method returns.
        StartCoroutine (LoadSpriteAndReplace (path, sticker,null));

        // Random sounds
        GamePageManager.gamePageInstance.SetSounds (new string[]{
            "Common/good_job" , "Common/perfect" , "Common/great" , "Common/sparkling"
        });
        // Plays one of the four praise clips through the "default" random-sound counter, which
        // `OnStart` and `OnClose` reset.
        GamePageManager.gamePageInstance.PlayRandomSound ("default");
    }

    // 改变口红颜色
    public void ChangeLipstickColor (GameObject go) {
        // A name ending "_12" gives index 12, which selects (255, 61, 84) in DrawLine mode. A
        // suffix that is not a number makes `int.Parse` throw, and a number outside 0 to 29 throws
        // on the array access.
        string colorIdx = go.name.Substring (go.name.LastIndexOf("_")+1);

        if (colorIdx == "-1") {
            lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        }else {
            lisptickPaint.paintType = RenderTexturePainter.PaintType.DrawLine;
            lisptickPaint.penColor = listickColors[int.Parse(colorIdx)];
        }

        // Random sounds
        GamePageManager.gamePageInstance.SetSounds (new string[]{
            "Common/good_job" , "Common/perfect" , "Common/great" , "Common/sparkling"
        });
        GamePageManager.gamePageInstance.PlayRandomSound ("default");
    }

    // 添加钻石
    public void AddDiamod (GameObject go) {
        // A child named "Diamods" must exist under the mouth container. At most 20 items can be
        // placed there; past that, only the error sound plays.
        Transform parentDiamod = mouthContainer.Find ("Diamods");
        if (parentDiamod.childCount < 20) {
            var img = go.transform.Find ("Icon").GetComponent<Image> ();
            // The new object copies the clicked button's "Icon" sprite and is named after it.
            var diamodObj = new GameObject (img.sprite.name);

            diamodObj.transform.parent = parentDiamod;
            // Each item's z is 0.01 lower than the previous one: the first is at 0, the third at
            // -0.02. This separates sprites that share sorting layer "UI" and order 5. The offset
            // is never reset while the popup lives.
            diamodObj.transform.localPosition = new Vector3 (0f, 0.6f, m_DiamodZOffset);
            m_DiamodZOffset -= 0.01f;
            diamodObj.transform.localScale = Vector3.one * 0.5f;

            var diamodSprite = diamodObj.AddComponent<SpriteRenderer> ();
            diamodSprite.material = diamodSpriteMat;

            diamodSprite.sprite = img.sprite;
            diamodSprite.sortingLayerName = "UI";
            diamodSprite.sortingOrder = 5;

            // The trigger `BoxCollider2D` and the `SpriteDrag` component added next make the
            // placed item draggable; the handlers below react to its drag events.
            var collider = diamodObj.AddComponent<BoxCollider2D> ();
            collider.isTrigger = true;
            var drager = diamodObj.AddComponent<SpriteDrag> ();
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1f;
            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2 (-0.25f, 0.25f);
            // On release, the item's scale returns to 0.5 and the point under it is tested against
            // colliders on the "UI" layer. If nothing is hit, the item is removed with a 0.5 s
            // shrink.
            drager.OnEndDragAction += (obj) => {
                obj.transform.localScale = Vector3.one * 0.5f;

                Collider2D[] cols = Physics2D.OverlapPointAll (obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
                if (cols == null || cols.Length == 0) {
                    var temp = obj.transform;
                    Destroy (obj);
                    temp.DOScale (Vector3.zero, 0.5f)
                         .SetEase (Ease.InBack)
                         .OnComplete (() => Destroy (temp.gameObject));
                }
            };
            // While the item is dragged away from any UI-layer collider, its scale gets
            // sin(frameCount) × 0.1 added every frame, so it wobbles. Over a collider it snaps
            // back to 0.5.
            drager.OnDragAction += (obj) => {
                Collider2D[] cols = Physics2D.OverlapPointAll (obj.transform.position, 1 << LayerMask.NameToLayer ("UI"));
                if (cols == null || cols.Length == 0) {
                    float value = Mathf.Sin (Time.frameCount) * 0.1f;
                    drager.transform.localScale += new Vector3 (value, value, 0f);
                } else {
                    obj.transform.localScale = Vector3.one * 0.5f;
                }
            };

            // Random sounds
            GamePageManager.gamePageInstance.SetSounds (new string[]{
            "Common/good_job" , "Common/perfect" , "Common/great" , "Common/sparkling"
        });
            GamePageManager.gamePageInstance.PlayRandomSound ("default");

        }else {
            // Reached when 20 items are already placed.
            AudioManager.Instance.PlaySoundEffect ("UI/Error", soundDelayTime: 0.2f);
        }
    }

    // Close UI
    protected override void OnClose () {
        // The "default" random-sound counter is reset here as in `OnStart`, so the next opening
        // starts fresh.
        base.OnClose ();

        GamePageManager.gamePageInstance.ResetSoundRandCount ("default");
    }

}
