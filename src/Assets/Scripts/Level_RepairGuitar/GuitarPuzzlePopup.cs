/*
 * A puzzle popup where five broken guitar parts are dragged back into place. Init starts 11 sprite
 * loads (the whole guitar, plus each part into both Parts and TopPartPoints), and LoadCallback
 * starts InitGame only when all 11 have reported. InitGame flies the loose parts to the same-named
 * points under BottomPart, enables their dragging and shows a looping hand hint. When a part is
 * dropped on its slot, OnPartHover tweens it home, makes the matching top part fully opaque and
 * counts it. Once every slot is filled, Complete plays effects, queues the repair animation for
 * when the popup closes, and closes it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class GuitarPuzzlePopup : BasePopUp
{
	[Space]
	Transform m_Unbroken;
	Transform m_TopParts;
	Transform m_Parts;
	Transform m_BottomPosints;
	/// <summary>
	/// m_Count is the number of parts placed so far. m_LoadCount is the number of sprite loads
	/// still pending.
	/// </summary>
	int m_Count = 0;
	int m_LoadCount = 0;
	bool m_Finish = false;
	public RectTransform handTip;
	private Transform m_SelectedStyleRoot;
	protected override void OnStart ()
	{
		base.OnStart ();
		AudioManager.Instance.PlaySoundEffect ("Level_Party/letssee", 1f, 0f);
		GamePageManager.gamePageInstance.ResetSoundRandCount ("default");
		Init ();
	}

	protected override void OnClose ()
	{
		base.OnClose ();
	}

	/// <summary>
	/// Dragging stays off for the 2 s flight so parts can't be grabbed mid-tween. Each part needs a
	/// BottomPart child with the same name, or Find returns null.
	/// </summary>
	IEnumerator InitGame(){
		yield return new WaitForSeconds (0.5f);
		m_Parts.parent.gameObject.SetActive(true);
		yield return new WaitForSeconds (0.5f);
		AudioManager.Instance.PlaySoundEffect ("Common/GlassCrackCrunch1",1f,0f);
		for (int i = 0; i < m_Parts.childCount; i++) {
			Transform child = m_Parts.GetChild (i);
			Transform target = m_BottomPosints.Find (child.name);
			child.DOLocalMove (target.localPosition, 2f).SetEase(Ease.InOutQuart);
			child.DOScale (target.localScale , 2f);
			child.DOLocalRotate (target.localEulerAngles ,  2f, RotateMode.FastBeyond360);
			child.GetComponent<UGUIDrag> ().enabled = false;
		}
		yield return new WaitForSeconds (2f);
		for (int i = 0; i < m_Parts.childCount; i++) {
			Transform child = m_Parts.GetChild (i);
			child.GetComponent<UGUIDrag> ().enabled = true;
		}
		handTip.gameObject.SetActive (true);
		// A loop count of -1 makes the hint repeat until it is killed.
		handTip.DOAnchorPos (new Vector2 (17,190), 2).SetLoops (-1,LoopType.Restart);
		BlockLayer.Remove ();
	}

	public void Init () {
		Transform root = container.Find ("GameRoot");
		this.m_SelectedStyleRoot = root;
		m_Parts = root.Find ("Parts");
		m_BottomPosints = root.Find ("BottomPart");
		m_TopParts = root.Find ("TopPartPoints");
		m_Unbroken = root.Find ("Top");
		int partCount = 5;
		// 5 × 2 + 1 = 11 callbacks are expected. The game starts only after the last one brings
		// the count to zero.
		m_LoadCount = partCount * 2 + 1;
		string filePath = "Level_RepairGuitar/GuitarPuzzle/";
		StartCoroutine (LoadSpriteAndReplace(filePath + "Guitar.png", m_Unbroken.GetComponent<Image> (), LoadCallback));
		for (int i = 1; i <= partCount; i++) {
			StartCoroutine (LoadSpriteAndReplace(filePath + i + ".png", m_Parts.Find("Part" + i).GetComponent<Image> (), LoadCallback));
			StartCoroutine (LoadSpriteAndReplace(filePath + i + ".png", m_TopParts.Find("Part" + i).GetComponent<Image> (), LoadCallback));
		}
	}

	private void LoadCallback(Sprite t){
		m_LoadCount--;
		if (m_LoadCount == 0) {
			StartCoroutine (InitGame ());
		}
	}

	/// <summary>
	/// Timeline: the part moves onto the slot in 0.5 s, grows to 1.2 from 0.5 s, then from 1 s
	/// shrinks to 1 while spinning 720° over 1.5 s. The slot collider and drag component are
	/// destroyed right away so the part can't be dropped again while it animates.
	/// </summary>
	public void OnPartHover(CollisionTriggerTool tool){
		Transform p = tool.transform;
		Transform dest = tool.currentCollider.transform;
		p.DOMove (dest.position  ,0.5f);
		p.DOScale (Vector3.one * 1.2f , 0.5f).SetDelay (0.5f);
		HideFlashTips ();
		AudioManager.Instance.PlaySoundEffect ("UI/Click",1f,0f);
		p.DOScale (Vector3.one , 1.5f).SetDelay (1f).SetEase (Ease.InBack);
		p.DOLocalRotate (dest.localEulerAngles + Vector3.forward * 720,  1.5f, RotateMode.FastBeyond360).SetEase (Ease.InOutQuart).SetDelay (1f).OnComplete (() => {
			tool.drager.dragTarget.SetParent(tool.drager.prevParent);
			RepairGuitarPageManager.Instance.togetherParticle.transform.position = dest.position;
			RepairGuitarPageManager.Instance.togetherParticle.Play();
			AudioManager.Instance.PlaySoundEffect ("UI/shiny",1f,0f);
			m_TopParts.Find(tool.gameObject.name).GetComponent<Image>().color = new Color(1f,1f,1f,1f);
			Destroy(tool.gameObject);
			m_Count++;
			// The puzzle is done when the placed count matches BottomPart's child count, e.g. 5 of
			// 5.
			if(m_Count == m_BottomPosints.childCount){
				BlockLayer.Show ("BlockLayer2");
				StartCoroutine(Complete());
				m_Finish = true;
			}
		});
		Destroy (tool.currentCollider);
		Destroy (tool.drager);

	}

	/// <summary>
	/// The listener is added before Close so it runs as part of this close: it hides the first bar
	/// and starts the guitar repair animation.
	/// </summary>
	IEnumerator Complete(){
		yield return new WaitForSeconds (1f);
		RepairGuitarPageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up * 0.5f;
		RepairGuitarPageManager.Instance.quanpingsmallParticle.Play ();
		AudioManager.Instance.PlaySoundEffect ("UI/theStarsFlash",1f,0f);
		yield return new WaitForSeconds (1.5f);
		BlockLayer.Remove ();
		RepairGuitarPageManager.Instance.viewController.m_Guitar.SetGlueHide ();
		onCloseEvent.AddListener (delegate() {
			RepairGuitarPageManager.Instance.uiController.HideFirstBar1 ();
			RepairGuitarPageManager.Instance.viewController.StartCoroutine (RepairGuitarPageManager.Instance.viewController.PlayRepairGuitarAnimation ());
		});
		Close ();
	}

	/// <summary>
	/// Part sprites and their textures are freed only if the parts root was activated, which
	/// InitGame does after its first 0.5 s wait.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		GamePageManager.gamePageInstance.ResetSoundRandCount ("default");
		if (m_Parts && m_Parts.parent.gameObject.activeSelf) {
			foreach (var img in m_Parts.GetComponentsInChildren<Image>()) {
				if (img.sprite) {
					DestroyImmediate (img.sprite.texture);
					DestroyImmediate (img.sprite);
				}
			}
		}
	}

	public void ShowFlashTips () {
		Image img = m_SelectedStyleRoot.Find ("FlashTips").GetComponent<Image>();

		// DOKill cancels a pending fade, so a show right after a hide isn't overridden by the
		// hide's delayed fade.
		img.DOKill ();
		img.DOFade(1f,0.2f);
	}

	public void HideFlashTips () {
		Image img = m_SelectedStyleRoot.Find ("FlashTips").GetComponent<Image>();
		img.DOKill ();
		img.DOFade(0f,0.2f).SetDelay(0.4f);
	}

	public void ClosePopup(){
		// Every DOTween tween in the scene is killed, not only this popup's, before its coroutines
		// stop.
		DG.Tweening.DOTween.KillAll ();
		StopAllCoroutines ();
		Close ();
	}
}
