/*
 * Plays the Spa level's scripted intro and ending as timed coroutines that drive the animator,
 * dialog lines and music, with a skip button that can cut either one short. ShowBeginAnim ends in
 * StartGame, which swaps the story view for the gameplay view. ShowEndAnim ends by starting
 * SpaPageManager.ShowLevelComplete. m_ClickSkipAction tells OnClickSkip which of the two is
 * playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SpaPageStoryController : BaseView {

	public Animator m_StoryAnim;
	public TalkUIController talkUIController;
	public AudioClip m_Bgm;
	public AudioClip m_ChangeBgm;

	public Transform btnSkip;
	/// <summary>
	/// 0 means the intro is playing and skipping starts the game; any other value means the ending
	/// is playing and skipping jumps to level complete.
	/// </summary>
	private int m_ClickSkipAction;

	void Awake(){

	}

	protected override void PreLoadComplete()
	{
		base.PreLoadComplete();
	}

	public void Init(){
		
	}

	/// <summary>
	/// After the skip button appears, the waits total 41 s (5+5+2+16+6+7). The change music plays
	/// for the 16 s stretch before m_Bgm resumes with dialog 2.
	/// </summary>
	public IEnumerator ShowBeginAnim(){
		AudioManager.Instance.StopAllMusic();
		AudioManager.Instance.PlayBgMusic(m_Bgm);
		SpaPageManager.Instance.uiController.StartCoroutine(SpaPageManager.Instance.uiController.FlashWhiteScreen(0f, 1f));
		yield return new WaitForEndOfFrame();

		m_StoryAnim.gameObject.SetActive(true);
		m_StoryAnim.transform.localScale = Vector3.one;
		m_StoryAnim.Play("StartAnim");
		yield return new WaitForEndOfFrame();
		SpaPageManager.Instance.storyController.ShowSkipButton(0);

		yield return new WaitForSeconds(5f);
		DialogManager.GetInstance().SetActive(true);
		DialogManager.GetInstance().ShowDialog(0);
		yield return new WaitForSeconds(5f);
		DialogManager.GetInstance().ShowDialog(1);
		yield return new WaitForSeconds(2f);
		AudioManager.Instance.StopBgMusic();
		AudioManager.Instance.PlayBgMusic(m_ChangeBgm);
		yield return new WaitForSeconds(16f);
		AudioManager.Instance.StopBgMusic();
		AudioManager.Instance.PlayBgMusic(m_Bgm);
		DialogManager.GetInstance().ShowDialog(2);
		yield return new WaitForSeconds(6f);
		DialogManager.GetInstance().ChangeText(3);
		yield return new WaitForSeconds(7f);
		m_ClickSkipAction = 1;
		// Raycasts stay off while the button shrinks so a click cannot land mid-animation; they
		// are turned back on before the button is deactivated so it can be shown again.
		btnSkip.GetComponent<Graphic>().raycastTarget = false;
		btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(()=>{
			btnSkip.GetComponent<Graphic>().raycastTarget = true;
			btnSkip.gameObject.SetActive(false);
		});
		StartGame();
		yield return null;
	}

	/// <summary>
	/// Deactivating this controller's GameObject also ends any coroutine running on it, which is
	/// how ShowBeginAnim stops when skipped.
	/// </summary>
	public void StartGame(){
		SpaPageManager.Instance.uiController.StartCoroutine(SpaPageManager.Instance.uiController.FlashWhiteScreen(0f, 1f));
		SpaPageManager.Instance.viewController.gameObject.SetActive(true);
		SpaPageManager.Instance.storyController.gameObject.SetActive(false);
		SpaPageManager.Instance.viewController.ShowGirl();
		
		SpaPageManager.Instance.uiController.StartCoroutine(SpaPageManager.Instance.uiController.ShowUI2());
		AudioManager.Instance.StopAllMusic();
		AudioManager.Instance.PlayBgMusic(SpaPageManager.Instance.bgMusic);
	}

	/// <summary>
	/// The skip button appears 2.5 s in with action 1; the timed steps add up to 45.7 s before
	/// ShowLevelComplete starts.
	/// </summary>
	public IEnumerator ShowEndAnim(){
		AudioManager.Instance.StopAllMusic();
		AudioManager.Instance.PlayBgMusic(m_Bgm);
		SpaPageManager.Instance.uiController.StartCoroutine(SpaPageManager.Instance.uiController.FlashWhiteScreen(0f, 1f));
		yield return new WaitForEndOfFrame();

		m_StoryAnim.gameObject.SetActive(true);
		m_StoryAnim.transform.localScale = Vector3.one;
		m_StoryAnim.Play("stand_by");

		yield return new WaitForEndOfFrame();
		AudioManager.Instance.PlaySoundEffect("Level_Spa/Knocking_01");
		yield return new WaitForSeconds(2.5f);
		ShowSkipButton(1);
		DialogManager.GetInstance().SetActive(true);
		DialogManager.GetInstance().ShowDialog(4);
		yield return new WaitForSeconds(4.8f);
		DialogManager.GetInstance().ChangeText(5);
		yield return new WaitForSeconds(4);
		m_StoryAnim.Play("EndAnim");
		DialogManager.GetInstance().ShowDialog(6);
		yield return new WaitForSeconds(3.5f);
		DialogManager.GetInstance().ShowDialog(7);
		yield return new WaitForSeconds(4.5f);
		DialogManager.GetInstance().ShowDialog(8);
		yield return new WaitForSeconds(6.2f);
		DialogManager.GetInstance().ShowDialog(9);
		yield return new WaitForSeconds(6.2f);
		DialogManager.GetInstance().ShowDialog(10);
		yield return new WaitForSeconds(6f);
		DialogManager.GetInstance().ChangeText(11);
		yield return new WaitForSeconds(4f);
		DialogManager.GetInstance().ShowDialog(12);
		yield return new WaitForSeconds(4f);
		// Started on the manager so it keeps running after this controller stops its coroutines.
		SpaPageManager.Instance.StartCoroutine(SpaPageManager.Instance.ShowLevelComplete());
	}

	public void ShowSkipButton(int action){
		m_ClickSkipAction = action;
		btnSkip.gameObject.SetActive(true);
		btnSkip.DOScale(1, 0.7f).SetEase(Ease.OutBack);
	}

	public void HideSkipButton(){
		// Kills any grow tween still running so it does not fight the shrink.
		btnSkip.DOKill(false);
		btnSkip.GetComponent<Graphic>().raycastTarget = false;
		btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(()=>{
			btnSkip.GetComponent<Graphic>().raycastTarget = true;
			btnSkip.gameObject.SetActive(false);
		});
	}

	public void OnClickSkip(){
		if(m_ClickSkipAction == 0){
			// This stops the view controller's coroutines; the intro coroutine itself ends when
			// StartGame deactivates this object.
			SpaPageManager.Instance.viewController.StopAllCoroutines();
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
			AudioManager.Instance.StopAllMusic();
			HideSkipButton();
			StartGame();
			DialogManager.GetInstance().SetActive(false);
			DialogManager.GetInstance().HideAll();
		}
		else{
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
			btnSkip.DOKill(false);
			btnSkip.GetComponent<Graphic>().raycastTarget = false;
			btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(()=>{
				// Destroyed rather than deactivated, since the ending offers no further skip.
				Destroy(btnSkip.gameObject);
			});
			// Cancels ShowEndAnim so it cannot start ShowLevelComplete a second time; the animator
			// is frozen at speed 0 on its current frame.
			StopAllCoroutines();
			DialogManager.GetInstance().SetActive(false);
			DialogManager.GetInstance().HideAll();
			m_StoryAnim.speed = 0;
			SpaPageManager.Instance.StartCoroutine(SpaPageManager.Instance.ShowLevelComplete());
		}
	}

	void OnEnable(){
	}

	void OnDisable(){
	}

}
