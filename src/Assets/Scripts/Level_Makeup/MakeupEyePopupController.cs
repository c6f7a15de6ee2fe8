/*
 * Runs an eye-makeup popup in which a tool bar slides into a second content strip and icon
 * handlers change the eyeshadow, sticker and eyelash sprites or spawn draggable gem stickers.
 * OnStart sets up a paint canvas from a preloaded mask texture and assigns the face layer sprites,
 * and OnShow opens the eyeshadow bar first. ShowSecondBar parks the previous bar off screen before
 * adopting the new one, so secondContent holds one bar at a time. The chosen sticker and eyeshadow
 * indices are kept and handed to the game view on close, and Clear wipes the paint, the eyeshadow,
 * the sticker and every gem.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;


/*
 *  化妆界面 眼影
 */
public class MakeupEyePopupController : BasePopUp
{

    [Space]
    public Transform eyeContainer;
    public RectTransform secondContent;
    public RectTransform eyeShadowIcon;
    public RectTransform eyeshadowStickercolorIcons; //眼影  贴纸 色号 图标
    public RectTransform eyelashIcons;
    public RectTransform tiezhiIcons;



    public RenderTexturePainter eyeshadowPaint;
    public Image m_FaceLayer1;
    public SpriteRenderer eye;
    public SpriteRenderer stick;
    public SpriteRenderer eyelash;
    public SpriteRenderer m_Eyelid;
    public SpriteRenderer m_EyeShadow;
    public SpriteRenderer m_FaceLayer2;

    public Material diamodSpriteMat;
    public RectTransform handTip;

    #region 眼影
    Color32[] eyeshadowColors = new Color32[] { new Color32(0xFF, 0xB3, 0x2F, 0xFF), new Color32(0xEA, 0x9F, 0x00, 0xFF), new Color32(0xF0, 0x2E, 0x00, 0xFF), new Color32(0xE8, 0x00, 0x8E, 0xFF), new Color32(0xE8, 0x00, 0xE9, 0xFF), new Color32(0xA0, 0x00, 0xF1, 0xFF), new Color32(0x0B, 0x00, 0xF1, 0xFF), new Color32(0x04, 0x85, 0xC7, 0xFF), new Color32(0x00, 0xB1, 0xF1, 0xFF), new Color32(0x03, 0xFA, 0xC5, 0xFF), new Color32(0x03, 0xFA, 0x8F, 0xFF), new Color32(0x00, 0xDD, 0x49, 0xFF), new Color32(0x00, 0xF2, 0x01, 0xFF), new Color32(0xCA, 0x74, 0x00, 0xFF), new Color32(0x9A, 0xBD, 0x07, 0xFF), new Color32(0xDC, 0xEE, 0x11, 0xFF), new Color32(0xFF, 0xDE, 0x2A, 0xFF), new Color32(0xA4, 0x00, 0x00, 0xFF), new Color32(0x92, 0x00, 0x33, 0xFF), new Color32(0x87, 0xA7, 0x00, 0xFF), new Color32(0x1F, 0xCA, 0x00, 0xFF), new Color32(0x8D, 0x9C, 0x0D, 0xFF), new Color32(0x9E, 0x5B, 0x01, 0xFF), new Color32(0x82, 0x00, 0xD2, 0xFF), new Color32(0x04, 0x02, 0xFF, 0xFF), new Color32(0x00, 0x6D, 0xF6, 0xFF), new Color32(0x00, 0xAA, 0xE3, 0xFF), new Color32(0x00, 0xD3, 0xBB, 0xFF), new Color32(0xF8, 0x03, 0x02, 0xFF), new Color32(0xD1, 0xB4, 0x5C, 0xFF) };

    /// <summary>
    /// All four tool bars start hidden, and each stays hidden until ShowSecondBar activates it.
    /// </summary>
    void Awake()
    {
        eyeShadowIcon.gameObject.SetActive(false);
        eyeshadowStickercolorIcons.gameObject.SetActive(false);
        eyelashIcons.gameObject.SetActive(false);
        tiezhiIcons.gameObject.SetActive(false);
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(eyeShadowIcon);
        UnlockToolIcons(eyeshadowStickercolorIcons);
        UnlockToolIcons(eyelashIcons);
        UnlockToolIcons(tiezhiIcons);
    }

