/*
 * Draws a repairable guitar from separate sprite renderers for body, neck, cracks, glue, sling,
 * wire, custom paint and stickers. Callers swap sprites and toggle pieces as each repair step is
 * done. SaveGuitar and LoadGuitar keep the painted texture as a PNG and the chosen sticker index
 * in PlayerPrefs, and loading resizes the paint to the screen. ScreenShotGuitarForShow renders the
 * dedicated camera into a temporary render texture and saves the area between two marker children.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Guitar : MonoBehaviour {

    public SpriteRenderer m_GuitarShank;//指板
    public SpriteRenderer m_GuitarBoday;//琴箱
    public SpriteRenderer m_Crack1;//裂痕
    public SpriteRenderer m_Crack2;//裂痕
    public SpriteRenderer m_Crack3;//裂痕
    public SpriteRenderer m_Glue;//胶水
    public SpriteRenderer m_Sling;//绑带
    public SpriteRenderer m_Sling_Broken1;//绑带 破损
    public SpriteRenderer m_Sling_Broken2;//绑带 破损
    public SpriteRenderer m_Wire;//亮铜丝
    public SpriteRenderer m_CustomPaint;//自定义涂鸦

    public Transform m_PasterContainer;//贴纸容器
    public Material m_PasterSpriteMat;//贴纸材质

    /// <summary>
    /// Stays -1 until the GameObject overload of AddPaster records a sticker, and SaveGuitar stores
    /// it as is.
    /// </summary>
    private int m_PasterIndex = -1;//记录当前贴纸下标
    public Camera m_ScreenShotCamera;
    /// <summary>
    /// Its first child marks the top-left corner and its second the bottom-right corner of the
    /// captured area.
    /// </summary>
    public Transform m_Rect;//截图的区域

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 设置琴箱和指板贴图
    /// </summary>
    /// <param name="guitarBody"></param>
    /// <param name="guitarShank"></param>
    public void SetGuitarBoday(Sprite guitarBody, Sprite guitarShank)
    {
        m_GuitarBoday.sprite = guitarBody;
        m_GuitarShank.sprite = guitarShank;
    }

    /// <summary>
    /// 设置断裂的吉他琴箱和指板
    /// </summary>
    /// <param name="guitarBody"></param>
    /// <param name="guitarShank"></param>
    /// <param name="crack1"></param>
    /// <param name="crack2"></param>
    /// <param name="crack3"></param>
    public void SetGuitarCrashed(Sprite guitarBody,Sprite guitarShank, Sprite crack1,Sprite crack2,Sprite crack3)
    {
        // Reuses SetGuitarBoday for body and neck, then sets the three crack overlays.
        SetGuitarBoday(guitarBody, guitarShank);
        m_Crack1.sprite = crack1;
        m_Crack2.sprite = crack2;
        m_Crack3.sprite = crack3;
    }

    /// <summary>
    /// 设置带有开裂的绑带
    /// </summary>
    /// <param name="sling"></param>
    public void SetBrokenSling(Sprite sling1, Sprite sling2)
    {
        // Both broken halves are shown and the intact sling hidden, and SetRepairSling reverses
        // this.
        m_Sling_Broken1.gameObject.SetActive(true);
        m_Sling_Broken2.gameObject.SetActive(true);
        m_Sling.gameObject.SetActive(false);

        m_Sling_Broken1.sprite = sling1;
        m_Sling_Broken2.sprite = sling2;
    }

    /// <summary>
    /// 设置修复后的绑带
    /// </summary>
    /// <param name="sling"></param>
    public void SetRepairSling(Sprite sling)
    {
        m_Sling_Broken1.gameObject.SetActive(false);
        m_Sling_Broken2.gameObject.SetActive(false);
        m_Sling.gameObject.SetActive(true);
        m_Sling.sprite = sling;
    }

    /// <summary>
    /// 修复金属丝
    /// </summary>
    /// <param name="wire"></param>
    public void SetRepairWire(Sprite wire)
    {
        m_Wire.sprite = wire;
    }

    /// <summary>
    /// 修复断裂的指板
    /// </summary>
    /// <param name="guitarShank"></param>
    public void SetRepairFromCrashed(Sprite guitarShank)
    {
        // A null sprite leaves the current neck unchanged.
        if(guitarShank!=null)
            m_GuitarShank.sprite = guitarShank;
    }

    /// <summary>
    /// 隐藏裂痕
    /// </summary>
    public void SetCrackFadeOut()
    {
        m_Crack1.gameObject.SetActive(false);
        m_Crack2.gameObject.SetActive(false);
        m_Crack3.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置胶水出现动画
    /// </summary>
    /// <param name="sprite"></param>
    public void SetGlueComout(Sprite sprite)
    {
        m_Glue.gameObject.SetActive(true);
        m_Glue.sprite = sprite;
        // Alpha starts at 0 so the glue fades in over 0.5 s.
        m_Glue.color = new Color(1, 1, 1, 0);
        m_Glue.DOFade(1, 0.5f);
        m_Glue.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置隐藏胶水
    /// </summary>
    public void SetGlueHide()
    {
        m_Glue.gameObject.SetActive(false);
    }

    /// <summary>
    /// 添加贴纸
    /// </summary>
    /// <param name="paster"></param>
    public void AddPaster(GameObject paster)
    {
        //add sound
        GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/amazing", "Common/perfect", "Common/lovely" });
        GamePageManager.gamePageInstance.PlayRandomSound("default");

        //每次只能有个贴纸
        BasePageManager.DestoryAllChild(m_PasterContainer.gameObject);

        // The container is cleared just before, so this overload keeps at most one sticker. The
        // prefab must have a child named Icon with an Image, whose sprite becomes the sticker and
        // names the new object.
        Image img = paster.transform.Find("Icon").GetComponent<Image>();
        GameObject pasterTemp = new GameObject(img.sprite.name);
        pasterTemp.transform.parent = m_PasterContainer;
        pasterTemp.transform.localPosition = new Vector3(0, 0,0);
        pasterTemp.transform.localScale = Vector3.one;
        pasterTemp.transform.localRotation = Quaternion.Euler(0, 0, 0);
        SpriteRenderer sr = pasterTemp.AddComponent<SpriteRenderer>();
        sr.material = m_PasterSpriteMat;
        sr.sprite = img.sprite;

        //截图层级
        if (m_ScreenShotCamera != null)
        {
            // With a screenshot camera present, the sticker goes on the screenshot layer so that
            // camera captures it.
            sr.gameObject.layer = LayerMask.NameToLayer("ScreenShotGuitarLayer");
            sr.sortingLayerName = "ScreenShotGuitarLayer";
            sr.sortingOrder = 1;

        }
        else
        {
            sr.sortingLayerName = "Default";
            sr.sortingOrder = 1;
        }

        // Skips the first five characters of the prefab name and parses the rest, e.g. "Item_12"
        // gives 12. A non-numeric remainder makes int.Parse throw.
        m_PasterIndex = int.Parse(paster.name.Substring(5));
    }

    /// <summary>
    /// 重载方法  不使用预制体传入图片
    /// </summary>
    /// <param name="sprite"></param>
    public void AddPaster(Sprite sprite)
    {
        // Unlike the other overload, this one neither clears existing stickers, sets the object
        // layer, nor updates m_PasterIndex.
        GameObject pasterTemp = new GameObject("p");
        pasterTemp.transform.parent = m_PasterContainer;
        pasterTemp.transform.localPosition = new Vector3(0, 0, 0);
        pasterTemp.transform.localScale = Vector3.one;
        pasterTemp.transform.localRotation = Quaternion.Euler(0, 0, 0);
        SpriteRenderer sr = pasterTemp.AddComponent<SpriteRenderer>();
        sr.material = m_PasterSpriteMat;

        sr.sprite = sprite;
        if (m_ScreenShotCamera != null)
        {
            sr.sortingLayerName = "ScreenShotGuitarLayer";
            sr.sortingOrder = 1;
        }
        else
        {
            sr.sortingLayerName = "Default";
            sr.sortingOrder = 1;
        }
    }

    /// <summary>
    /// 保存吉他数据
    /// </summary>
    public void SaveGuitar()
    {
        SaveToPng.SaveTextureToPNG(m_CustomPaint.sprite.texture, "guitar_custom_paint", null);
        PlayerPrefs.SetInt("guitar_paster_index", m_PasterIndex);
    }

    /// <summary>
    /// 加载吉他数据
    /// </summary>
    public void LoadGuitar()
    {
        //加载涂鸦
        byte[] bytes = FileUtil.LoadFile("guitar_custom_paint");
        // When no saved file exists, the current paint is left untouched.
        if (bytes != null)
        {

            Texture2D t = new Texture2D(1, 1);
            t.LoadImage(bytes);
            // Texture2D(1, 1) is only a starting size, because LoadImage resizes it to the stored
            // image.
            Sprite sp = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100);

            //适配问题  缩放图片大小
            float relScale = 1136f / Screen.height;
            float relScaleY = 1136f / Screen.height;
            // This ratio equals 1136/768. Height is scaled against 1136 unless the screen is
            // relatively wider, in which case width is scaled against 768. E.g. 1080 wide by 1920
            // high gives ratio 1.78 and scale 1136/1920 ≈ 0.59, while 1536 by 2048 gives 1.33 and
            // scale 768/1536 = 0.5.
            float oldRatio = 1.4791666f;//原始比例
            float currentRatio = (float)Screen.height / Screen.width;//当前比例
            if (currentRatio < oldRatio) {//等比例缩放
                relScale = 768f / Screen.width;
                relScaleY = 768f / Screen.width;
            }
            m_CustomPaint.transform.localScale = new Vector3(relScale, relScaleY, 1);

            m_CustomPaint.sprite = sp;
        }
    }

    /// <summary>
    /// 截图接口
    /// </summary>
    public void ScreenShotGuitarForShow()
    {
        //关闭抗锯齿
        int currentAntiAliasing = QualitySettings.antiAliasing;
        // Anti-aliasing is turned off for the capture, and the saved level is restored at the end.
        QualitySettings.antiAliasing = 0;

        //设置渲染
        RenderTexture temp_rt = new RenderTexture(Screen.width, Screen.height, 0);
        Graphics.SetRenderTarget(temp_rt);//set render texture object
        // Clears to transparent so pixels the camera does not draw stay transparent in the PNG.
        GL.Clear(true, true, new Color(1, 1, 1, 0));//clear render texture object
        RenderTexture.active = null;

        Vector3 topCorner = m_Rect.GetChild(0).position;
        Vector3 bottomCorner = m_Rect.GetChild(1).position;
        Rect shotRect = new Rect();
        // Screen coordinates start at the bottom-left, so y and height come from the bottom corner
        // upward. E.g. top (100, 900) and bottom (600, 200) give x 100, y 200, width 500, height
        // 700.
        topCorner = Camera.main.WorldToScreenPoint(topCorner);
        bottomCorner = Camera.main.WorldToScreenPoint(bottomCorner);


        //计算左上角与右下角的 计算出矩形的rect
        shotRect.x = topCorner.x;
        shotRect.y = bottomCorner.y;
        shotRect.width = bottomCorner.x - topCorner.x;
        shotRect.height = topCorner.y - bottomCorner.y;


        m_ScreenShotCamera.gameObject.SetActive(true);
        m_ScreenShotCamera.targetTexture = temp_rt;
        m_ScreenShotCamera.Render();

        // ReadPixels copies from the active render texture, so temp_rt has to be active here.
        RenderTexture.active = temp_rt;

        Texture2D temp_texture = new Texture2D((int)shotRect.width, (int)shotRect.height, TextureFormat.ARGB32, false);
        temp_texture.ReadPixels(shotRect, 0, 0, false);
        temp_texture.Apply();
        SaveToPng.SaveTextureToPNG(temp_texture, "Guitar_For_Show");

        RenderTexture.active = null;
        temp_rt.Release();
        Destroy(temp_rt);
        Destroy(temp_texture);
        // The screenshot camera object is destroyed afterwards, so this capture works once per
        // camera.
        Destroy(m_ScreenShotCamera.gameObject);
        QualitySettings.antiAliasing = currentAntiAliasing;

    }
   
}
