/*
 * The scene manager for the guitar repair level. Awake publishes it as the static Instance that
 * popups use to reach the UI, view and story controllers, and Init sets up those three controllers
 * and the level dialog. After loading, a storyboard plays and its close starts the opening story.
 * CheckLevelComplete finishes the level once all five step flags are set. The animation material's
 * texture is replaced in Init and restored in OnDisable.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RepairGuitarPageManager : GamePageManager {
	[Space]
	public AudioClip m_NextAppBgm;
	
	/// <summary>
	/// Set in Awake, so the most recently woken manager wins.
	/// </summary>
	public static RepairGuitarPageManager Instance = null;
	public RepairGuitarUIController uiController;
	public RepairGuitarViewController viewController;
	public RepairGuitarStoryController storyController;
	public RectTransform nextStory;
	public Material m_Anim1Mat;
	Texture m_CachedAnim1Tex;
	void Awake () {
		Instance = this;
	}

	protected override void Init ()
	{
		uiController.Init ();
		viewController.Init ();
		storyController.Init ();
		DialogManager.GetInstance ().InitDialog ("dialog/Dialog_Level_RepairGuitar.xml");

		// The material's original texture is cached so OnDisable can put it back on the shared
		// material.
		m_CachedAnim1Tex = m_Anim1Mat.mainTexture;
		m_Anim1Mat.mainTexture = BasePageManager.loadedTexture2D ["Level_RepairGuitar/LevelAnim1.png"];
	}

	protected override void OnLoadingRemoved ()
	{
		ModuleManager.Instance.EnterModule ("comb1.0_noncore_guitarfix", false);
		// When the storyboard closes, a white flash plays and the start animation begins.
		StoryBoardPopup.ShowStoyBoardWithText ("Level_RepairGuitar/storyboard.png", "Just in time! But Vanessa doesn't have any instruments, could you help her?","StoryBoard/lv1story", 6f).onCloseEvent.AddListener(delegate() {
			StartCoroutine (uiController.FlashWhiteScreen(0f , 0.8f));
			ShowStartAnim ();
		});
	}

	protected override void OnUnlockContents ()
	{
		uiController.UnlockToolsAndDecoras ();
	}

	protected override void OnUnlockLevels ()
	{
		uiController.UnlockLevels ();
	}

	/// <summary>
	/// The progress animation is optional. Saving and the screenshot happen only when all five
	/// steps are done, and the return value reports that.
	/// </summary>
	public bool CheckLevelComplete (bool showChangeAnim = true) {
		if (showChangeAnim) {
			uiController.ShowProgressChangeAnim ();
		}

		if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5) {
			StartCoroutine (ShowLevelComplete());
			viewController.m_Guitar.SaveGuitar ();
			viewController.m_ScreenShotGuitar.LoadGuitar ();
			viewController.m_ScreenShotGuitar.ScreenShotGuitarForShow ();
			return true;
		} else {
			return false;
		}
	}

	public void ShowStartAnim(){
		BlockLayer.Show ("BlockLayer2");
		AudioManager.Instance.PlayBgMusic(storyController.m_Bgm , true);
		BlockLayer.Remove ();
		ShowStartStory ();
	}

	IEnumerator ShowEndAnim () {
		BlockLayer.Show ("BlockLayer2");
		uiController.HideBtns ();
		uiController.HideFirstBar2 ();
		yield return new WaitForSeconds (2f);
		BlockLayer.Remove ();
		ShowEndStory ();
	}

	public IEnumerator ShowLevelComplete (){
		BlockLayer.Show ("BlockLayer2");
		yield return new WaitForSeconds (1f);
		AudioManager.Instance.PlaySoundEffect ("UI/MagicWand",1f,0f);
		levelfinishParticle.Play ();
		// The unlocked map level is only ever raised to 2, never lowered.
		if (UnlockManager.instance.GetUnlockMapLevel () < 2) {
			BasePageManager.sharedData ["UnlockedMap"] = 2;
			UnlockManager.instance.SetMapLevel (2);
		}
		UnlockManager.instance.SaveLvCompleteCount ();
		yield return new WaitForSeconds (2f);
		BlockLayer.Remove ();
		PresentPopupController presentPop = BasePopUp.Show<PresentPopupController>("PresentPopup" , null , null);
	}

	void ShowEndStory(){
		viewController.gameObject.SetActive (false);
		storyController.gameObject.SetActive (true);
		storyController.StartCoroutine (storyController.ShowEndAnim ());
	}

	void ShowStartStory(){
		// The handler is attached before StartPreLoad so it is in place when preloading finishes.
		// Each call adds one more handler.
		storyController.OnPreloaded += delegate {
			storyController.StartCoroutine(storyController.ShowBeginAnim());
		};
		storyController.StartPreLoad ();
	}

	/// <summary>
	/// The swapped texture is restored only if both the cached texture and the material still
	/// exist.
	/// </summary>
	void OnDisable () {
		if (m_CachedAnim1Tex && m_Anim1Mat) {
			m_Anim1Mat.mainTexture = m_CachedAnim1Tex;
		}
	}
}