    /// <summary>
    /// checkViewLoaded is assigned before the base Start coroutine is returned, because OnStart
    /// reads its loadedTexture2D.
    /// </summary>
    protected override IEnumerator Start()
    {
        checkViewLoaded = MakeupPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {

        base.OnStart();
        // The mask and the paint type are set before Init. _BlendSrc is set on the canvas material
        // only after Init.
        eyeshadowPaint.maskTexture = checkViewLoaded.loadedTexture2D["Level_Makeup/eyeshadowpopup/eyeshadow_1.png"];
        eyeshadowPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
        eyeshadowPaint.Init();
        eyeshadowPaint.canvasMat.SetFloat("_BlendSrc", 1);

        m_FaceLayer1.sprite = loadedSprite["Level_Makeup/eyeshadowpopup/face_layer1.png"];
        m_FaceLayer2.sprite = loadedSprite["Level_Makeup/eyeshadowpopup/face_layer2.png"];

        // The "default" random-sound counter is reset when the popup starts, and OnClose resets it
        // again.
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
    }

    protected override void OnShow()
    {
        base.OnShow();
        ShowSecondBar(eyeShadowIcon);
    }

    public void ShowSecondBar(RectTransform bar)
    {
        ClearSecondBarContent();

        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // The bar starts 30% of its own width to the right of its final spot. For example, a bar
        // 400 wide starts at x = 120 and is then tweened to x = 0.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);


        //该new Vector2(bar.sizeDelta.x, 0) 中 0 是顶部bar起始高度 后面可做变量 期望第二个bar高度 == 第一个bar高度
        //  当前  顶部栏==第一个栏==114   第二个栏=115   未统一  故写值0   没办法
        // 该限制 是因为 第二个栏 滑出  会穿过第一个栏   要求 滑出的图片 无法在第一个图片的下面
        // 解决方法 就是  顶部图片高度统一

        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        // The strip takes the bar's width and keeps its own height, then snaps back to the origin.
        secondContent.anchoredPosition = Vector2.zero;

        // DOKill stops any unfinished slide on this bar, so reopening it quickly does not leave
        // two tweens driving x. The new slide waits 0.1 s, runs for one second, and overshoots
        // with OutBack.
        bar.DOKill();
        bar.DOAnchorPosX(0, 1).SetDelay(0.1f).SetEase(Ease.OutBack);

        if (bar == eyeShadowIcon)
        {
            // While the eyeshadow bar is up, every Collider2D under eyeContainer is disabled,
            // including inactive ones. Any other bar enables them again.
            foreach (var item in eyeContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = false;
            }

            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                // The hint moves by (50, 50) over 0.85 s, loops four times and then destroys
                // itself. Once it is destroyed, the handTip check fails, so the hint never
                // returns.
                handTip.DOAnchorPos(handTip.anchoredPosition + new Vector2(50, 50), 0.85f).SetLoops(4).OnComplete(() => { Destroy(handTip.gameObject); });
            }

        }
        else
        {
            foreach (var item in eyeContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = true;
            }

            if (handTip)
            {
                // Picking any non-eyeshadow bar removes the hint at once, even if its loops have
                // not finished.
                Destroy(handTip.gameObject);
            }
        }
    }

