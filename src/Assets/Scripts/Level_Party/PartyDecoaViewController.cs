/*
 * Runs a party-decorating scene. Tapping the remote lights the room and swaps Scene1 for Scene2,
 * and sweeping three leaves does the same. After that, UI tools dragged onto scene colliders
 * change the background, balloon, drum, lights, grain particles, floor paint and desk mesh. The
 * balloon, drum and grain tool handlers follow one pattern: disable the tool, tween its drag
 * target onto the collider, show a block layer, open a second bar, then send the target back. A
 * one-shot OnTweenOverAction handler then restores the target's alpha and removes the block layer.
 * ShowAnim plays the closing dialogue on fixed timers, and OnClickSkip cuts it short and jumps to
 * level complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;




public class PartyDecoaViewController : BaseView {

	/// <summary>
	/// ZoomIn and ZoomOut scale and pan this container, and LoadStarPath parents the star path
	/// under it.
	/// </summary>
	public Transform m_Container;
	public Transform btnSkip;

	[Space]
	public SpriteRenderer m_BgMask;
	public SpriteRenderer m_Bg;

	int m_RubbishCount=0;
	[Space]
	public Transform m_Scene1;
	public Transform m_Scene2;
	public Transform m_RemoteConttrol;
	public Transform m_Decorate1;
	public Transform m_Decorate2;
	public Transform m_Decorate3;
	public Transform m_Blanket;
	public Transform m_Recorder;
	public Transform m_DecorateLight;
	public Transform m_Basket;
	public Transform m_Telescope;
	public Transform m_Star;

	public Transform m_LightR;
	public Transform m_LightL;
	[Space]
	public SpriteRenderer bgColorSprite;
	public SpriteRenderer bgPaintSprite;
	public SkeletonAnimation anim;
	public TalkUIController talkController;

	public Transform[] m_Grains;
	public Material[] m_GrainMat;
	[Space]
	public SpriteRenderer m_DeskMesh;
	public static bool s_BasketIsSet = false;
	/// <summary>
	/// Set false when tool 2 starts dragging and true when it hovers the light collider, so
	/// OnTool2EndDrag zooms back out only when the drop missed the light.
	/// </summary>
	bool m_HoverOnLight = false;
	public AudioClip storyBgMusic;
	public void Init()
	{
		// Both keys must already be in BasePageManager.loadedSprite, because the dictionary
		// indexer throws if a key is missing.
		m_Bg.sprite = BasePageManager.loadedSprite["Level_Party/bg0.jpg"];
		m_RemoteConttrol.GetComponent<SpriteRenderer>().sprite = BasePageManager.loadedSprite["Level_Party/remote.png"];

	}

	public void StartGame()
	{
		m_RemoteConttrol.DOMove(new Vector3(1.11f,-4.15f,0f),0.5f).SetEase(Ease.OutBack);
	}

	public void OnClickRemoteControl(){
		AudioManager.Instance.PlaySoundEffect("Level_Party/Light Room Door Open 01");
		// The fades take 0.8s while the remote leaves in 0.5s, so Scene2 is activated in
		// OnComplete before the lights finish fading in.
		m_BgMask.DOFade(0,0.8f);
		m_LightR.Find("Sprite").GetComponent<SpriteRenderer>().DOFade(1,0.8f);
		m_LightL.Find("Sprite").GetComponent<SpriteRenderer>().DOFade(1,0.8f);
		m_RemoteConttrol.DOMove(new Vector3(4.38f,-8.64f,0f),0.5f).SetEase(Ease.OutBack).OnComplete(()=>{
			PartyDecoaManager.Instance.uiController.StartCoroutine(PartyDecoaManager.Instance.uiController.ShowUI());
			m_Scene1.gameObject.SetActive(false);
			m_Scene2.gameObject.SetActive(true);
			AudioManager.Instance.PlaySoundEffect("Common/wow");
		});
	}


	/// <summary>
	/// The tool is disabled first so that a second hover can't start another sequence. Only the
	/// move is inside the sequence; the fade to 0 and the rescale run alongside it. OnComplete
	/// therefore fires after the 0.4s move and the pick sound, then opens second bar 0 and sends
	/// the target back.
	/// </summary>
	public void OnTool1Hover(CollisionTriggerTool tool)
	{
		tool.enabled=false;
		tool.SetDragEnable(false);
		tool.HideDraggingTip();
		Transform dragTarget = tool.drager.dragTarget;
		Sequence seq =DOTween.Sequence();
		dragTarget.GetComponent<Image>().DOFade(0,0.4f);
		dragTarget.DOScale(Vector3.one,0.4f);
		seq.Append(dragTarget.DOMove(tool.currentCollider.transform.position,0.4f));
		seq.AppendCallback(()=>{
			AudioManager.Instance.PlaySoundEffect("Common/drink_pick");
		});
		seq.Play();

		BlockLayer.Show("BlockLayer2");
		seq.OnComplete(()=>{
			PartyDecoaManager.Instance.uiController.ShowSecondBar(0);

			tool.drager.BackPosition();
			// This is added just after BackPosition is called, and OnTool1Back removes itself when
			// invoked, so it runs once per hover. The block layer shown above stays until then.
			tool.drager.OnTweenOverAction+=OnTool1Back;
			tool.SetDragEnable(true);
			tool.enabled = true;
		});

	}

	/// <summary>
	/// Undoes the fade to 0 from OnTool1Hover, unsubscribes itself and removes the one block layer
	/// that the hover showed.
	/// </summary>
	void OnTool1Back(UGUIDrag drager)
	{
		Transform back = drager.dragTarget;	
		back.GetComponent<Image>().DOFade(1,0.1f);

		drager.OnTweenOverAction-=OnTool1Back;
		BlockLayer.Remove();
	}

	public void OnTool2StartDrag(CollisionTriggerTool tool)
	{
		m_HoverOnLight = false;
		// Zooms toward the light area by scaling the container to 1.3 and moving it to
		// (-1.11,-1.65) over 0.6s.
		ZoomIn(1.3f,new Vector3(-1.11f,-1.65f,0f),0.6f);
	}
	public void OnTool2EndDrag(UGUIDrag tool)
	{
		if(!m_HoverOnLight)
		{
			ZoomOut();
		}
	}
	public void OnTool2Hover(CollisionTriggerTool tool)
	{
		m_HoverOnLight = true;
		tool.HideDraggingTip();
		tool.enabled = false;
		tool.SetDragEnable(false);
		StartCoroutine(PlayLightFlashAnim(tool));
	}

	/// <summary>
	/// The 0.4s wait matches the move tween, so the target reaches the collider before it is sent
	/// back.
	/// </summary>
	public IEnumerator PlayLightFlashAnim(CollisionTriggerTool tool)
	{
		var col = tool.currentCollider.transform;
		UGUIDrag drager = tool.drager;
		drager.dragTarget.DOMove(col.position,0.4f);
		yield return new WaitForSeconds(0.4f);
		// Removing before adding leaves exactly one OnTool2Back subscription, even if hovers
		// repeat before the return tween ends.
		drager.OnTweenOverAction-=OnTool2Back;
		drager.OnTweenOverAction += OnTool2Back;
		drager.BackPosition();
		tool.SetDragEnable(true);
		tool.enabled = true;

	}

	/// <summary>
	/// Restores the target's alpha, then opens the light popup anchored at the dragger's transform.
	/// </summary>
	void OnTool2Back(UGUIDrag drager)
	{
		drager.OnTweenOverAction-=OnTool2Back;
		Transform back = drager.dragTarget;	
		back.GetComponent<Image>().DOFade(1,0.1f);

		BlockLayer.Remove();
		PartyDecoaManager.Instance.uiController.ShowDecoaLightPopup(drager.transform);
	}


	public void OnTool3Hover(CollisionTriggerTool tool)
	{
		tool.enabled=false;
		tool.SetDragEnable(false);
		tool.HideDraggingTip();
		Transform dragTarget = tool.drager.dragTarget;
		Sequence seq =DOTween.Sequence();
		dragTarget.GetComponent<Image>().DOFade(0,0.4f);
		dragTarget.DOScale(Vector3.one,0.4f);
		seq.Append(dragTarget.DOMove(tool.currentCollider.transform.position,0.4f));
		seq.AppendCallback(()=>{
			AudioManager.Instance.PlaySoundEffect("Common/drink_pick");
		});
		seq.Play();

		BlockLayer.Show("BlockLayer2");
		seq.OnComplete(()=>{
			PartyDecoaManager.Instance.uiController.ShowSecondBar(2);

			tool.drager.BackPosition();
			tool.drager.OnTweenOverAction+=OnTool3Back;
			// The default balloon is applied only on the first selection, so a choice made later
			// from the second bar is not overwritten by using the tool again.
			if(m_IsFristSelectTool3)
			{
				ChangeBalloon(0);
			}
			m_IsFristSelectTool3=false;
			tool.SetDragEnable(true);
			tool.enabled = true;
		});

	}

	/// <summary>
	/// Cleared in OnTool3Hover's completion after the first use.
	/// </summary>
	bool m_IsFristSelectTool3 = true;
	void OnTool3Back(UGUIDrag drager)
	{
		Transform back = drager.dragTarget;	
		back.GetComponent<Image>().DOFade(1,0.1f);

		drager.OnTweenOverAction-=OnTool3Back;
		BlockLayer.Remove();
	}


	public void OnTool4Hover(CollisionTriggerTool tool)
	{
		tool.enabled=false;
		tool.SetDragEnable(false);
		tool.HideDraggingTip();
		Transform dragTarget = tool.drager.dragTarget;
		Sequence seq =DOTween.Sequence();
		dragTarget.GetComponent<Image>().DOFade(0,0.4f);
		dragTarget.DOScale(Vector3.one,0.4f);
		seq.Append(dragTarget.DOMove(tool.currentCollider.transform.position,0.4f));
		seq.AppendCallback(()=>{
			AudioManager.Instance.PlaySoundEffect("Common/drink_pick");
		});
		seq.Play();

		BlockLayer.Show("BlockLayer2");
		seq.OnComplete(()=>{
			PartyDecoaManager.Instance.uiController.ShowSecondBar(1);

			tool.drager.BackPosition();
			tool.drager.OnTweenOverAction+=OnTool4Back;
			// Same first-use rule as the balloon, for the default drum.
			if(m_IsFristSelectTool4)
			{
				ChangeDrum(0);
			}
			m_IsFristSelectTool4 = false;
			tool.SetDragEnable(true);
			tool.enabled = true;
		});

	}

	bool m_IsFristSelectTool4 = true;
	void OnTool4Back(UGUIDrag drager)
	{
		Transform back = drager.dragTarget;	
		back.GetComponent<Image>().DOFade(1,0.1f);

		drager.OnTweenOverAction-=OnTool4Back;
		BlockLayer.Remove();
	}
	public void OnTool5Hover(CollisionTriggerTool tool)
	{
		tool.enabled=false;
		tool.SetDragEnable(false);
		tool.HideDraggingTip();
		Transform dragTarget = tool.drager.dragTarget;
		Sequence seq =DOTween.Sequence();
		dragTarget.GetComponent<Image>().DOFade(0,0.4f);
		dragTarget.DOScale(Vector3.one,0.4f);
		seq.Append(dragTarget.DOMove(tool.currentCollider.transform.position,0.4f));
		seq.AppendCallback(()=>{
			AudioManager.Instance.PlaySoundEffect("Common/drink_pick");
		});
		seq.Play();

		BlockLayer.Show("BlockLayer2");
		seq.OnComplete(()=>{
			PartyDecoaManager.Instance.uiController.ShowSecondBar(3);

			tool.drager.BackPosition();
			tool.drager.OnTweenOverAction+=OnTool5Back;
			// Unlike the balloon and drum, the grain material resets to index 0 on every use of
			// this tool.
			ChangeGrain(0);
			tool.SetDragEnable(true);
			tool.enabled = true;
		});

	}

	void OnTool5Back(UGUIDrag drager)
	{
		Transform back = drager.dragTarget;	
		back.GetComponent<Image>().DOFade(1,0.1f);

		drager.OnTweenOverAction-=OnTool5Back;
		BlockLayer.Remove();
	}

	public void ChangeBg(int index)
	{
		BlockLayer.Show("BlockLayer2");
		PlayChangeBgAnim(index);
	}

	/// <summary>
	/// Builds the path from the index, so index 2 loads "Level_Party/bg2.jpg". The block layer is
	/// removed right after the load coroutine starts, not after the sprite is replaced.
	/// </summary>
	public void PlayChangeBgAnim(int index)
	{
		AudioManager.Instance.PlaySoundEffect("Common/stars");
		string path = "Level_Party/bg"+index+".jpg";
		StartCoroutine(LoadSpriteAndReplace(path,m_Bg));

		// SetSounds fills the pool and PlayRandomSound picks one of these three.
		GamePageManager.gamePageInstance.SetSounds(new string[]{ "Common/lovely", "Level_Party/amazing", "Common/good_job" });
        GamePageManager.gamePageInstance.PlayRandomSound();
		BlockLayer.Remove();
	}
	/// <summary>
	/// Places the decoration and sets sortingOrder to 0. The child ParticleSystem plays as soon as
	/// the load coroutine starts, and the decoration needs such a child or Play is called on null.
	/// </summary>
	public void SetDecorateInfo(SpriteRenderer decorate,string imagePath,Vector3 pos,int sortingOrder)
	{
		decorate.transform.localPosition = pos;
		decorate.sortingOrder = 0;
		StartCoroutine(LoadSpriteAndReplace(imagePath,decorate,(obj)=>{
		}));
		decorate.GetComponentInChildren<ParticleSystem>().Play();
	}

	public void ChangeBalloon(int index)
	{
		AudioManager.Instance.PlaySoundEffect("Common/stars");
		GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/nice", "Common/perfect", "Common/good_Job" });
        GamePageManager.gamePageInstance.PlayRandomSound();
		SpriteRenderer decorate = m_Decorate1.Find("Sprite").GetComponent<SpriteRenderer>();
		string imagePath = "Level_Party/Balloon/balloon_"+index+".png";
		SetDecorateInfo(decorate,imagePath,new Vector3(0, 0, 0),0);
	}

	public void ChangeDrum(int index)
	{
		AudioManager.Instance.PlaySoundEffect("Common/stars");
		GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/lovely", "Common/cool", "Common/good_job" });
        GamePageManager.gamePageInstance.PlayRandomSound();
		SpriteRenderer decorate = m_Decorate2.Find("Sprite").GetComponent<SpriteRenderer>();
		string imagePath = "Level_Party/Drum/drum_"+index+".png";
		SetDecorateInfo(decorate,imagePath,new Vector3(0, 0, 0),0);

		// Forwards the same index so the story controller's drum matches the one chosen here.
		PartyDecoaManager.Instance.storyController.ChangeDrum(index);
	}

	/// <summary>
	/// The index must be valid for m_GrainMat. Every grain object is activated and its child
	/// "ParticleSystem" renderer gets that material before the staggered playback starts.
	/// </summary>
	public void ChangeGrain(int index)
	{
		AudioManager.Instance.PlaySoundEffect("Common/stars");
		GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/sparking", "Common/stunning", "Common/amazing" });
        GamePageManager.gamePageInstance.PlayRandomSound();
		for(int i = 0;i<m_Grains.Length;i++)
		{
			m_Grains[i].gameObject.SetActive(true);
			ParticleSystemRenderer pr = m_Grains[i].Find("ParticleSystem").GetComponent<ParticleSystemRenderer>();
			pr.material = m_GrainMat[index];
		}
		StartCoroutine(PlayChangeGrainAnim());
	}

	/// <summary>
	/// Starts the grains 0.3s apart, so with four grains the last one starts at 0.9s.
	/// </summary>
	public IEnumerator PlayChangeGrainAnim()
	{
		for(int i = 0;i<m_Grains.Length;i++)
		{
			ParticleSystem ps = m_Grains[i].Find("ParticleSystem").GetComponent<ParticleSystem>();
			ps.Play();
			yield return new WaitForSeconds(0.3f);
		}

	}
	/// <summary>
	/// Builds the frame list for SpriteFrameAnim. Index 3 gives light3.png and light3_shine.png,
	/// raised 1 unit. Index 1 uses two shine frames at zero offset, and values outside 1 to 4 keep
	/// zero offset with the base-plus-shine frames.
	/// </summary>
	public void ChangeDecoraLight(int index)
	{
		string[] imagePath = {
			"Level_Party/decoalight/light"+index+".png",
			"Level_Party/decoalight/light"+index+"_shine.png"
		};
		if(index == 1)
		{
			imagePath = new string[]{
				"Level_Party/decoalight/light"+index+"_shine_1.png",
				"Level_Party/decoalight/light"+index+"_shine_2.png"
			};
		}
		Vector3 pos = Vector3.zero;
		switch(index){
			case 1:
			break;
			case 2:
			pos = new Vector3(0,1f,0);
			break;
			case 3:
			pos = new Vector3(0,1f,0);
			break;
			case 4:
			pos = new Vector3(0,2f,0);
			break;
		}
		m_DecorateLight.transform.localPosition = pos;
		m_DecorateLight.gameObject.SetActive(true);
		m_DecorateLight.GetComponent<SpriteFrameAnim>().SetSprite(imagePath);
	}

	public static bool s_LightIsSet = false;


	public void ShowFloorPaint(Color bgColor,Texture2D tex,int deskMeshIndex)
	{
		AudioManager.Instance.PlaySoundEffect("lv5/trendystyle");
		if(bgPaintSprite){
			// Each call makes a new Sprite from the caller's texture, and the previous sprite and
			// its texture are destroyed here. The texture passed in is therefore owned by this
			// renderer once a later call arrives.
			if (bgPaintSprite.sprite != null)
			{
				DestroyImmediate(bgPaintSprite.sprite.texture);
				DestroyImmediate(bgPaintSprite.sprite);
			}
			
			bgPaintSprite.sprite = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),Vector2.one*0.5f);
			// The reference is 768x1136 (1136/768 is about 1.4791666). Screens relatively wider
			// than that scale by width instead. For a 1920x1080 landscape screen, ratio2 is
			// 0.5625, so scaleX is 768/1920/0.94, about 0.426, and scaleY is 768/1920/1.4, about
			// 0.286.
			float scaleX = 1136f / Screen.height / 0.94f;
            float scaleY = 1136f / Screen.height / 1.4f;
            float ratio = 1.4791666f;
            float ratio2 = (float)Screen.height / Screen.width;
            if (ratio2 < ratio)
            {
                scaleX = 768f / Screen.width / 0.94f;
                scaleY = 768f / Screen.width / 1.4f;
            }
			this.bgPaintSprite.transform.localScale = new Vector3(scaleX,scaleY,1f);
		}		
		if(bgColorSprite){
			bgColorSprite.color =  bgColor;
			bgColorSprite.GetComponentInChildren<ParticleSystem>().Play();
		}
		// -1 hides the desk mesh. Any other index shows it only after its sprite has loaded.
		if(deskMeshIndex!=-1){
			StartCoroutine(LoadSpriteAndReplace("Level_Party/DeskPaint/Mesh/"+deskMeshIndex+".png",m_DeskMesh,(obj)=>{
				m_DeskMesh.gameObject.SetActive(true);
			}));
		}else{
			m_DeskMesh.gameObject.SetActive(false);
		}

		// The full-screen particles, the level-complete check and the magic sound happen only the
		// first time floor paint is applied.
		if(!PartyDecoaManager.Instance.STEP_4){
			PartyDecoaManager.Instance.quanpingParticle.Play();
			PartyDecoaManager.Instance.STEP_4 = true;
			PartyDecoaManager.Instance.CheckLevelComplete(true);

			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
	}
	/// <summary>
	/// The cutscene runs on hard-coded waits totalling about 31.7s, and the skip button grows in
	/// after 2.5s. Because it runs on this component, StopAllCoroutines in OnClickSkip halts it.
	/// </summary>
	public IEnumerator ShowAnim()
	{
		AudioManager.Instance.PlayBgMusic(storyBgMusic,true);
		talkController.gameObject.SetActive(true);
		yield return new WaitForEndOfFrame();

		anim.AnimationName = "animation";
		yield return new WaitForSeconds(2.5f);

		btnSkip.DOScale(1,0.7f).SetEase(Ease.OutBack);
		talkController.ShowRight("dialog/dialogue4_1.png","Level_Party/dialogue7");

		yield return new WaitForSeconds(4.5f);

		talkController.Hide();
		yield return new WaitForSeconds(1.5f);
		talkController.ShowRight("dialog/dialogue4_2.png","Level_Party/dialogue8");
		yield return new WaitForSeconds(1.8f);

		talkController.ShowLeft("dialog/dialogue4_3.png","Level_Party/dialogue9");

		yield return new WaitForSeconds(2.9f);

		talkController.ShowRight("dialog/dialogue4_4.png","Level_Party/dialogue10");
		yield return new WaitForSeconds(3.5f);

		talkController.ShowLeft("dialog/dialogue4_5.png","Level_Party/dialogue11");

		yield return new WaitForSeconds(4f);

		talkController.Hide();
		talkController.ShowLeft("dialog/dialogue4_6.png","Level_Party/dialogue12",false,1);
		yield return new WaitForSeconds(2f);

		talkController.ShowRight("dialog/dialogue4_7.png","Level_Party/dialogue13");

		yield return new WaitForSeconds(4.8f);

		talkController.ShowLeft("dialog/dialogue4_8.png","Level_Party/dialogue14");

		yield return new WaitForSeconds(2.2f);

		talkController.ShowRight("dialog/dialogue4_9.png","Level_Party/dialogue15");

		yield return new WaitForSeconds(2f);
		talkController.ShowNextBtn();
		// The skip button may already be gone if it was destroyed earlier, so it is destroyed only
		// while it still exists. Level complete is started on the manager.
		talkController.onNext = ()=>{
			if(btnSkip){
				Destroy(btnSkip.gameObject);
			}
			talkController.Hide();
			PartyDecoaManager.Instance.StartCoroutine(PartyDecoaManager.Instance.ShowLevelComplete());
		};
	}

	public void OnClickSkip(){
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		// DOKill stops the scale-in tween so it doesn't fight the shrink, and turning off
		// raycastTarget blocks a second click during the 0.75s shrink.
		btnSkip.DOKill();
		btnSkip.GetComponent<Graphic>().raycastTarget = false;
		btnSkip.DOScale(0,0.75f).SetEase(Ease.InBack).OnComplete(()=>{
			Destroy(btnSkip.gameObject);
		});
		// This halts every coroutine on this component, not only ShowAnim, so grain or sweep
		// animations in progress stop too. Level complete runs on the manager and is unaffected.
		this.StopAllCoroutines();
		PartyDecoaManager.Instance.storyController.StopLevelEndAnim();
		DialogManager.GetInstance().SetActive(false);
    	DialogManager.GetInstance().HideAll();
        PartyDecoaManager.Instance.StartCoroutine(PartyDecoaManager.Instance.ShowLevelComplete());
	}
	void OnDisable()
	{
	}

	/// <summary>
	/// Counts finished sweeps; reaching 3 switches to Scene2.
	/// </summary>
	int m_CleanLeafCount = 0;
	/// <summary>
	/// Lets only one sweep animation run at a time. Hovers during a sweep are ignored.
	/// </summary>
	bool m_IsInClean = false;
	public void OnBesomHover(SpriteCollisionTriggerTool tool)
	{
		if(m_IsInClean){
			return;
		}
		m_IsInClean = true;
		StartCoroutine(PlayCleanAnim(tool));

	}
	public IEnumerator PlayCleanAnim(SpriteCollisionTriggerTool tool)
	{
		// With no hovered leaf the guard is released and nothing is counted.
		if(tool.hoverCollider2D == null){
			m_IsInClean = false;
			yield break;
		}
		Collider2D collider = tool.hoverCollider2D;
		// Disabling the leaf's collider keeps the same leaf from being swept and counted again.
		collider.enabled = false;

		tool.transform.DOLocalRotate(new Vector3(0,0,17),0.3f);
		tool.transform.GetComponentInChildren<ParticleSystem>().Play();
		AudioManager.Instance.PlaySoundEffect("Common/blusher_use");
		
		yield return new WaitForSeconds(0.2f);

		// The leaf slides 15 local units right over 2s. The counter updates after about 1.2s,
		// before the slide ends.
		collider.transform.DOLocalMoveX(collider.transform.localPosition.x + 15,2f);
		collider.transform.DOLocalRotate(new Vector3(0,0,5),0.2f);
		tool.transform.GetComponentInChildren<ParticleSystem>().Stop();
		yield return new WaitForSeconds(0.2f);

		tool.transform.DOLocalRotate(new Vector3(0,0,0),0.2f);

		yield return new WaitForSeconds(0.8f);
		
		m_CleanLeafCount++;
		if(m_CleanLeafCount >= 3){
			AudioManager.Instance.PlaySoundEffect("Level_Party/alldonegirl");
			PartyDecoaManager.Instance.uiController.StartCoroutine(PartyDecoaManager.Instance.uiController.ShowUI());
			m_Scene1.gameObject.SetActive(false);
			StartCoroutine(PartyDecoaManager.Instance.uiController.FlashWhiteScreen(0,0.8f));
			m_Scene2.gameObject.SetActive(true);
			// The character is shifted to local x 0.08 for Scene2.
			anim.transform.parent.DOLocalMoveX(0.08f,0.2f);
		}

		m_IsInClean = false;
	}

	public void ZoomIn(float scale,Vector3 endPos,float duration)
	{
		m_Container.DOScale(scale,duration).SetEase(Ease.OutSine);
		m_Container.DOLocalMove(endPos,duration).SetEase(Ease.OutSine);
	}

	/// <summary>
	/// Restores scale 1 and the container's origin over 0.4s.
	/// </summary>
	public void ZoomOut()
	{
		m_Container.DOScale(1f,0.4f).SetEase(Ease.OutSine);
		m_Container.DOLocalMove(Vector3.zero,0.4f).SetEase(Ease.OutSine);
	}

	Transform m_PathPoint;

	public void LoadStarPath(Transform btn)
	{
		StarGamePopup popupMgr = PartyDecoaManager.Instance.uiController.ShowStarGamePopup(btn);

		// Instantiates "StarPath" from Resources under the container and resets its local scale
		// and position so it lines up with the container.
		m_PathPoint = Instantiate(Resources.Load<Transform>("StarPath"));
		m_PathPoint.SetParent(m_Container);

		m_PathPoint.transform.localScale = Vector3.one;
		m_PathPoint.transform.localPosition= Vector3.zero;

		PathPointManager pm = m_PathPoint.GetComponent<PathPointManager>();
		// Removing before adding leaves exactly one subscription each for the popup's tip and
		// finish handlers.
		pm.OnTouched -= popupMgr.HideTips;
		pm.OnFinish -= popupMgr.OnGameFinish;

		pm.OnTouched += popupMgr.HideTips;
		pm.OnFinish += popupMgr.OnGameFinish;

	}

	/// <summary>
	/// Valid only after LoadStarPath has set m_PathPoint; otherwise the reference is null.
	/// </summary>
	public void DestoryPathPoint()
	{
		Destroy(m_PathPoint.gameObject);
	}

	public void ShowStar()
	{
		m_Star.gameObject.SetActive(true);
		m_Star.gameObject.GetComponentInChildren<ParticleSystem>().Play();
	}
}
