/*
 * ShowStoyBoardWithText opens the popup and stores the image, text, sound and duration on it. It
 * also sets preLoadTextures so the image is loaded as a sprite, which OnStart reads from
 * loadedSprite under the same path. OnShow plays the narration and starts AutoClose. Either the
 * timer or a click runs OnClickClose, and m_Shown and m_Closed make Close run only once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 关卡开始时的故事板：显示故事图片和文字，播放旁白，时间到或点击后关闭（关闭后触发 onCloseEvent）
/// </summary>
public class StoryBoardPopup : BasePopUp
{
	[Space]
	public Image storyBoard;
	public Text storyText;

	string m_Image;
	string m_Text;
	string m_Sound;
	float m_Duration;
	bool m_Shown = false;
	bool m_Closed = false;

	/// <summary>
	/// image: StreamingAssets 下的图片，sound: 旁白声音，duration: 显示多少秒后自动关闭
	/// </summary>
	public static StoryBoardPopup ShowStoyBoardWithText (string image, string text, string sound, float duration = 5f)
	{
		// These fields and preLoadTextures are set after Show returns and are read in OnStart, so
		// OnStart must run later.
		StoryBoardPopup pop = Show<StoryBoardPopup> ("StoryBoardPopup");
		pop.m_Image = image;
		pop.m_Text = text;
		pop.m_Sound = sound;
		pop.m_Duration = duration;

		BasePageManager.Asset asset = new BasePageManager.Asset ();
		asset.folder = BasePageManager.AssetPath.StreamingAssets;
		asset.type = BasePageManager.AssetType.Sprite;
		asset.meshType = SpriteMeshType.FullRect;
		asset.path = image;
		pop.preLoadTextures = new BasePageManager.Asset[] { asset };
		return pop;
	}

	protected override void OnStart ()
	{
		base.OnStart ();
		storyBoard.sprite = loadedSprite [m_Image];
		storyText.text = m_Text;
	}

	protected override void OnShow ()
	{
		base.OnShow ();
		m_Shown = true;
		if (!string.IsNullOrEmpty (m_Sound)) {
			AudioManager.Instance.PlayMusic (m_Sound);
		}
		StartCoroutine (AutoClose ());
	}

	IEnumerator AutoClose ()
	{
		yield return new WaitForSeconds (m_Duration);
		OnClickClose ();
	}

	/// <summary>
	/// 点击故事板关闭
	/// </summary>
	public void OnClickClose ()
	{
		// Ignores a click before OnShow, and the timer firing after a click has already closed it.
		if (!m_Shown || m_Closed) {
			return;
		}
		m_Closed = true;
		if (!string.IsNullOrEmpty (m_Sound)) {
			// Stopped by path, because it was started with PlayMusic.
			AudioManager.Instance.StopMusicByPath (m_Sound);
		}
		Close ();
	}
}
