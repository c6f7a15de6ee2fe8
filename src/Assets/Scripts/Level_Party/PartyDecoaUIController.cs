/*
 * Animates the party level's HUD: a first bar of tool buttons, a second bar that shows one of four
 * icon groups at a time, the top buttons, and a full-screen white flash. An icon group is
 * reparented into the second bar's scroll content when shown. ClearSecondBarContent moves it back
 * under this object before the next one is shown. HideSecondBar(bool) checks which group was
 * showing and, the first time for each, sets the matching step flag on the level manager and calls
 * its completion check. BlockLayer.Show and BlockLayer.Remove bracket most transitions, so input
 * is blocked until the tweens finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class PartyDecoaUIController : MonoBehaviour {
	public RectTransform btnHome;
	public RectTransform btnStore;
	public RectTransform btnMoregame;
	public RectTransform btnProgress;
	public RectTransform firstBar;
	public RectTransform secondBar;
	/// <summary>
	/// Scroll content of the second bar, found by path in Awake, that hosts the active icon group.
	/// </summary>
	private RectTransform m_SecondContent;
	public RectTransform m_LightIcons;
	public RectTransform m_DurmIcons;
	public RectTransform m_BalloonIcons;
	public RectTransform m_GrainIcons;

	[Space]
	public Image m_WhiteMask;

	/// <summary>
	/// Every bar and icon group starts inactive; ShowUI and ShowSecondBar activate them.
	/// </summary>
	void Awake()
	{
		firstBar.gameObject.SetActive(false);
		secondBar.gameObject.SetActive(false);
		m_SecondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
		m_LightIcons.gameObject.SetActive(false);
		m_DurmIcons.gameObject.SetActive(false);
		m_BalloonIcons.gameObject.SetActive(false);
		m_GrainIcons.gameObject.SetActive(false);
	}

	/// <summary>
	/// The true argument to GetComponentsInChildren also reaches buttons in inactive groups, which
	/// is where groups sit until shown.
	/// </summary>
	public void UnlockToolsAndDecoras()
	{
		UnlockToolIcons(m_LightIcons);
		UnlockToolIcons(m_DurmIcons);
		UnlockToolIcons(m_BalloonIcons);
		UnlockToolIcons(m_GrainIcons);
	}
	
	private void UnlockToolIcons(Transform icons)
	{
		if(icons)
		{
			ToolIconButton[] tibs = icons.GetComponentsInChildren<ToolIconButton>(true);
			foreach(var tib in tibs)
			{
				tib.Unlock(false);
			}
		}
	}

	/// <summary>
	/// Only tools sold as Full_Level are unlocked; the others keep their state.
	/// </summary>
	public void UnlockLevels()
	{
		BaseTool[] tools = firstBar.GetComponentsInChildren<BaseTool>(true);
		foreach(var tool in tools)
		{
			if(tool.iapShopType == IapPopUp.IapShopType.Full_Level)
			{
				tool.Unlock();
			}
		}
	}

	public void Init()
	{

	}

	/// <summary>
	/// Children 1 to 6 are moved 200 units left, then slide back one by one 0.1 s apart after the
	/// bar arrives; child 0 is never moved. A child at x=50 jumps to -150 and tweens back to 50.
	/// </summary>
	public IEnumerator ShowUI()
	{
		BlockLayer.Show("BlockLayer2");

		firstBar.gameObject.SetActive(true);
		for(int i=1; i< firstBar.childCount && i < 7; i++)
		{
			RectTransform child = firstBar.GetChild(i) as RectTransform;
			Vector2 pos = child.anchoredPosition;
			pos.x -= 200f;
			child.anchoredPosition = pos;
		}

		yield return new WaitForSeconds(0.1f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
		yield return firstBar.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

		yield return new WaitForSeconds(0.05f);
		for(int i=1; i< firstBar.childCount && i < 7; i++)
		{
			RectTransform child = firstBar.GetChild(i) as RectTransform;
			child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.25f).SetEase(Ease.OutBack);
			yield return new WaitForSeconds(0.1f);
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
		}
		// Input is released once the children have started sliding, before the top buttons drop
		// in.
		BlockLayer.Remove();

		yield return new WaitForSeconds(0.25f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
		btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
		btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
		btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
		// The third argument matches the delay of the tween it accompanies (0.2 s, then 0.5 s).
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
		btnProgress.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.5f);
	}

	public void ShowTopButton()
	{
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
		btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
		btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
		btnMoregame.DOAnchorPosY(-170, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
	}

	public void HideFirstBar()
	{
		// Kills any running tween on the bar first, so an earlier show tween cannot fight this
		// one.
		firstBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
		firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(()=>
		{
			firstBar.gameObject.SetActive(false);
		});
	}

	public void HideBtns()
	{
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
		btnProgress.DOScale(Vector3.zero, 0.2f);
		btnStore.DOScale(Vector3.zero, 0.2f);
		btnMoregame.DOScale(Vector3.zero, 0.2f);
		btnHome.DOScale(Vector3.zero, 0.2f);
	}

	public void ShowChecklistPopup(Transform btn)
	{
		BasePopUp.Show<CheckListPopup>("PartyDecCheckListPopup", btn);
	}

	public void ShowProgressChangeAnim()
	{
		btnProgress.DOKill();
		// FastBeyond360 makes a full turn; the reset afterwards leaves the button at an exact
		// identity rotation.
		btnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(()=>
		{
			btnProgress.localRotation = Quaternion.identity;
		});
	}

	/// <summary>
	/// Types 0 to 3 pick the lights, drums, balloons or grain group; any other value does nothing.
	/// </summary>
	public void ShowSecondBar(int type)
	{
		switch(type)
		{
		case 0: ShowSecondBar(m_LightIcons); break;
		case 1: ShowSecondBar(m_DurmIcons); break;
		case 2: ShowSecondBar(m_BalloonIcons); break;
		case 3: ShowSecondBar(m_GrainIcons); break;
		}
	}

	/// <summary>
	/// Timeline: the first bar leaves from 0.4 s to 0.8 s, the second bar enters from 1.0 s to 1.4
	/// s and then releases input, and the group slides down to y=0 from 1.4 s to 2.15 s.
	/// </summary>
	public void ShowSecondBar(RectTransform bar)
	{
		BlockLayer.Show("BlockLayer2");
		ClearSecondBarContent();

		firstBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.3f);
		firstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(()=>
		{
			firstBar.gameObject.SetActive(false);
		});

		secondBar.gameObject.SetActive(true);
		bar.gameObject.SetActive(true);
		bar.SetParent(m_SecondContent);
		bar.localScale = Vector3.one;
		// The group starts half its height up, e.g. 200 for a 400-high group, then slides to 0.
		bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
		// Content height matches the group, so the scroll range fits it exactly.
		m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
		m_SecondContent.anchoredPosition = Vector2.zero;
		secondBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
		secondBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(1f).OnComplete(()=>
		{
			BlockLayer.Remove();
		});
		bar.DOKill();
		bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
	}

	/// <summary>
	/// Hides the second bar without checking steps or bringing back the first bar.
	/// </summary>
	public void HideSecondBar()
	{
		BlockLayer.Show("BlockLayer2");
		secondBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
		secondBar.DOAnchorPosX(-120, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(()=>
		{
			secondBar.gameObject.SetActive(false);
			BlockLayer.Remove();
		});
	}

	/// <summary>
	/// With showFirstBar true, input stays blocked until the first bar finishes entering at 1.3 s.
	/// With it false, input is released when the second bar finishes leaving at 0.8 s.
	/// </summary>
	public void HideSecondBar(bool showFirstBar)
	{
		BlockLayer.Show("BlockLayer2");
		secondBar.DOKill();
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);
		secondBar.DOAnchorPosX(-120, 0.4f).SetEase(Ease.InBack).SetDelay(0.4f).OnComplete(()=>
		{
			secondBar.gameObject.SetActive(false);
			if(!showFirstBar)
			{
				BlockLayer.Remove();
			}
			// Lights set STEP_1 and also zoom the view out, drums set STEP_4, balloons STEP_3, and
			// any other group STEP_5. Each flag's particles and completion check fire only once.
			if(m_SecondContent.childCount == 1)
			{
				Transform child = m_SecondContent.GetChild(0);
				if(child == m_LightIcons)
				{
					AudioManager.Instance.PlaySoundEffect("Level_Party/sosoft");
					PartyDecoaManager.Instance.viewController.ZoomOut();
					if(!PartyDecoaManager.Instance.STEP_1)
					{
						PartyDecoaManager.Instance.STEP_1 = true;
						PartyDecoaManager.Instance.quanpingParticle.Play();
						PartyDecoaManager.Instance.CheckLevelComplete(true);
						AudioManager.Instance.PlaySoundEffect("UI/magic");
					}
				}
				else if(child == m_DurmIcons)
				{
					AudioManager.Instance.PlaySoundEffect("Level_Party/sosoft");
					if(!PartyDecoaManager.Instance.STEP_4)
					{
						PartyDecoaManager.Instance.STEP_4 = true;
						PartyDecoaManager.Instance.quanpingParticle.Play();
						PartyDecoaManager.Instance.CheckLevelComplete(true);
						AudioManager.Instance.PlaySoundEffect("UI/magic");
					}
				}
				else if(child == m_BalloonIcons)
				{
					AudioManager.Instance.PlaySoundEffect("Level_Party/sosoft");
					if(!PartyDecoaManager.Instance.STEP_3)
					{
						PartyDecoaManager.Instance.STEP_3 = true;
						PartyDecoaManager.Instance.quanpingParticle.Play();
						PartyDecoaManager.Instance.CheckLevelComplete(true);
						AudioManager.Instance.PlaySoundEffect("UI/magic");
					}
				}
				else
				{
					AudioManager.Instance.PlaySoundEffect("Level_Party/sosoft");
					if(!PartyDecoaManager.Instance.STEP_5)
					{
						PartyDecoaManager.Instance.STEP_5 = true;
						PartyDecoaManager.Instance.quanpingParticle.Play();
						PartyDecoaManager.Instance.CheckLevelComplete(true);
						AudioManager.Instance.PlaySoundEffect("UI/magic");
					}
				}
			}
		});

		if(showFirstBar)
		{
			firstBar.gameObject.SetActive(true);
			firstBar.DOKill();
			AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.9f);
			firstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).SetDelay(0.9f).OnComplete(()=>
			{
				BlockLayer.Remove();
			});
		}
	}

	/// <summary>
	/// Only child 0 is moved out; it is parked off-screen at (2000, 2000) under this object and
	/// deactivated.
	/// </summary>
	private void ClearSecondBarContent()
	{
		if(m_SecondContent.childCount > 0)
		{
			RectTransform child = m_SecondContent.GetChild(0) as RectTransform;
			child.SetParent(transform);
			child.anchoredPosition = new Vector2(2000, 2000);
			child.gameObject.SetActive(false);
		}
	}

	public void ShowDecoaLightPopup(Transform btn)
	{
		BasePopUp.Show<DecoaLightPopup>("DecoaLightPopup", btn);
	}

	public void ShowBasketPopup(Transform btn)
	{
		BasePopUp.Show<BasketPopup>("BasketPopup", btn);
	}

	public StarGamePopup ShowStarGamePopup(Transform btn)
	{
		return BasePopUp.Show<StarGamePopup>("StarGamePopup", btn);
	}

	/// <summary>
	/// Total duration is fadeInTime plus fadeOutTime, 1.6 s with the defaults. A fadeInTime of 0
	/// sets the mask opaque at once and skips the first wait.
	/// </summary>
	public IEnumerator FlashWhiteScreen(float fadeInTime = 0.8f, float fadeOutTime = 0.8f)
	{
		m_WhiteMask.gameObject.SetActive(true);
		if(fadeInTime == 0)
		{
			m_WhiteMask.color = new Color(1,1,1,1);
		}
		else
		{
			m_WhiteMask.DOFade(1, fadeInTime);
			yield return new WaitForSeconds(fadeInTime);
		}
		
		m_WhiteMask.DOFade(0, fadeOutTime);
		yield return new WaitForSeconds(fadeOutTime);
		m_WhiteMask.gameObject.SetActive(false);
	}
}
