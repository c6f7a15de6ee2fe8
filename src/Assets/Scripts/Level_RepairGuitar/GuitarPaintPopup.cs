/*
 * A painting popup for the guitar: the player paints on a render-texture canvas, picks pen
 * colours, swaps one sticker sprite and adds draggable diamod sprites. It then captures the
 * painted area as a texture when the popup closes. OnStart sets up the painter and loads sprites
 * by name. ShowSecondBar keeps exactly one tool bar inside secondContent, and Update paints only
 * while that bar is eyeShadowIcon and no IapPopUp is open. Close renders screenShotCamera into a
 * temporary render texture and crops it to m_ScreenTexture, which OnClose hands to the view
 * controller.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class GuitarPaintPopup : BasePopUp {
	[Space]
	public Transform eyeContainer;
	public Camera screenShotCamera;
	public Transform rect;
	public RectTransform secondContent;
	public RectTransform eyeShadowIcon;
	public RectTransform eyeshadowStickercolorIcons;
	public RectTransform eyelashIcons;
	public RectTransform tiezhiIcons;
	public RenderTexturePainter m_GuitarPaint;
	public SpriteRendererInfo[] m_SpriteRenddererList;
	public ImageInfo[] m_ImageList;
	public SpriteRenderer m_Sticker;
	public Material diamodSpriteMat;
	public RectTransform handTip;
	/// <summary>
	/// Palette indexed by the number after the last underscore in a colour button's name (see
	/// ChangeEyeshadowColor). It has 30 entries, so valid indices are 0–29 and any other suffix
	/// throws an IndexOutOfRangeException.
	/// </summary>
	Color32[] eyeshadowColors = new Color32[] 
	{
		new Color32 (255, 179, 47, 255), 
		new Color32 (234, 159, 0, 255), 
		new Color32 (240, 46, 0, 255), 
		new Color32 (232, 0, 142, 255), 
		new Color32 (232, 0, 233, 255), 
		new Color32 (160, 0, 241, 255), 
		new Color32 (11, 0, 241, 255), 
		new Color32 (4, 133, 199, 255), 
		new Color32 (0, 177, 241, 255), 
		new Color32 (3, 250, 197, 255), 
		new Color32 (3, 250, 143, 255), 
		new Color32 (0, 221, 73, 255), 
		new Color32 (0, 242, 1, 255), 
		new Color32 (202, 116, 0, 255), 
		new Color32 (154, 189, 7, 255), 
		new Color32 (220, 238, 17, 255), 
		new Color32 (255, 222, 42, 255), 
		new Color32 (164, 0, 0, 255), 
		new Color32 (146, 0, 51, 255), 
		new Color32 (135, 167, 0, 255), 
		new Color32 (31, 202, 0, 255), 
		new Color32 (141, 156, 13, 255), 
		new Color32 (158, 91, 1, 255), 
		new Color32 (130, 0, 210, 255), 
		new Color32 (4, 2, 255, 255), 
		new Color32 (0, 109, 246, 255), 
		new Color32 (0, 170, 227, 255), 
		new Color32 (0, 211, 187, 255),
		new Color32 (248, 3, 2, 255),
		new Color32 (209, 180, 92, 255)
	};

	/// <summary>
	/// Both bars start hidden, so they only appear once ShowSecondBar parents one of them into
	/// secondContent.
	/// </summary>
	void Awake ()
	{
		eyeShadowIcon.gameObject.SetActive (false);
		eyeshadowStickercolorIcons.gameObject.SetActive (false);
	}

	protected override void OnUnlockContents ()
	{
		UnlockToolIcons (eyeShadowIcon);
		UnlockToolIcons (eyeshadowStickercolorIcons);
	}

	protected override IEnumerator Start(){
		return base.Start();
	}

	protected override void OnStart ()
	{
		base.OnStart ();
		// The painter gets its mask and paint type before Init, and canvasMat is touched only
		// after Init.
		m_GuitarPaint.maskTexture = BasePageManager.loadedTexture2D ["Level_RepairGuitar/GuitarPaintPopup/Shadow.png"];
		m_GuitarPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
		m_GuitarPaint.Init ();
		m_GuitarPaint.canvasMat.SetFloat("_BlendSrc",1f);
		GamePageManager.gamePageInstance.ResetSoundRandCount ("default");

		// Sprites are looked up by each entry's m_ImageName; every name must already be a key in
		// loadedSprite.
		for (int i = 0; i < m_SpriteRenddererList.Length; i++) {
			m_SpriteRenddererList [i].m_SpriteRenderer.sprite = loadedSprite [m_SpriteRenddererList [i].m_ImageName];
		}
		for (int j = 0; j < m_ImageList.Length; j++) {
			m_ImageList [j].m_Image.sprite = loadedSprite [m_ImageList [j].m_ImageName];
			m_ImageList [j].m_Image.SetNativeSize ();
		}
	}

	protected override void OnShow ()
	{
		base.OnShow ();
		ShowSecondBar (eyeShadowIcon);
	}

	/// <summary>
	/// ClearSecondBarContent runs first so secondContent holds at most one bar, which Update relies
	/// on when it checks child 0. The bar starts 0.3 × its width to the right, e.g. width 400
	/// starts at x = 120, and eases to 0 over 1 s after a 0.1 s delay. DOKill stops any slide
	/// already running on it.
	/// </summary>
	public void ShowSecondBar (RectTransform bar) {
		ClearSecondBarContent ();
		bar.gameObject.SetActive (true);
		bar.SetParent (secondContent);
		bar.localScale = Vector3.one;
		bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f , 0f);
		secondContent.sizeDelta = new Vector2 (bar.sizeDelta.x, secondContent.sizeDelta.y);
		secondContent.anchoredPosition = Vector2.zero;
		bar.DOKill ();
		bar.DOAnchorPosX (0f, 1f).SetDelay(0.1f).SetEase (Ease.OutBack);
		// While the paint bar is shown, every Collider2D under eyeContainer, inactive ones
		// included, is disabled so those items can't be picked up. Any other bar re-enables them.
		if (bar == eyeShadowIcon) {
			Collider2D[] cols = eyeContainer.GetComponentsInChildren<Collider2D> (true);
			foreach(Collider2D col in cols){
				col.enabled = false;
			}
			if (handTip) {
				handTip.gameObject.SetActive (true);
				// The hint moves by (50, 50) over 0.85 s, restarts 4 times (about 3.4 s) and then
				// destroys itself. Choosing another bar destroys it at once, and Unity's
				// destroyed-object check makes later `if (handTip)` tests false.
				handTip.DOAnchorPos (handTip.anchoredPosition + new Vector2 (50, 50), 0.85f).SetLoops (4, LoopType.Restart).OnComplete (() => {
					Destroy (handTip.gameObject);
				});
			}
		} else {
			Collider2D[] cols = eyeContainer.GetComponentsInChildren<Collider2D> (true);
			foreach(Collider2D col in cols){
				col.enabled = true;
			}
			if (handTip) {
				Destroy (handTip.gameObject);
			}
		}
	}

	/// <summary>
	/// Only child 0 is parked: it goes back under the popup, moves off to (2000, 2000) and is
	/// deactivated.
	/// </summary>
	private void ClearSecondBarContent () {
		if (secondContent.childCount > 0) {
			RectTransform bar = secondContent.GetChild (0) as RectTransform;
			bar.SetParent(transform);
			bar.anchoredPosition = new Vector2 (2000, 2000);
			bar.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Strokes continue on every frame the button is held. GetMouseButton is false on the release
	/// frame, so the else branch fires exactly once to end the stroke.
	/// </summary>
	void Update () {
		if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild(0) == eyeShadowIcon) {
			if (Input.GetMouseButton (0)) {
				m_GuitarPaint.Drawing (Input.mousePosition, null);
			} else if (Input.GetMouseButtonUp (0)) {
				m_GuitarPaint.EndDraw ();
			}
		}
	}

	/// <summary>
	/// The suffix "-1" selects the multicolour line mode; any other suffix is parsed as a palette
	/// index. For example "Color_3" gives "3" and penColor = eyeshadowColors[3]. A name with no
	/// underscore gives LastIndexOf = -1, so the whole name is parsed.
	/// </summary>
	public void ChangeEyeshadowColor(GameObject go) {
		string goName = go.name.Substring (go.name.LastIndexOf ("_") + 1);
		if (goName == "-1") {
			m_GuitarPaint.paintType = RenderTexturePainter.PaintType.DrawColorfulLine;
		} else {
			m_GuitarPaint.paintType = RenderTexturePainter.PaintType.DrawLine;
			m_GuitarPaint.penColor = eyeshadowColors [int.Parse (goName)];
		}
		// The praise list is replaced and one clip is picked under the "default" counter, which
		// OnStart and OnClose reset.
		GamePageManager.gamePageInstance.SetSounds (new string[] {
			"Common/lovely",
			"Common/perfect",
			"Common/sparkling",
			"Common/amazing",
			"Common/great"
		});
		GamePageManager.gamePageInstance.PlayRandomSound("default");
	}

	/// <summary>
	/// The suffix is shifted by one to build the file name, e.g. "Stick_0" loads Stick/1.png. The
	/// sprite is loaded by a coroutine, so m_Sticker changes only once loading finishes.
	/// </summary>
	public void ChangeStick(GameObject go) {
		string goName = go.name.Substring (go.name.LastIndexOf ("_") + 1);
		int stickId = int.Parse (goName) + 1;
		string path = "Level_RepairGuitar/GuitarPaintPopup/Stick/" + stickId + ".png";
		StartCoroutine (LoadSpriteAndReplace (path, m_Sticker, null));
		GamePageManager.gamePageInstance.SetSounds (new string[] {
			"Common/lovely",
			"Common/perfect",
			"Common/sparkling",
			"Common/amazing",
			"Common/great"
		});
		GamePageManager.gamePageInstance.PlayRandomSound("default");
	}

	/// <summary>
	/// This value is never reset, so each added diamod sits 0.01 lower in z than the one before,
	/// even after earlier ones are removed: the first is at 0, the third at -0.02.
	/// </summary>
	float m_DiamodZOffset;
	public void AddDiamod(GameObject go){
		Transform diamodsContainer = eyeContainer.Find ("Diamods");
		GamePageManager.gamePageInstance.SetSounds (new string[] {
			"Common/lovely",
			"Common/perfect",
			"Common/sparkling",
			"Common/amazing",
			"Common/great"
		});
		GamePageManager.gamePageInstance.PlayRandomSound("default");
		// Up to 20 diamods are allowed. At 20 or more children, only the error sound plays.
		if (diamodsContainer.childCount < 20) {
			Image iconImg = go.transform.Find ("Icon").GetComponent<Image> ();
			GameObject diamod = new GameObject (iconImg.sprite.name);
			diamod.transform.parent = diamodsContainer;
			diamod.transform.localPosition = new Vector3 (0, 0.6f, m_DiamodZOffset);
			m_DiamodZOffset -= 0.01f;
			diamod.transform.localScale = Vector3.one * 0.5f;
			SpriteRenderer sr = diamod.AddComponent<SpriteRenderer> ();
			sr.material = diamodSpriteMat;
			sr.sprite = iconImg.sprite;
			sr.sortingLayerName = "UI";
			sr.sortingOrder = 5;
			BoxCollider2D col = diamod.AddComponent<BoxCollider2D> ();
			col.isTrigger = true;
			SpriteDrag drager = diamod.AddComponent<SpriteDrag>();
			drager.dragCheckUGUI = false;
			drager.dragOffsetZ = -1;
			drager.isDragOriginPoint = true;
			drager.dragOffset = new Vector2(-0.25f , 0.25f);
			// After a drop the scale goes back to 0.5. If no collider on the UI layer lies under
			// the diamod, its SpriteDrag component is removed so it can't be grabbed again. The
			// object then shrinks to zero over 0.5 s and is destroyed.
			drager.OnEndDragAction += (SpriteDrag obj) => {
				obj.transform.localScale = Vector3.one * 0.5f;
				Collider2D[] cols = Physics2D.OverlapPointAll(obj.transform.position , 1 << LayerMask.NameToLayer("UI"));
				if(cols == null || cols.Length == 0){
					Transform temp = obj.transform;
					Destroy(obj);
					temp.DOScale(Vector3.zero , 0.5f).SetEase(Ease.InBack).OnComplete(delegate() {
						Destroy(temp.gameObject);
					});
				}
			};
			// While a diamod is dragged off every UI-layer collider, sin(frameCount) × 0.1 is
			// added to its scale each frame, so it jitters. Over a collider it snaps back to 0.5.
			drager.OnDragAction += (SpriteDrag obj) => {
				Collider2D[] cols = Physics2D.OverlapPointAll(obj.transform.position , 1 << LayerMask.NameToLayer("UI"));
				if(cols == null || cols.Length == 0){
					float factor = Mathf.Sin(Time.frameCount) * 0.1f;
					drager.transform.localScale += new Vector3(factor,factor,0);
				}else{
					obj.transform.localScale = Vector3.one * 0.5f;
				}
			};
		} else {
			AudioManager.Instance.PlaySoundEffect("UI/Error", 1f, 0.2f);
		}
	}

	private Texture2D m_ScreenTexture;
	/// <summary>
	/// Anti-aliasing is switched off during the capture and restored afterwards. The target is
	/// cleared to transparent white so unpainted pixels stay transparent. Child 0 of rect is the
	/// top-left corner and child 1 the bottom-right corner in screen space. For example (100, 800)
	/// and (500, 200) give x 100, y 200, width 400, height 600. The crop is projected with
	/// Camera.main, so it lines up only if screenShotCamera frames the scene the same way.
	/// </summary>
	public override void Close ()
	{
		int cachedAntiAliasing = QualitySettings.antiAliasing;
		QualitySettings.antiAliasing = 0;
		var renderTexture = new RenderTexture(Screen.width , Screen.height , 0);
		Graphics.SetRenderTarget (renderTexture);
		GL.Clear (true, true, new Color (1, 1, 1, 0));
		RenderTexture.active = null;
		Vector3 corner0 = rect.GetChild (0).position;
		Vector3 corner1 = rect.GetChild (1).position;
		var shotRect = new Rect ();

		corner0 = Camera.main.WorldToScreenPoint (corner0);
		corner1 = Camera.main.WorldToScreenPoint (corner1);

		shotRect.x = corner0.x;
		shotRect.y = corner1.y;
		shotRect.width = corner1.x - corner0.x;
		shotRect.height = corner0.y - corner1.y;

		screenShotCamera.gameObject.SetActive (true);
		screenShotCamera.targetTexture = renderTexture;
		screenShotCamera.Render ();
		RenderTexture.active = renderTexture;

		m_ScreenTexture = new Texture2D ((int)shotRect.width, (int)shotRect.height, TextureFormat.ARGB32, false);
		m_ScreenTexture.ReadPixels (shotRect, 0, 0, false);
		m_ScreenTexture.Apply ();
		RenderTexture.active = null;
		renderTexture.Release ();
		Destroy (renderTexture);
		// The capture camera is destroyed here, so this capture can run only once per popup.
		Destroy (screenShotCamera.gameObject);

		QualitySettings.antiAliasing = cachedAntiAliasing;
		base.Close ();
	}

	/// <summary>
	/// m_ScreenTexture is filled in Close before base.Close is called, and it is passed on here.
	/// </summary>
	protected override void OnClose ()
	{
		base.OnClose ();
		GamePageManager.gamePageInstance.ResetSoundRandCount ("default");
		RepairGuitarPageManager.Instance.viewController.RefreshGuitarStyle (this,m_ScreenTexture);
	}

	/// <summary>
	/// Only the painted canvas and the sticker are cleared; diamods under eyeContainer stay.
	/// </summary>
	public void Clear () {
		m_GuitarPaint.ClearCanvas ();
		m_Sticker.sprite = null;
	}
}
