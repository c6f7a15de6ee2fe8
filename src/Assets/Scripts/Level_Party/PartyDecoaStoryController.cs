/*
 * Plays the party level's closing performance on a Spine skeleton and puts level-specific textures
 * on two shared end-animation materials. The materials' original textures are restored on disable.
 * The guitar slot's attachment is rebuilt from a saved image file, using a one-region atlas page
 * whose renderer object is a new Sprites/Default material. StartLevelEndAnim runs a timed chain of
 * animations, sounds and dialogs, then hands off to the level manager's completion coroutine.
 * StopLevelEndAnim cuts the chain short, freezes the skeleton and restores the level's background
 * music.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class PartyDecoaStoryController : BaseView 
{
	[Space]
	public Transform m_Container;
	public AudioClip m_StoryBgMusic;
	public Animator m_StoryAnimator;
	public SkeletonAnimation m_StorySkAnimator;
	public Material m_EndAnimMat1;
	/// <summary>
	/// Original texture of m_EndAnimMat1, saved so OnDisable can put it back on the shared
	/// material; m_CachedEndAnimTex2 does the same for m_EndAnimMat2.
	/// </summary>
	private Texture m_CachedEndAnimTex1;
	public Material m_EndAnimMat2;
	private Texture m_CachedEndAnimTex2;
	/// <summary>
	/// Set to true by OnNecklaceHover.
	/// </summary>
	private bool m_PlayerInputed = false;

	[Space]
	public TalkUIController talkUIController;
	public Transform btnSkip;
	[HideInInspector]
	public bool clickedUnderBed = false;

	public void Init()
	{
		ChangeGuitar();
	}

	protected override void PreLoadComplete()
	{
		base.PreLoadComplete();
		// Each original texture is cached before being overwritten, so that OnDisable can undo the
		// swap on the material assets.
		m_CachedEndAnimTex1 = m_EndAnimMat1.mainTexture;
		m_EndAnimMat1.mainTexture = loadedTexture2D["Level_Party/endanim1.png"];
		m_CachedEndAnimTex2 = m_EndAnimMat2.mainTexture;
		m_EndAnimMat2.mainTexture = loadedTexture2D["Level_Party/endanim2.png"];
	}

	public void ChangeDrum(int index)
	{
		// Index 2 looks up attachment "drum_2" under slot "drum_0" and puts it in that slot.
		Slot slot = m_StorySkAnimator.skeleton.FindSlot("drum_0");
		Attachment att = m_StorySkAnimator.skeleton.GetAttachment("drum_0", "drum_" + index);
		slot.attachment = att;
	}

	public void ChangeGuitar()
	{
		Slot slot = m_StorySkAnimator.skeleton.FindSlot("guitar");
		// When no buffer comes back, the guitar keeps its current attachment.
		byte[] buffer = FileUtil.LoadFile("Guitar_For_Show");
		if (buffer != null)
		{
			// The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image.
			Texture2D tex = new Texture2D(1, 1);
			tex.LoadImage(buffer);
			CreateRegionAttachmentByTexture(slot, tex);
		}
	}

	/// <summary>
	/// Returns null without changing anything if the slot is null, its attachment is not a
	/// RegionAttachment, or the texture is null; otherwise it replaces the slot's attachment and
	/// returns the new material.
	/// </summary>
	public Material CreateRegionAttachmentByTexture(Slot slot, Texture2D texture)
	{
		if (slot==null)
		{
			return null;
		}
		var region = slot.Attachment as RegionAttachment;
		if (region==null || texture==null)
		{
			return null;
		}
		var newRegion = new RegionAttachment(region.Name);
		newRegion.RendererObject = CreateRegion(texture);
		newRegion.Width = texture.width;
		newRegion.Height = texture.height;
		newRegion.Path = region.Path;
		newRegion.X = region.X;
		newRegion.Y = region.Y;
		// Rotation is fixed at -35.5 rather than copied from the old region, unlike position and
		// scale.
		newRegion.Rotation = -35.5f;
		newRegion.ScaleX = region.ScaleX;
		newRegion.ScaleY = region.ScaleY;
		// UpdateOffset derives the quad's corners from the size, position, scale and rotation set
		// above, so it must run after them. SetUVs(0, 1, 1, 0) spans the whole texture with v
		// flipped.
		newRegion.UpdateOffset();
		newRegion.SetUVs(0, 1, 1, 0, false);
		var mat = new Material(Shader.Find("Sprites/Default"));
		mat.mainTexture = texture;
		(newRegion.RendererObject as AtlasRegion).page.rendererObject = mat;
		slot.Attachment = newRegion;
		return mat;
	}

	public Material CreateMeshAttachmentByTexture(Slot slot, Texture2D texture)
	{
		if (slot==null)
		{
			return null;
		}
		var mesh = slot.Attachment as MeshAttachment;
		if (mesh==null || texture==null)
		{
			return null;
		}
		var newMesh = new MeshAttachment(mesh.Name);
		newMesh.RendererObject = CreateRegion(texture);
		
		newMesh.Path = mesh.Path;
		// Bones, edges, triangles, vertices and region UVs are array assignments, so the new mesh
		// shares these arrays with the old one.
		newMesh.Bones = mesh.Bones;
		newMesh.Edges = mesh.Edges;
		newMesh.Triangles = mesh.Triangles;
		newMesh.Vertices = mesh.Vertices;
		newMesh.WorldVerticesLength = mesh.WorldVerticesLength;
		newMesh.HullLength = mesh.HullLength;
		
		newMesh.RegionRotate = false;
		newMesh.RegionU = 0;
		newMesh.RegionV = 1;
		newMesh.RegionU2 = 1;
		newMesh.RegionV2 = 0;
		newMesh.RegionUVs = mesh.RegionUVs;
		// UpdateUVs must follow the Region* values, which map the mesh onto the full texture.
		newMesh.UpdateUVs();
		
		var mat = new Material(Shader.Find("Sprites/Default"));
		mat.mainTexture = texture;
		(newMesh.RendererObject as AtlasRegion).page.rendererObject = mat;
		slot.Attachment = newMesh;
		return mat;
	}

	/// <summary>
	/// Builds an unrotated region covering the whole texture on a page of the same size, clamped at
	/// the edges.
	/// </summary>
	private AtlasRegion CreateRegion(Texture2D texture)
	{
		var region = new AtlasRegion();
		region.width = texture.width;
		region.height = texture.height;
		region.originalWidth = texture.width;
		region.originalHeight = texture.height;
		region.rotate = false;
		
		region.page = new AtlasPage();
		region.page.name = texture.name;
		region.page.width = texture.width;
		region.page.height = texture.height;
		region.page.uWrap = TextureWrap.ClampToEdge;
		region.page.vWrap = TextureWrap.ClampToEdge;
		return region;
	}

	/// <summary>
	/// Waits add up to 77.5 s before the manager's completion coroutine starts. The skip button
	/// scales in at about 8 s, with dialog 1.
	/// </summary>
	public IEnumerator StartLevelEndAnim()
	{
		AudioManager.Instance.StopAllMusic();
		AudioManager.Instance.PlaySoundEffect("Level_Party/audienceclapping");
		m_StorySkAnimator.transform.localScale = Vector3.one * 0.9f;
		m_StorySkAnimator.AnimationName = "1-star";

		yield return new WaitForSeconds(4f);
		AudioManager.Instance.PlaySoundEffect("Level_Party/Guitar MusicAccent");
		yield return new WaitForSeconds(4f);

		DialogManager.GetInstance().SetActive(true);
		DialogManager.GetInstance().ShowDialog(1);
		btnSkip.DOScale(1, 0.7f).SetEase(Ease.OutBack);

		yield return new WaitForSeconds(3.5f);
		AudioManager.Instance.PlaySoundEffect("Level_Party/Drum Finale");
		yield return new WaitForSeconds(4.8f);
		DialogManager.GetInstance().ShowDialog(2);
		yield return new WaitForSeconds(5f);

		AudioManager.Instance.PlayBgMusic("Level_Party/performance");
		yield return new WaitForSeconds(1.8f);
		
		m_StorySkAnimator.loop = true;
		m_StorySkAnimator.AnimationName = "2-play_slow";
		yield return new WaitForSeconds(12f);

		m_StorySkAnimator.loop = true;
		m_StorySkAnimator.AnimationName = "3-play_fast";
		yield return new WaitForSeconds(13.2f);

		m_StorySkAnimator.loop = true;
		m_StorySkAnimator.AnimationName = "2-play_slow";
		yield return new WaitForSeconds(25.2f);
		AudioManager.Instance.PlaySoundEffect("Level_Party/audienceclapping");
		yield return new WaitForSeconds(1f);
		m_StorySkAnimator.loop = false;
		m_StorySkAnimator.AnimationName = "4-finish";
		AudioManager.Instance.StopBgMusic();
		yield return new WaitForSeconds(3f);
		// Started on the manager, so that coroutine keeps running after this component stops its
		// own.
		AudioManager.Instance.PlayBgMusic(PartyDecoaManager.Instance.bgMusic);
		PartyDecoaManager.Instance.StartCoroutine(PartyDecoaManager.Instance.ShowLevelComplete());
	}

	public void StopLevelEndAnim()
	{
		// Halts StartLevelEndAnim only if it was started on this component.
		StopAllCoroutines();
		DialogManager.GetInstance().HideAll();
		// A time scale of 0 freezes the skeleton on its current pose.
		m_StorySkAnimator.timeScale = 0f;
		AudioManager.Instance.StopAllMusic();
		AudioManager.Instance.PlayBgMusic(PartyDecoaManager.Instance.bgMusic);
	}

	/// <summary>
	/// PlaySound and PlayStoryAnim read only param[0], which must be a string or the cast throws.
	/// </summary>
	public void PlaySound(object[] param)
	{
		string sound = (string)param[0];
		AudioManager.Instance.PlaySoundEffect(sound);
	}
	
	public void PlayStoryAnim(object[] param)
	{
		string animName = (string)param[0];
		m_StorySkAnimator.AnimationName = animName;
	}

	void OnDisable()
	{
		// Restores a texture only when both it and its material still exist, using Unity's
		// object-to-bool check.
		if(m_CachedEndAnimTex1 && m_EndAnimMat1)
		{
			m_EndAnimMat1.mainTexture = m_CachedEndAnimTex1;
		}
		if(m_CachedEndAnimTex2 && m_EndAnimMat2)
		{
			m_EndAnimMat2.mainTexture = m_CachedEndAnimTex2;
		}
	}

	public void OnNecklaceHover(SpriteCollisionTriggerTool tool)
	{
		tool.gameObject.SetActive(false);
		m_PlayerInputed = true;
		// Flashes instantly to opaque white (fade-in 0), then fades out over 0.4 s.
		StartCoroutine(PartyDecoaManager.Instance.uiController.FlashWhiteScreen(0, 0.4f));
	}
}