    void ClearSecondBarContent()
    {
        if (secondContent.childCount > 0)
        {
            // Only child 0 is handled, which relies on ShowSecondBar keeping a single bar in the
            // strip. The bar is moved back under the popup, placed at (2000, 2000) and
            // deactivated, so it can be shown again later.
            RectTransform child = secondContent.GetChild(0) as RectTransform;

            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000, 2000);
            child.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild(0) == eyeShadowIcon)
        {
        }
    }

    /// <summary>
    /// This is 0 until ChangeEyeshadow runs, and OnClose passes it on as it stands.
    /// </summary>
    int m_CurrentSelectedEyeshadowIndex;

    public void ChangeEyeshadow(int index)
    {
        m_CurrentSelectedEyeshadowIndex = index;

        // The path comes from the index, so index 3 loads "eye_shadow3.png". The sprite is loaded
        // into m_EyeShadow by a coroutine.
        string texPath = "Level_Makeup/eyeshadowpopup/eyeshadow/eye_shadow" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(texPath, m_EyeShadow));

        Vector3 position = Vector3.zero;
        // Each style has its own local offset, and indices 5/6, 7/8 and 13/14 share one. Any index
        // outside 1–15 leaves the shadow at the zero position.
        switch (index)
        {
            case 1: position.x = -0.069f; position.y = -0.138f; break;
            case 2: position.x = -0.029f; position.y = -0.268f; break;
            case 3: position.x = 0.017f; position.y = -0.239f; break;
            case 4: position.x = -0.075f; position.y = -0.098f; break;
            case 5: case 6: position.x = -0.14f; position.y = -0.1f; break;
            case 7: case 8: position.x = 0; position.y = -0.3f; break;
            case 9: position.x = -0.206f; position.y = -0.138f; break;
            case 10: position.x = -0.2f; position.y = -0.07f; break;
            case 11: position.x = -0.214f; position.y = -0.091f; break;
            case 12: position.x = 0.02f; position.y = -0.331f; break;
            case 13: case 14: position.x = -0.206f; position.y = -0.03f; break;
            case 15: position.x = -0.114f; position.y = -0.138f; break;

        }
        m_EyeShadow.transform.localPosition = position;

        GamePageManager.gamePageInstance.SetSounds("Common/perfect", "Common/stunning", "Common/nice", "Common/amazing");
        GamePageManager.gamePageInstance.PlayRandomSound();
    }
    #endregion

    /// <summary>
    /// This stays -1 until a sticker is chosen, so OnClose reports -1 when none was picked. Clear
    /// removes the sprite but does not reset this index.
    /// </summary>
    int m_CurrentSelectStickIndex = -1;
    #region 粘贴

    public void ChangeEyeStick(int index)
    {
        string texPath = "Level_Makeup/eyeshadowpopup/stick/texture" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(texPath, stick));

        // This default position applies to any index without a case, such as 1, 3, 4 or 10. Every
        // position uses z = -0.1.
        Vector3 position = new Vector3(-0.16f, -0.12f, -0.1f);

        m_CurrentSelectStickIndex = index;
        switch (index)
        {
            case 2: position = new Vector3(0.81f, -0.12f, -0.1f); break;

            case 5: position = new Vector3(-0.16f, 0.59f, -0.1f); break;
            case 6: position = new Vector3(-0.16f, 0.2f, -0.1f); break;
            case 7: position = new Vector3(-0.16f, 0.34f, -0.1f); break;
            case 8: position = new Vector3(0.11f, -0.18f, -0.1f); break;
            case 9: position = new Vector3(-0.3f, -0.28f, -0.1f); break;

            case 11: position = new Vector3(-0.4f, 0.59f, -0.1f); break;
            case 12: position = new Vector3(-0.32f, 0.18f, -0.1f); break;
            case 13: position = new Vector3(-0.19f, 0.42f, -0.1f); break;
        }
        stick.transform.localPosition = position;

        GamePageManager.gamePageInstance.SetSounds("Common/perfect", "Common/stunning", "Common/nice", "Common/amazing");
        GamePageManager.gamePageInstance.PlayRandomSound();
    }
    #endregion

    #region 眼睫毛
    public void ChangeEyelash(GameObject go)
    {
        // The suffix after the last underscore picks the texture, so a button named "Lash_3" loads
        // "eyelash_3.png". If the name has no underscore, LastIndexOf gives -1 and the whole name
        // is used.
        var eyelashName = go.name.Substring(go.name.LastIndexOf("_") + 1);
        var texPath = "Level_Makeup/eyeshadowpopup/eyelash/eyelash_" + eyelashName + ".png";

        StartCoroutine(LoadSpriteAndReplace(texPath, eyelash));
        GamePageManager.gamePageInstance.SetSounds("Common/perfect", "Common/stunning", "Common/nice", "Common/amazing");
        GamePageManager.gamePageInstance.PlayRandomSound();
    }
    #endregion

    #region 贴片
    //钻石
    float m_DiamodZOffset = 0;
    /// <summary>
    /// Gems live under the "Diamods" child of eyeContainer, with at most 20 at a time. A tap past
    /// that limit plays the error sound and adds nothing.
    /// </summary>
    public void AddDiamod(GameObject go)
    {
        Transform dimams = eyeContainer.Find("Diamods");

        if (dimams.childCount < 20)
        {
            //播放声
            GamePageManager.gamePageInstance.SetSounds("Common/perfect", "Common/stunning", "Common/nice", "Common/amazing");
            GamePageManager.gamePageInstance.PlayRandomSound();

            Image image = go.transform.Find("Icon").GetComponent<Image>();

            // The gem is named after the icon's sprite and appears at (0, 0.6) at half scale.
            var diamod = new GameObject(image.sprite.name);
            diamod.transform.parent = dimams;
            diamod.transform.localPosition = new Vector3(0, 0.6f, m_DiamodZOffset);
            // Each new gem's z steps back by 0.00001, which gives later gems a slightly different
            // depth from earlier ones.
            m_DiamodZOffset -= 0.00001f;
            diamod.transform.localScale = Vector3.one * 0.5f;
            var sr = diamod.AddComponent<SpriteRenderer>();
            sr.material = diamodSpriteMat;
            sr.sprite = image.sprite;
            sr.sortingLayerName = "UI";
            sr.sortingOrder = 5;
            // The trigger collider lets the SpriteDrag pick up the gem, and it is also what
            // Clear's collider toggling reaches through eyeContainer.
            var collider = diamod.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;



            // The drag ignores UGUI checks, holds the gem's origin point, and offsets it by
            // (-0.25, 0.25) with a z offset of -1.
            var drager = diamod.AddComponent<SpriteDrag>();
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1f;

            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2(-0.25f, 0.25f);

            // On release the scale resets to 0.5. If no collider on the "UI" layer lies under the
            // gem's position, the gem is removed.
            drager.OnEndDragAction += (obj) =>
            {
                obj.transform.localScale = Vector3.one * 0.5f;
                Collider2D[] cols = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));

                if (cols == null || cols.Length == 0)
                {
                    var temp = obj.transform;
                    Destroy(obj);
                    temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() => { Destroy(temp.gameObject); });
                }
            };

            // While the gem is dragged outside any "UI" collider, its scale grows by
            // sin(frameCount) * 0.1 each frame, up to ±0.1 per frame and summed over frames, so it
            // wobbles. Over a collider it snaps back to 0.5.
            drager.OnDragAction += (obj) =>
            {
                Collider2D[] cols = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
                if (cols == null || cols.Length == 0)
                {
                    float off = Mathf.Sin(Time.frameCount) * 0.1f;
                    drager.transform.localScale += new Vector3(off, off, 0);
                }
                else
                {
                    obj.transform.localScale = Vector3.one * 0.5f;
                }
            };

        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error");
        }
    }
    #endregion

    protected override void OnClose()
    {
        base.OnClose();
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");

        // The popup passes itself, the sticker index and the eyeshadow index to RefreshEyeStyle.
        MakeupPageManager.Instance.gameViewController.RefreshEyeStyle(this, m_CurrentSelectStickIndex, m_CurrentSelectedEyeshadowIndex);
    }

    public void Clear()
    {
        //{ 贴纸色素
        eyeshadowPaint.ClearCanvas();
        // The painted strokes and the eyeshadow sprite are cleared, but the eyelash sprite and
        // both stored indices are left as they are.
        m_EyeShadow.sprite = null;
        //}

        //{钻石贴片 
        List<GameObject> childs = new List<GameObject>();
        Transform dimams = eyeContainer.Find("Diamods");

        // Gem objects are first copied into a list, and only then destroyed, so the loop does not
        // walk the children while they are being removed.
        for (int i = 0; i < dimams.childCount; i++)
        {
            childs.Add(dimams.GetChild(i).gameObject);
        }

        foreach (var item in childs)
        {
            Destroy(item);
        }
        //}
        stick.sprite = null;
    }


}
