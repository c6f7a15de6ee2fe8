/*
 * Drives the spa level's page UI with DOTween. It slides two tool bars in and out, pops the four
 * corner buttons, loops a hand hint, flashes a white mask and plays open and close animations on
 * draggable tools. ShowUI1 and ShowUI2 are coroutines the caller must start; each holds a
 * BlockLayer until its bar's children have slid in, then lifts it before animating the buttons.
 * Each tool show method hooks a back handler onto the drag component's OnTweenOverAction, and that
 * handler restores the tool's visuals.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class SpaPageUIController : MonoBehaviour {
	public RectTransform btnHome;
	public RectTransform btnStore;
	public RectTransform btnMoregame;
	public RectTransform btnProgress;

	public RectTransform m_FristBar1;
	public RectTransform m_FristBar2;

	public RectTransform handTip;
	/// <summary>
	/// Holds the current looping hand-hint sequence so a later show or hide can kill it, keeping
	/// only one running.
	/// </summary>
	Sequence m_HandTipQue;

	public Image m_WhiteMask;

	void Awake() {
		// Both bars start hidden; ShowUI1, ShowUI2 and ShowFirstBar2 activate them.
		m_FristBar1.gameObject.SetActive(false);
		m_FristBar2.gameObject.SetActive(false);
	}

	public void Init() {

	}

	public void UnlockLevels() {
		// Passing true includes inactive children, so tools in hidden slots are found too; only
		// Full_Level tools are unlocked.
		var components = m_FristBar2.GetComponentsInChildren<BaseTool>(true);
		foreach(var comp in components) {
			if(comp.iapShopType == IapPopUp.IapShopType.Full_Level) {
				comp.Unlock();
			}
		}
	}
	public void HideHandTip() {
		m_HandTipQue.Kill();
		handTip.gameObject.SetActive(false);
	}

	public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during) {
		m_HandTipQue.Kill();
		handTip.gameObject.SetActive(true);
		// Alpha is reset to opaque because a killed sequence can leave the image partly faded.
		handTip.GetComponentInChildren<Image>().color = Color.white;
		handTip.position = startPos;
		// Moving it to the last sibling draws the hand above the other children of its parent.
		handTip.transform.SetAsLastSibling();
		
		m_HandTipQue = DOTween.Sequence();
		m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
		m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
		m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
		m_HandTipQue.AppendInterval(0.2f);
		// Loops forever until HideHandTip or another ShowHandTip kills it; one cycle lasts 0.6 s
		// plus during, e.g. 1.6 s for during = 1.
		m_HandTipQue.SetLoops(-1);
		m_HandTipQue.Play();
	}

	public IEnumerator ShowUI1() {
		BlockLayer.Show("BlockLayer2");
		m_FristBar1.gameObject.SetActive(true);
		// Starts at index 1, so child 0 never moves, and stops at index 2. Each child is pushed
		// 200 left here and moved 200 right later, ending where it began: x = 50 goes to -150,
		// then tweens back to 50.
		for(int i = 1;i < m_FristBar1.childCount && i < 3;i++) {
			RectTransform WordItem = m_FristBar1.GetChild(i) as RectTransform;
			Vector2 pos = WordItem.anchoredPosition;
			pos.x -= 200;
			WordItem.anchoredPosition = pos;
		}
		yield return new WaitForSeconds(0.4f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		// The children only start sliding once the bar's own slide has finished.
		yield return m_FristBar1.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
		yield return new WaitForSeconds(0.05f);
		for(int i = 1;i < m_FristBar1.childCount && i < 3;i++) {
			RectTransform child = m_FristBar1.GetChild(i) as RectTransform;
			child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
			// Staggers the children 0.1 s apart, with a click sound for each one.
			yield return new WaitForSeconds(0.1f);
			AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
		}

		// Input is unblocked before the buttons come in, so the buttons' delays don't hold up the
		// player.
		BlockLayer.Remove();
		yield return new WaitForSeconds(0.25f);
		
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
		btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
		btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
		// Scale is reset because HideBtns may have left the progress button at zero.
		btnProgress.localScale = Vector3.one;
		btnProgress.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
	}

	public void HideFirstBar1() {
		// Stops any running slide on the bar so it doesn't fight the slide out.
		m_FristBar1.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		// The bar is deactivated only after the slide out completes.
		m_FristBar1.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(()=>{
			m_FristBar1.gameObject.SetActive(false);
		});
	}

	public IEnumerator ShowUI2() {
		BlockLayer.Show("BlockLayer2");
		m_FristBar2.gameObject.SetActive(true);

		// Same sequence as ShowUI1, but it moves children 1 to 6. It adds a third rope sound at
		// 0.5 s to match the progress button's delay.
		for(int i = 1;i < m_FristBar2.childCount && i < 7;i++) {
			RectTransform WordItem = m_FristBar2.GetChild(i) as RectTransform;
			Vector2 pos = WordItem.anchoredPosition;
			pos.x -= 200;
			WordItem.anchoredPosition = pos;
		}
		yield return new WaitForSeconds(0.4f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		yield return m_FristBar2.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
		yield return new WaitForSeconds(0.05f);
		for(int i = 1;i < m_FristBar2.childCount && i < 7;i++) {
			RectTransform child = m_FristBar2.GetChild(i) as RectTransform;
			child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
			yield return new WaitForSeconds(0.1f);
			AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
		}

		BlockLayer.Remove();
		yield return new WaitForSeconds(0.25f);
		
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
		btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
		btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
		btnProgress.localScale = Vector3.one;
		btnProgress.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.5f);
	}

	public void ShowFirstBar2() {
		BlockLayer.Show("BlockLayer2");
		m_FristBar2.gameObject.SetActive(true);
		// The sound and the slide both wait 0.9 s. The block stays up until the delayed slide
		// completes.
		m_FristBar2.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
		m_FristBar2.DOAnchorPosX(85, 0.4f).SetDelay(0.9f).SetEase(Ease.OutBack).OnComplete(()=>{

			BlockLayer.Remove();
		});
	}

	public void HideFirstBar2() {
		m_FristBar2.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		m_FristBar2.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(()=>{
			m_FristBar2.gameObject.SetActive(false);
		});

	}

	public void ShowBtns() {
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		// Scales back from whatever HideBtns left, which is zero after a full hide.
		btnProgress.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
		btnStore.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
		btnMoregame.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
		btnHome.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutBack);
	}

	public void HideBtns() {
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
		btnProgress.DOScale(Vector3.zero, 0.2f);
		btnStore.DOScale(Vector3.zero, 0.2f);
		btnMoregame.DOScale(Vector3.zero, 0.2f);
		btnHome.DOScale(Vector3.zero, 0.2f);
	}

	public void ShowShoesPopup(Transform btn) {
		BasePopUp.Show<ShoesPopup>("ShoesPopup", btn);
	}

	public void ShowNotebookPopup(Transform btn) {
		BasePopUp.Show<NotebookPopup>("NotebookPopup", btn);
	}

	public void ShowChecklistPopup(Transform btn) {
		BasePopUp.Show<CheckListPopup>("SpaCheckListPopup", btn);
	}

	public void ShowProgressChangeAnim() {
		btnProgress.DOKill();
		// FastBeyond360 makes a full turn instead of treating 360 as no change. OnComplete snaps
		// to identity so the rotation doesn't build up.
		btnProgress.DOLocalRotate(new Vector3(0,0,360),1,RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(()=>{
			btnProgress.localRotation = Quaternion.identity;
		});
	}

	public void Tool1ShowAnim(UGUIDrag drager) {
		// Removing before adding leaves exactly one subscription however often this is called.
		drager.OnTweenOverAction -= Tool1Back;
		drager.OnTweenOverAction += Tool1Back;

		var paper = drager.transform.Find("Paper") as RectTransform;
		paper.DOKill();
		// Y is forced to 0 first, so the rise always starts from the same place even if an earlier
		// tween was interrupted.
		paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, 0);
		paper.DOAnchorPosY(50, 0.3f).SetEase(Ease.OutBack).OnComplete(()=>{
			// Once the paper is up, the drag target's image becomes opaque and the paper's inner
			// image becomes transparent.
			drager.dragTarget.GetComponent<Image>().color = Color.white;
			paper.Find("Image").GetComponent<Image>().color = new Color(1,1,1,0);
		});
	}

	/// <summary>
	/// Reverses Tool1ShowAnim: it unsubscribes, hides the drag target's image, snaps the paper to
	/// 50 and drops it to 17.4.
	/// </summary>
	private void Tool1Back(UGUIDrag drager) {
		drager.OnTweenOverAction -= Tool1Back;
		drager.dragTarget.GetComponent<Image>().color = new Color(1,1,1,0);
		var paper = drager.transform.Find("Paper") as RectTransform;
		paper.Find("Image").GetComponent<Image>().color = Color.white;
		paper.DOKill();
		paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, 50);
		paper.DOAnchorPosY(17.4f, 0.3f).SetEase(Ease.InBack).OnComplete(()=>{
			paper.Find("Image").GetComponent<Image>().color = Color.white;
		});
	}

	public void Tool2ShowAnim(UGUIDrag drager) {
		drager.OnTweenOverAction -= Tool2Back;
		drager.OnTweenOverAction += Tool2Back;

		// The "Gai" child drops from 17 to -21 on show; Tool2Back raises it from -21 to 17.
		var paper = drager.transform.Find("Gai") as RectTransform;
		paper.DOKill();
		paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, 17);
		paper.DOAnchorPosY(-21, 0.3f).SetEase(Ease.InBack);
	}

	private void Tool2Back(UGUIDrag drager) {
		var paper = drager.transform.Find("Gai") as RectTransform;
		paper.DOKill();
		paper.anchoredPosition = new Vector2(paper.anchoredPosition.x, -21);
		paper.DOAnchorPosY(17, 0.3f).SetEase(Ease.OutBack);
	}


	public void Tool6ShowAnim(UGUIDrag drager) {
		drager.OnTweenOverAction -= Tool6Back;
		drager.OnTweenOverAction += Tool6Back;
		// Hides the drag target by zero alpha and activates its "Image" child; Tool6Back reverses
		// both and unsubscribes.
		drager.dragTarget.GetComponent<Image>().color = new Color(1,1,1,0);
		var paper = drager.dragTarget.transform.Find("Image");
		paper.gameObject.SetActive(true);
	}

	public void Tool6Back(UGUIDrag drager) {
		drager.OnTweenOverAction -= Tool6Back;
		drager.dragTarget.GetComponent<Image>().color = Color.white;
		var paper = drager.dragTarget.transform.Find("Image");
		paper.gameObject.SetActive(false);
	}

	public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f) {
		m_WhiteMask.gameObject.SetActive(true);

		// A zero fadeInTime makes the mask opaque at once and skips the wait, so the fade out
		// starts in the same frame.
		if(fadeInTime == 0)
			m_WhiteMask.color = new Color(1, 1, 1, 1);
		else {
			m_WhiteMask.DOFade(1, fadeInTime);
			yield return new WaitForSeconds(fadeInTime);
		}

		m_WhiteMask.DOFade(0, fadeOutTime);

		// The mask is deactivated only after the fade out has had its full time.
		yield return new WaitForSeconds(fadeOutTime);

		m_WhiteMask.gameObject.SetActive(false);
	}

	public void ShowMessagePopup() {
		// The popup is named "MessagePopup" but shown with the CheckListPopup type.
		BasePopUp.Show<CheckListPopup>("MessagePopup");
		StartCoroutine(WaitAndCompleteLevel());
	}

	IEnumerator WaitAndCompleteLevel()
    {
        // After 6 s it stops the dialogue music and starts the level-complete coroutine on
        // SpaPageManager, so that coroutine runs under the manager.
        yield return new WaitForSeconds(6);

        AudioManager.Instance.StopMusicByPath("Level_Spa/lv5dialogue");

        SpaPageManager.Instance.StartCoroutine(SpaPageManager.Instance.ShowLevelComplete());
    }
}
