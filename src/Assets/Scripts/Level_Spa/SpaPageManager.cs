/*
 * Drives the Spa level: after loading it shows a lock animation and a storyboard, then preloads
 * and plays the story controller's intro, and CheckLevelComplete starts the ending once all five
 * steps are set. The ending hands off to SpaPageStoryController.ShowEndAnim, which calls back into
 * ShowLevelComplete, which opens a present popup and then plays a typed "next story" sequence
 * before loading MapPage. The static Instance set in Awake is how the popup and story controller
 * reach this manager and its controllers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SpaPageManager : GamePageManager {

	public static SpaPageManager Instance;
	[Space] public AudioClip m_NextAppBgm;
	public SpaPageUIController uiController;
	public SpaPageViewController viewController;
	public SpaPageStoryController storyController;

	public RectTransform nextStory;

	public Material m_Anim1Mat;

	/// <summary>
	/// Holds the material's own texture so OnDisable can put it back after Init swaps in the loaded
	/// Anim1 texture.
	/// </summary>
	private Texture m_CachedAnim1Tex;

	void Awake(){
		Instance = this;
	}

	protected override void Init(){
		uiController.Init();
		viewController.Init();
		storyController.Init();
		DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_Spa.xml");

		//Cache texture, set dynamic texture
		m_CachedAnim1Tex = m_Anim1Mat.mainTexture;
		m_Anim1Mat.mainTexture = loadedTexture2D["Level_Spa/Anim1.png"];
	}

	protected override void OnLoadingRemoved(){
		//show Lock Animation and start SpaPage animation
		ModuleManager.Instance.EnterModule("comb1.0_noncore_backstage_release");
		// Order on entry: scene lock, then the storyboard popup, and only when that popup closes
		// does ShowStartAnim run.
		ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_SPA], ()=>{
			var storyPopup = StoryBoardPopup.ShowStoyBoardWithText("Level_Spa/storyboard.png", "Emergency! The magic power is growing weak, and Vanessa is going to turn back to Hannah!", "StoryBoard/lv5story");
			storyPopup.onCloseEvent.AddListener(()=>{
				ShowStartAnim();
			});
		});
	}

	protected override void OnUnlockContents()
	{

	}

	protected override void OnUnlockLevels()
	{
		uiController.UnlockLevels();
	}

	/// <summary>
	/// Returns true and starts the ending only when all five STEP flags are set; otherwise it just
	/// returns false. Pass false to skip the progress bar animation.
	/// </summary>
	public bool CheckLevelComplete(bool showChangeAnim = true){
		if(showChangeAnim){
			uiController.ShowProgressChangeAnim();
		}

		if(STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5){
			StartCoroutine(ShowEndAnim());
			return true;
		}
		return false;
	}

	public void ShowStartAnim(){
		BlockLayer.Show();
		AudioManager.Instance.PlayBgMusic(storyController.m_Bgm);
		BlockLayer.Remove();

		ShowStartStory();
	}

	/// <summary>
	/// Hides the buttons and the bar, waits two seconds under BlockLayer, then swaps to the story
	/// view for the ending.
	/// </summary>
	IEnumerator ShowEndAnim(){
		BlockLayer.Show();
		uiController.HideBtns();
		uiController.HideFirstBar2();
		yield return new WaitForSeconds(2f);
		BlockLayer.Remove();

		ShowEndStory();
	}

	/// <summary>
	/// Plays the level-finish particle and saves the completion count under BlockLayer, then opens
	/// the present popup without autoMap; the next-story sequence starts from the popup's
	/// OnComplete.
	/// </summary>
	public IEnumerator ShowLevelComplete(){
		BlockLayer.Show();
		yield return new WaitForSeconds(1f);
		AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
		levelfinishParticle.Play();
		UnlockManager.instance.SaveLvCompleteCount();
		yield return new WaitForSeconds(2f);
		BlockLayer.Remove();
		PresentPopupController presentPop = BasePopUp.Show<PresentPopupController>("PresentPopup");
		presentPop.autoMap = false;
		presentPop.OnComplete = ()=>{
			StartCoroutine(ShowNextStory());
		};
	}

	/// <summary>
	/// Overlays nextStory on top of its siblings, fades in its Bg image, then types six lines in
	/// turn. Each line loops the typing sound for its DOText duration and waits 0.5 to 1 s longer
	/// (3 s typing, 3.5 s wait), so typing finishes before the text is cleared. Clearing makes each
	/// DOText start from an empty string. The waits add up to about 40.5 s, including the 0.5 s
	/// fade, before MapPage loads.
	/// </summary>
	IEnumerator ShowNextStory(){
		AudioManager.Instance.StopAllMusic();
		AudioManager.Instance.PlayBgMusic(m_NextAppBgm);
		nextStory.gameObject.SetActive(true);
		nextStory.SetAsLastSibling();
		yield return nextStory.Find("Bg").GetComponent<Image>().DOFade(1f, 0.5f).WaitForCompletion();
		var text = nextStory.GetComponentInChildren<Text>();
		yield return new WaitForSeconds(0.5f);
		AudioManager.Instance.PlayMusic("UI/Type", loop:true);
		text.DOText("Next on Secret Double Life...", 3f).OnComplete(()=>{
			AudioManager.Instance.StopMusicByPath("UI/Type");
		});
		AudioManager.Instance.PlaySoundEffect("Level_Spa/nextonsecretdoublelife");
		yield return new WaitForSeconds(3.5f);
		text.text = string.Empty;
		AudioManager.Instance.PlayMusic("UI/Type", loop:true);
		text.DOText("The winner of TEEN IDOL is —— Vanessa!", 7f).OnComplete(()=>{
			AudioManager.Instance.StopMusicByPath("UI/Type");
		});
		AudioManager.Instance.PlaySoundEffect("Level_Spa/next1");
		yield return new WaitForSeconds(8f);
		text.text = string.Empty;
		AudioManager.Instance.PlayMusic("UI/Type", loop:true);
		text.DOText("Hey Vanessa, can I invite you to an ice cream date?", 3f).OnComplete(()=>{
			AudioManager.Instance.StopMusicByPath("UI/Type");
		});
		AudioManager.Instance.PlaySoundEffect("Level_Spa/next2");
		yield return new WaitForSeconds(4f);
		text.text = string.Empty;
		AudioManager.Instance.PlayMusic("UI/Type", loop:true);
		text.DOText("OMG, we are surrounded by reporters!", 4f).OnComplete(()=>{
			AudioManager.Instance.StopMusicByPath("UI/Type");
		});
		AudioManager.Instance.PlaySoundEffect("Level_Spa/next3");
		yield return new WaitForSeconds(5f);
		text.text = string.Empty;
		AudioManager.Instance.PlayMusic("UI/Type", loop:true);
		text.DOText("Hannah, come and see this! Jeremy is on the newspaper, he is dating a superstar girl named Vanessa!", 9f).OnComplete(()=>{
			AudioManager.Instance.StopMusicByPath("UI/Type");
		});
		AudioManager.Instance.PlaySoundEffect("Level_Spa/next4");
		yield return new WaitForSeconds(10f);
		text.text = string.Empty;
		AudioManager.Instance.PlayMusic("UI/Type", loop:true);
		text.DOText("More stories of Hannah and Vanessa will be revealed. Stay tuned for our next app!", 8f).OnComplete(()=>{
			AudioManager.Instance.StopMusicByPath("UI/Type");
		});
		AudioManager.Instance.PlaySoundEffect("Level_Spa/nextappsecretdoublelife");
		yield return new WaitForSeconds(9f);
		Loading.Create("MapPage");
	}

	private void ShowEndStory(){
		viewController.gameObject.SetActive(false);
		storyController.gameObject.SetActive(true);
		// The ending coroutine runs on the story controller, so its own StopAllCoroutines in
		// OnClickSkip can cancel it.
		storyController.StartCoroutine(storyController.ShowEndAnim());
	}

	private void ShowStartStory(){
		// The handler is added before StartPreLoad so it is in place when preloading completes;
		// each call adds one more handler.
		storyController.OnPreloaded += ()=>{
			storyController.StartCoroutine(storyController.ShowBeginAnim());
		};
		storyController.StartPreLoad();
	}

	void OnDisable(){
		// Both are checked because either may already be destroyed when the manager is disabled.
		if(m_CachedAnim1Tex && m_Anim1Mat){
			m_Anim1Mat.mainTexture = m_CachedAnim1Tex;
		}
	}
}
