/*
 * Shows a two-sided character dialog UI driven by an XML file. InitDialog loads the file from
 * streaming assets in a coroutine, and ParseXml fills the fonts and a list of DialogData entries.
 * The ShowDialog variants then display an entry by index or play all entries in sequence, setting
 * texts and fonts, tweening scales and positions, starting a sound and loading a head icon.
 * HideAll turns every element off and stops the current entry's sound. m_Enable is false while
 * loading and blocks display, and m_DialogCoroutine holds the running display so a new request
 * stops the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour {
	public static DialogManager Instance;
	public RectTransform m_ContentLeftBg;
	public RectTransform m_ContentRightBg;
	public RectTransform m_LeftHeadIcon;
	public RectTransform m_RightHeadIcon;
	public RectTransform m_LeftNameTxt;
	public RectTransform m_RightNameTxt;
	public RectTransform m_LeftContentTxt;
	public RectTransform m_RightContentTxt;
	public RectTransform m_BtnNext;
	/// <summary>
	/// Invoked at most once per click-through: OnClickNext calls it, then clears it and disables
	/// the component.
	/// </summary>
	public Action OnNext;
	Font m_ContentFont;
	Font m_NameFont;
	static int s_DefaultNameFontSize = 48;
	static int s_DefaultContentFontSize = 28;
	/// <summary>
	/// The entry currently on screen, kept so HideAll can stop its sound; null after HideAll.
	/// </summary>
	DialogData m_CurrentDialog;

	public enum DISPLAY_TYPE {
		LEFT,
		RIGHT
	}

	List< DialogData > m_DialogDataList = new List< DialogData >();

	int m_DialogIndex = -1;
	/// <summary>
	/// Cleared by InitDialog while the XML loads and set again once it is parsed; ShowDialog(int)
	/// and the sequencing coroutine do nothing while it is false.
	/// </summary>
	bool m_Enable = true;
	/// <summary>
	/// The coroutine started by ShowDialog(int) or ChangeText, stopped before either starts a new
	/// one so an earlier timed hide cannot fire over a newer entry.
	/// </summary>
	Coroutine m_DialogCoroutine;

	void Awake( ) {
		// The last DialogManager to wake becomes the shared instance.
		Instance = this;
		HideAll( );
	}

	public static DialogManager GetInstance() {
		return Instance;
	}

	public void SetActive(bool active) {
		m_Enable = active;
	}

	public void InitDialog(string dialogXmlFilePath) {
		// Display stays blocked until LoadXmlFile has parsed the file, because loading finishes
		// frames later, not on return.
		m_Enable = false;
		StartCoroutine( LoadXmlFile( dialogXmlFilePath ) );
		m_DialogIndex = 0;
	}

	public IEnumerator LoadXmlFile(string dialogXmlFilePath) {
		XmlDocument xml = new XmlDocument( );
		xml.XmlResolver = null;
		XmlReaderSettings set = new XmlReaderSettings( );
		//忽略文档里面的注释
		set.IgnoreComments = true;
		// The path is appended directly to FileUtil.streamingAssetPath, so it must carry any
		// separator it needs.
		WWW www = new WWW( FileUtil.streamingAssetPath + dialogXmlFilePath);
		while( !www.isDone ) {
			yield return www;
			string allText = www.text;
			// The downloaded text is read through a StringReader with the comment-skipping
			// settings, then handed to ParseXml.
			xml.Load(XmlReader.Create(new System.IO.StringReader(www.text), set));
			ParseXml(xml);


			m_Enable = true;
		}
		www.Dispose();
	}

	/// <summary>
	/// Expects a root "dialog" whose children are "font" and "dialogs" elements; every child must
	/// be an element, because each foreach casts its nodes to XmlElement. Entries are appended, so
	/// parsing a second file adds to the existing list.
	/// </summary>
	public void ParseXml(XmlDocument xml) {
		XmlNodeList nodeList = xml.SelectSingleNode("dialog").ChildNodes;
		foreach (XmlElement xe in nodeList) {
			if(xe.Name.Equals("font")) {
				string fontPath = xe.GetAttribute("content_font_path");
				// The font paths are Resources paths; when name_font_path is absent the name text
				// reuses the content font.
				m_ContentFont = Resources.Load<Font>(fontPath);
				if(xe.HasAttribute("name_font_path")) {
					m_NameFont = Resources.Load<Font>(xe.GetAttribute("name_font_path"));
				} else {
					m_NameFont = m_ContentFont;
				}
			} else if(xe.Name.Equals("dialogs")) {
				XmlNodeList dialogNodeList = xe.ChildNodes;
				foreach (XmlElement child in dialogNodeList) {
					DialogData dialogData = new DialogData( );
					dialogData.m_SoundFilePath = child.GetAttribute("sound");
					// Parsed with the invariant culture, so "1.5" means one and a half seconds in
					// any locale; a missing attribute yields an empty string and makes float.Parse
					// throw.
					dialogData.m_Duration = float.Parse(child.GetAttribute("duration"), System.Globalization.CultureInfo.InvariantCulture);
					dialogData.m_HeadIcon = child.GetAttribute("head_icon");
					dialogData.m_Name = child.GetAttribute("name");
					string displayType = child.GetAttribute("display_type");
					// Any display_type other than the exact string "RIGHT", including a missing
					// one, gives LEFT.
					dialogData.m_DiaplayType = DISPLAY_TYPE.LEFT;
					if(displayType.Equals("RIGHT")) {
						dialogData.m_DiaplayType = DISPLAY_TYPE.RIGHT;

					}

					XmlElement nameElem = child.SelectSingleNode("name") as XmlElement;
					if(nameElem != null) {
						// Text inside a child "name" element overrides the name attribute read
						// above.
						dialogData.m_Name = nameElem.InnerText;
						dialogData.m_NameFontSize = s_DefaultNameFontSize;
						if(nameElem.HasAttribute("font_size")) {
							dialogData.m_NameFontSize = int.Parse(nameElem.GetAttribute("font_size"));
						}

						dialogData.m_NameShadow = false;
						if(nameElem.HasAttribute("shdow")) {
							// Only the integer 1 turns the flag on; other integers give false and
							// non-numeric text throws.
							dialogData.m_NameShadow = (int.Parse(nameElem.GetAttribute("shdow")) == 1);
						}

						dialogData.m_NameOutline = false;
						if(nameElem.HasAttribute("outline")) {
							dialogData.m_NameOutline = (int.Parse(nameElem.GetAttribute("outline")) == 1);
						}
					}

					XmlElement contentElem = child.SelectSingleNode("content") as XmlElement;
					if(contentElem != null) {
						dialogData.m_Content = contentElem.InnerText;
						// Font sizes fall back to 28 for content and 48 for names only when the
						// element exists.
						dialogData.m_ContentFontSize = s_DefaultContentFontSize;
						if(contentElem.HasAttribute("font_size")) {
							dialogData.m_ContentFontSize = int.Parse(contentElem.GetAttribute("font_size"));
						}

						dialogData.m_ContentShadow = false;
						if(contentElem.HasAttribute("shdow")) {
							dialogData.m_ContentShadow = (int.Parse(contentElem.GetAttribute("shdow")) == 1);
						}

						dialogData.m_ContentOutline = false;
						if(contentElem.HasAttribute("outline")) {
							dialogData.m_ContentOutline = (int.Parse(contentElem.GetAttribute("outline")) == 1);
						}
					}

					m_DialogDataList.Add(dialogData);
				}
			}
		}
	}

	/// <summary>
	/// Plays every entry in order, each for its m_Duration seconds, hiding everything before and
	/// after each entry; it is not started here, so the caller must run it as a coroutine.
	/// </summary>
	public IEnumerator ShowDialog( ) {
		if (m_Enable) {
			foreach (var dialogData in m_DialogDataList)
			{
				HideAll( );
				ShowDialog( dialogData );
				yield return new WaitForSeconds( dialogData.m_Duration );
				HideDialog( dialogData );
			}
		}
	}

	public void ShowDialog(int index) {
		// The previous coroutine is stopped even when display is blocked, which cancels any
		// pending timed hide.
		if (m_DialogCoroutine != null) StopCoroutine( m_DialogCoroutine );
		if (!m_Enable) {
			return;
		}
		HideAll( );
		m_DialogCoroutine = StartCoroutine( ShowDialogByIndex( index ));
	}

	/// <summary>
	/// Replaces only the content text of an entry already on screen, without hiding, re-tweening,
	/// replaying sound or reloading the icon.
	/// </summary>
	public void ChangeText(int index) {
		if (m_DialogCoroutine != null) StopCoroutine( m_DialogCoroutine );
		m_DialogCoroutine = StartCoroutine( ShowDialogOnlyCHangeText( index ));
	}

	IEnumerator ShowDialogOnlyCHangeText(int index) {
		if(m_DialogDataList != null && index >= 0 && index < m_DialogDataList.Count) {
			DialogData dialogData = m_DialogDataList[index];
			// As in ShowDialog, a LEFT entry writes its content to the right-hand text and a RIGHT
			// entry to the left-hand one.
			if(dialogData.m_DiaplayType == DISPLAY_TYPE.LEFT) {
				Text text = m_RightContentTxt.transform.GetComponent<Text>();
				if(m_ContentFont != null) {
					text.font = m_ContentFont;
				}
				text.fontSize = dialogData.m_ContentFontSize;
				text.text = dialogData.m_Content;
			} else if(dialogData.m_DiaplayType == DISPLAY_TYPE.RIGHT) {
				Text text = m_LeftContentTxt.transform.GetComponent<Text>();
				if(m_ContentFont != null) {
					text.font = m_ContentFont;
				}
				text.fontSize = dialogData.m_ContentFontSize;
				text.text = dialogData.m_Content;
			}

			// A duration of zero or less leaves the entry up until something else hides it;
			// otherwise it hides after that many seconds.
			if(dialogData.m_Duration > 0) {
				yield return new WaitForSeconds( dialogData.m_Duration );
				HideDialog( dialogData );
			}
		}
	}

	IEnumerator ShowDialogByIndex(int index) {
		// An out-of-range index or an empty list makes the coroutine end without showing anything.
		if(m_DialogDataList != null && index >= 0 && index < m_DialogDataList.Count) {
			DialogData dialogData = m_DialogDataList[index];
			ShowDialog(dialogData);

			if(dialogData.m_Duration > 0) {
				yield return new WaitForSeconds( dialogData.m_Duration );
				HideDialog( dialogData );
			}
		}
	}

	public void HideAll() {
		// Sound is stopped before m_CurrentDialog is cleared; in the other order StopAllSound
		// would find no entry and the sound would keep playing.
		StopAllSound( );
		m_ContentLeftBg.gameObject.SetActive(false);
		m_ContentRightBg.gameObject.SetActive(false);
		m_LeftHeadIcon.gameObject.SetActive(false);
		m_RightHeadIcon.gameObject.SetActive(false);
		m_LeftNameTxt.gameObject.SetActive(false);
		m_RightNameTxt.gameObject.SetActive(false);
		m_LeftContentTxt.gameObject.SetActive(false);
		m_RightContentTxt.gameObject.SetActive(false);
		m_BtnNext.gameObject.SetActive(false);

		m_CurrentDialog = null;
	}

	public void StopAllSound() {
		if(m_CurrentDialog == null)
			return;

		if(!String.IsNullOrEmpty(m_CurrentDialog.m_SoundFilePath)) {
			AudioManager.Instance.StopMusicByPath(m_CurrentDialog.m_SoundFilePath);
		}
	}

	/// <summary>
	/// A LEFT entry shows the name on the left and the content bubble and head icon on the right;
	/// RIGHT mirrors this.
	/// </summary>
	public void ShowDialog(DialogData dialogData) {
		// Recorded first so a later HideAll can stop the sound started below.
		m_CurrentDialog = dialogData;

		if(!String.IsNullOrEmpty(dialogData.m_SoundFilePath)) {
			AudioManager.Instance.PlayMusic(dialogData.m_SoundFilePath, 1, false, false);
		}

		if(dialogData.m_DiaplayType == DISPLAY_TYPE.LEFT) {
			// The bubble grows from zero to scale (-1, 1, 1) over 0.5 s, so the right background
			// ends mirrored horizontally; DOKill drops any earlier tween on it first.
			m_ContentRightBg.localScale = Vector3.zero;
			m_ContentRightBg.DOKill( );
			m_ContentRightBg.DOScaleX(-1, 0.5f).SetEase( Ease.OutBack );
			m_ContentRightBg.DOScaleY(1, 0.5f).SetEase( Ease.OutBack );
			m_ContentRightBg.DOScaleZ(1, 0.5f).SetEase( Ease.OutBack );
			m_ContentRightBg.gameObject.SetActive(true);
			m_RightContentTxt.gameObject.SetActive(true);
			Text text = m_RightContentTxt.transform.GetComponent<Text>();
			if(m_ContentFont != null) {
				text.font = m_ContentFont;
			}
			text.fontSize = dialogData.m_ContentFontSize;
			text.text = dialogData.m_Content;

			// The name starts off to the left at x = -600 and slides to x = -307 over 0.5 s after
			// a 0.5 s delay, so it arrives after the bubble has opened.
			m_LeftNameTxt.anchoredPosition = new Vector2(-600, 165);
			m_LeftNameTxt.DOKill( );
			m_LeftNameTxt.DOAnchorPosX(-307, 0.5f).SetEase( Ease.OutBack ).SetDelay(0.5f);
			m_LeftNameTxt.gameObject.SetActive(true);
			text = m_LeftNameTxt.transform.GetComponent<Text>();
			if(m_NameFont != null) {
				text.font = m_NameFont;
			}
			m_LeftNameTxt.transform.GetComponent<Text>().fontSize = dialogData.m_NameFontSize;
			m_LeftNameTxt.transform.GetComponent<Text>().text = dialogData.m_Name;


			if(string.IsNullOrEmpty(dialogData.m_HeadIcon)) {
				m_RightHeadIcon.gameObject.SetActive(false);
			} else {
				// The callback ignores its texture argument, so the icon is switched on and popped
				// from scale 0 to 1 even when the load returns no texture.
				StartCoroutine( LoadSpriteAndReplace(dialogData.m_HeadIcon, m_RightHeadIcon.GetComponent<Image>(), (Texture2D obj)=>{
						m_RightHeadIcon.gameObject.SetActive(true);

						m_RightHeadIcon.localScale = Vector3.zero;
						m_RightHeadIcon.DOKill( );
						m_RightHeadIcon.DOScale(1, 0.5f).SetEase( Ease.OutBack ).SetDelay(0.3f);
				} ));
			}
		} else if(dialogData.m_DiaplayType == DISPLAY_TYPE.RIGHT) {
			m_ContentLeftBg.localScale = Vector3.zero;
			// On this side the bubble scales uniformly to 1, with no mirroring.
			m_ContentLeftBg.DOScale(1, 0.5f).SetEase( Ease.OutBack );
			m_ContentLeftBg.gameObject.SetActive(true);
			m_LeftContentTxt.gameObject.SetActive(true);
			Text text = m_LeftContentTxt.transform.GetComponent<Text>();
			if(m_ContentFont != null) {
				text.font = m_ContentFont;
			}
			text.fontSize = dialogData.m_ContentFontSize;
			text.text = dialogData.m_Content;

			m_RightNameTxt.anchoredPosition = new Vector2(600, 168);
			m_RightNameTxt.DOKill( );
			m_RightNameTxt.DOAnchorPosX(307, 0.5f).SetEase( Ease.OutBack ).SetDelay(0.5f);
			m_RightNameTxt.gameObject.SetActive(true);
			text = m_RightNameTxt.transform.GetComponent<Text>();
			if(m_NameFont != null) {
				text.font = m_NameFont;
			}
			m_RightNameTxt.transform.GetComponent<Text>().fontSize = dialogData.m_NameFontSize;
			m_RightNameTxt.transform.GetComponent<Text>().text = dialogData.m_Name;

			if(string.IsNullOrEmpty(dialogData.m_HeadIcon)) {
				m_LeftHeadIcon.gameObject.SetActive(false);
			} else {
				StartCoroutine( LoadSpriteAndReplace(dialogData.m_HeadIcon, m_LeftHeadIcon.GetComponent<Image>(), (Texture2D obj)=>{
					m_LeftHeadIcon.gameObject.SetActive(true);

					m_LeftHeadIcon.localScale = Vector3.zero;
					m_LeftHeadIcon.DOScale(1, 0.5f).SetEase( Ease.OutBack ).SetDelay(0.3f);
				} ));
			}
		}
	}

	public void HideDialog(DialogData dialogData) {
		HideAll();
	}

	public void SetFont(string fontPath) {

	}
		
	/// <summary>
	/// Starts an asynchronous texture load and only waits one frame itself, so the sprite swap and
	/// callback may come after this coroutine has ended.
	/// </summary>
	protected IEnumerator LoadSpriteAndReplace( string url, Image sr, Action< Texture2D > callBack = null ) {
		ResManager.Instance.LoadTexture2DFromStreamingAsset(url, (Texture2D t) =>
			{
				if ( sr && t ) {
					// A previous sprite that is not packed has its texture and sprite destroyed to
					// free them; otherwise the reference is just dropped.
					if ( sr.sprite && !sr.sprite.packed && sr.sprite.texture ) {
						DestroyImmediate( sr.sprite.texture, false ); 
						DestroyImmediate( sr.sprite, false );	
					} else {
						sr.sprite = null;
					}
					t.wrapMode = TextureWrapMode.Clamp;

					if ( sr )
						sr.sprite = Sprite.Create( t, new Rect( 0, 0, t.width, t.height ), Vector2.one * 0.5f );
					if ( sr )
						sr.SetNativeSize();
					t.name = url;

					if ( callBack != null )
						callBack( t );
				} else if ( callBack != null ) {
					// The callback gets null when the Image has been destroyed or the load
					// produced no texture.
					callBack( null );
				}
			}, false, true
		);

		yield return new WaitForEndOfFrame();
		}

	public void OnClickNext() {
		// Uses the component's enabled flag as a one-shot latch: after the first click OnNext is
		// cleared and the component disabled, so further clicks do nothing until it is re-enabled.
		if (this.enabled) {
			m_BtnNext.DOKill( );
			m_BtnNext.gameObject.SetActive(false);
			if (OnNext != null) {
				OnNext( );
			}
			this.enabled = false;
			OnNext = null;
		}
	}

	public void ShowNextButton() {
		m_BtnNext.gameObject.SetActive(true);
	}
}
