/*
 * Runs a tap-to-reveal popup: OnStart assigns the popup's sprites, OnShow starts a looping hand
 * hint, and each tap on a touch object hides it and shakes its matching target. BlockLayer is
 * shown while a tap animates. After the fourth finished tap, Complete plays effects, then closes
 * the popup and calls the view controller's ShoesComplete once it has closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ShoesPopup : BasePopUp {

	[Space]
	public Transform m_TargetPoints;
	public Transform m_Parts;
	/// <summary>
	/// Each chip's image gets the preloaded sprite stored under its m_ImageName key and is resized
	/// to that sprite's native size.
	/// </summary>
	public Chip[] m_Chilps;
	public Transform[] m_TargetList;
	public Image m_Bg;
	private List<Transform> m_Childs = new List<Transform>();

	/// <summary>
	/// Counts finished tap animations; reaching 4 triggers Complete.
	/// </summary>
	private int m_Count;

	public RectTransform handTip;

	protected override void OnStart()
	{
		base.OnStart();

		for (int k = 0; k < m_Chilps.Length; k++)
		{
			m_Chilps[k].m_Chilp.sprite = loadedSprite[m_Chilps[k].m_ImageName];
			m_Chilps[k].m_Chilp.SetNativeSize();
		}

		m_Bg.sprite = loadedSprite["Level_Spa/ShoesPopup/shoe.png"];
	}

	protected override void OnShow()
	{
		base.OnShow();
		StartCoroutine(Init());
		AudioManager.Instance.PlaySoundEffect("Level_Spa/schoolbag");
	}

	IEnumerator Init(){
		yield return new WaitForSeconds(0.3f);
		// The hint appears 0.3 s after showing, snaps to scale 1.5 and shrinks to 1 over one
		// second, restarting endlessly (-1 loops) until HideHandTip kills the tween.
		if(handTip){
			handTip.gameObject.SetActive(true);
			handTip.localScale = Vector3.one * 1.5f;
			handTip.DOScale(1, 1).SetLoops(-1, LoopType.Restart);
		}
	}

	public void HideHandTip()
	{
		handTip.DOKill(false);
		handTip.gameObject.SetActive(false);
	}

	public void OnClickLace(GameObject touchObject)
	{
		HideHandTip();
		BlockLayer.Show();
		StartCoroutine(PlayClickLaceAnim(touchObject));
		AudioManager.Instance.PlaySoundEffect("Level_Spa/xiedai");
	}

	public IEnumerator PlayClickLaceAnim(GameObject touchObject){

		// The object's name must hold an integer from its fifth character on, used 1-based: a
		// suffix of "3" shows and shakes m_TargetList[2].
		int index = int.Parse(touchObject.name.Substring(4));
		touchObject.gameObject.SetActive(false);
		m_TargetList[index - 1].gameObject.SetActive(true);
		m_TargetList[index - 1].DOShakePosition(0.6f , 10 , 20 , 90 , false , true);
		yield return new WaitForSeconds(0.6f);
		m_Count++;
		if(m_Count == 4)
		{
			AudioManager.Instance.PlaySoundEffect("Level_Spa/hannah5");
			// Shown again before the Remove below, so the block is paired with the Remove at the
			// end of Complete.
			BlockLayer.Show();
			StartCoroutine(Complete());
		}
		BlockLayer.Remove();
	}

	IEnumerator Complete(){
		yield return new WaitForSeconds(1f);
		SpaPageManager.Instance.quanpingsmallParticle.transform.position = Vector3.up;
		SpaPageManager.Instance.quanpingsmallParticle.Play();
		AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
		yield return new WaitForSeconds(1.5f);
		BlockLayer.Remove();
		// Registered before Close so ShoesComplete runs only once the popup has closed.
		onCloseEvent.AddListener(()=>{
			SpaPageManager.Instance.viewController.ShoesComplete();
		});
		Close();
	}

	public void ClosePopup(){
		// DOTween.KillAll stops every running tween, not only this popup's.
		DOTween.KillAll();
		StopAllCoroutines();
		Close();
	}
}
