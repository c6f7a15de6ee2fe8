/*
 * Runs the spa level's scene: Init swaps in loaded sprites and the girl's texture, and OnDisable
 * puts the material's original texture back. Dragged tools call the public hover, drag and
 * complete handlers, which animate with DOTween and coroutines and then set one of the STEP_1 to
 * STEP_5 flags on SpaPageManager.Instance. Each flag is checked first so it is set once, followed
 * by CheckLevelComplete. Many handlers hook drager.OnTweenOverAction with -= then += so a step is
 * credited only when the tool has tweened back, and BlockLayer.Show/Remove pairs block input while
 * an animation runs. Counters and flags on this object carry progress between these callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpaPageViewController : BaseView
{
	/// <summary>
	/// Root that ZoomIn and ZoomOut scale and move; the scene zooms by transforming this and not a
	/// camera.
	/// </summary>
	public Transform m_Container;

	[Space]
	public SpriteRenderer bg;

	public Transform      m_Girl;

	public Material       m_GirlMat;

	/// <summary>
	/// Texture the shared material had before Init replaced it, kept so OnDisable can restore it.
	/// </summary>
	private Texture       m_CachedGirlTexture;

	public Transform      m_BagRoot;

	public Transform      m_Bag;

	public Transform      m_BagCollider;

	public Transform      m_ClothOnFloor;

	public SpriteRendererInfo[] m_SpriteRenddererList;

	public Transform            m_Hairband;

	public SpriteRenderer       m_Hair2Back;

	public SpriteRenderer       m_Hair3Back;

	public SpriteRenderer       m_Hair2Front1;

	public SpriteRenderer       m_Hair2Front2;

	public SpriteRenderer       m_Hair2Front3;

	public SpriteRenderer       m_Hair3Front1;

	public SpriteRenderer       m_Hair3Front2;

	public SpriteRenderer       m_Schoolbag;

	public Transform            m_FaceDiry;

	public Transform            m_Freckle;

	public Transform            waterPrefab;

	public FoamTool             foamTool;

	public ScribbleCheckData    m_FullFaceCheckData;

	public Transform[]          m_DragObject;

	public Transform            m_HandTips;

	/// <summary>
	/// Tear sprites removed by OnHoverTear; the second removal arms Tool2Back.
	/// </summary>
	private int m_TearCount;

	/// <summary>
	/// Water sprites removed by OnHoverWater; the second removal arms Tool3Back.
	/// </summary>
	private int m_WaterCount;

	private int m_EyeCount;

	private int m_BloodCount;

	/// <summary>
	/// Counts OnTool3Hover calls and is never reset, so the == 90 check fires a single time per
	/// view.
	/// </summary>
	private int m_hoverHairTick;

	private int m_hairShowIndex;

	/// <summary>
	/// False while PlayTool2Anim runs; OnTool2Back credits step 2 only once this is true.
	/// </summary>
	private bool m_Tool2Finish;

	/// <summary>
	/// Tool saved by OnTool4Hover for OnTool4Complete, which runs later from the shoes popup flow.
	/// </summary>
	private CollisionTriggerTool m_CurrentTool;

	/// <summary>
	/// Set by OnTool5Complete; gates step 2 in CheckTool6Complete and stops OnTool1Hover from
	/// resetting the foam check data.
	/// </summary>
	private bool m_Tool5Com;

	/// <summary>
	/// Items dropped into the bag; reaching 4 credits step 5.
	/// </summary>
	private int m_CollectCount;

	/// <summary>
	/// Must run before the tools are used, because it also resets the girl's outfit slots through
	/// InitGirl.
	/// </summary>
	public void Init()
	{
		bg.sprite = BasePageManager.loadedSprite["Level_Spa/bg.jpg"];
		// Cached before the swap; caching afterwards would make OnDisable restore the level
		// texture instead of the original one.
		m_CachedGirlTexture = m_GirlMat.mainTexture;
		m_GirlMat.mainTexture = BasePageManager.loadedTexture2D["Level_Spa/Girl.png"];
		for (int i = 0; i < m_SpriteRenddererList.Length; i++)
		{
			// Each entry's m_ImageName is the key into the preloaded sprite table.
			m_SpriteRenddererList[i].m_SpriteRenderer.sprite = BasePageManager.loadedSprite[m_SpriteRenddererList[i].m_ImageName];
		}
		InitGirl();
	}

	/// <summary>
	/// Skipped when Init never ran (nothing cached) or the material is gone, so disabling early
	/// does not touch the material.
	/// </summary>
	private void OnDisable()
	{
		if (m_CachedGirlTexture && m_GirlMat)
		{
			m_GirlMat.mainTexture = m_CachedGirlTexture;
		}
	}

	public void ShowGirl()
	{
		// Slides the girl back to local x 0 and shows the bag root that PlayCollectAnim needs.
		m_Girl.DOLocalMoveX(0f, 0.4f).SetEase(Ease.OutBack);
		m_BagRoot.gameObject.SetActive(value: true);
	}

	public void HideGirl()
	{
		// Moves the girl off to local x 8 in 0.1 s.
		m_Girl.DOLocalMoveX(8f, 0.1f).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// Runs once per hover update and fades the touched tear by 0.01 alpha each call; from alpha 1
	/// it takes about 91 calls to drop below 0.1, and then the tear is destroyed.
	/// </summary>
	public void OnHoverTear(CollisionTriggerTool tool)
	{
		SpriteRenderer spriteRenderer = tool.currentCollider.GetComponent<SpriteRenderer>();
		Color color = spriteRenderer.color;
		color.a -= 0.01f;
		spriteRenderer.color = color;
		if (color.a < 0.1f)
		{
			SpaPageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
			SpaPageManager.Instance.togetherParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/shiny");
			m_TearCount++;
			UnityEngine.Object.Destroy(spriteRenderer.gameObject);
			if (m_TearCount == 2)
			{
				// Removing before adding keeps a single subscription, so step 2 is credited once
				// when the tool finishes returning.
				tool.drager.OnTweenOverAction -= Tool2Back;
				tool.drager.OnTweenOverAction += Tool2Back;
			}
		}
	}

	/// <summary>
	/// Same fade-and-remove loop as OnHoverTear, but for water drops and step 3.
	/// </summary>
	public void OnHoverWater(CollisionTriggerTool tool)
	{
		SpriteRenderer spriteRenderer = tool.currentCollider.GetComponent<SpriteRenderer>();
		Color color = spriteRenderer.color;
		color.a -= 0.01f;
		spriteRenderer.color = color;
		if (color.a < 0.1f)
		{
			SpaPageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
			SpaPageManager.Instance.togetherParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/shiny");
			m_WaterCount++;
			UnityEngine.Object.Destroy(spriteRenderer.gameObject);
			if (m_WaterCount == 2)
			{
				tool.drager.OnTweenOverAction -= Tool3Back;
				tool.drager.OnTweenOverAction += Tool3Back;
			}
		}
	}

	/// <summary>
	/// Unsubscribes itself first so it runs for one return only.
	/// </summary>
	private void Tool2Back(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= Tool2Back;
		if (!SpaPageManager.Instance.STEP_2)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_2 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
	}

	private void Tool3Back(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= Tool3Back;
		if (!SpaPageManager.Instance.STEP_3)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_3 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
	}

	/// <summary>
	/// Locks the tool for the 0.4 s move onto the clothes; it is unlocked before the outfit swap
	/// starts.
	/// </summary>
	public void OnHoverClothes(CollisionTriggerTool tool)
	{
		tool.HideDraggingTip();
		tool.SetDragEnable(value: false);
		tool.enabled = false;
		tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.4f).OnComplete(delegate
		{
			tool.drager.BackPosition();
			tool.drager.SetDefaultPosition();
			tool.SetDragEnable(value: true);
			tool.enabled = true;
			StartCoroutine(PlayChangeClothseAnim());
		});
	}

	/// <summary>
	/// Swaps both skirts for the shirt and shows the clothes on the floor, then waits 1 s before
	/// crediting step 1.
	/// </summary>
	public IEnumerator PlayChangeClothseAnim()
	{
		m_Girl.Find("AnimRoot/slots/skirt1/skirt1").gameObject.SetActive(value: false);
		m_Girl.Find("AnimRoot/slots/skirt2/skirt2").gameObject.SetActive(value: false);
		m_Girl.Find("AnimRoot/slots/shirt/shirt").gameObject.SetActive(value: true);
		m_ClothOnFloor.gameObject.SetActive(value: true);
		yield return new WaitForSeconds(1f);
		if (!SpaPageManager.Instance.STEP_1)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_1 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
	}

	/// <summary>
	/// Input stays blocked from the start of the 0.5 s move until the completion callback calls
	/// BlockLayer.Remove.
	/// </summary>
	public void OnTool1Hover(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.HideDraggingTip();
		tool.SetDragEnable(value: false);
		tool.enabled = false;
		AudioManager.Instance.PlaySoundEffect("Common/comb_use");
		tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.5f).OnComplete(delegate
		{
			m_Hairband.gameObject.SetActive(value: true);
			if (!m_Tool5Com)
			{
				// Foam scribble data is reset to the full-face check only while the foam step is
				// unfinished.
				foamTool.ResetCheckData(m_FullFaceCheckData);
			}
			tool.SetDragEnable(value: true);
			tool.enabled = true;
			tool.drager.BackPosition();
			tool.drager.SetDefaultPosition();
			if (!SpaPageManager.Instance.STEP_1)
			{
				SpaPageManager.Instance.quanpingParticle.Play();
				SpaPageManager.Instance.STEP_1 = true;
				SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
				AudioManager.Instance.PlaySoundEffect("UI/magic");
			}
			BlockLayer.Remove();
		});
	}

	public void OnTool3StartDrag()
	{
		// Zooms to 1.5x with the container moved down 2.2 units over 0.5 s; tools 2 and 4 use the
		// same framing.
		ZoomIn(1.5f, new Vector3(0f, -2.2f, 0f), 0.5f);
	}

	public void OnTool3EndDrag()
	{
		ZoomOut();
	}

	/// <summary>
	/// Like the fade handlers, this counts hover calls; on exactly the 90th it removes the messy
	/// hair and credits step 3.
	/// </summary>
	public void OnTool3Hover(CollisionTriggerTool tool)
	{
		m_hoverHairTick++;
		if (m_hoverHairTick == 90)
		{
			m_hairShowIndex++;
			tool.currentCollider.gameObject.SetActive(value: false);
			tool.drager.OnTweenOverAction -= OnTool1Back;
			tool.drager.OnTweenOverAction += OnTool1Back;
			// Destroys the collider component itself, so the hair spot cannot be hovered again.
			UnityEngine.Object.Destroy(tool.currentCollider);
			ShowHair();
			tool.drager.BackPosition();
			AudioManager.Instance.PlaySoundEffect("Common/much_better");
			if (!SpaPageManager.Instance.STEP_3)
			{
				SpaPageManager.Instance.quanpingParticle.Play();
				SpaPageManager.Instance.STEP_3 = true;
				SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
				AudioManager.Instance.PlaySoundEffect("UI/magic");
			}
			ZoomOut();
		}
	}

	/// <summary>
	/// Hides the luanfa slot that InitGirl turns on.
	/// </summary>
	public void ShowHair()
	{
		m_Girl.Find("AnimRoot/slots/luanfa/luanfa").gameObject.SetActive(value: false);
	}

	/// <summary>
	/// On completion it shows the bag, hides the target and turns on SpriteDrag and
	/// SpriteCollisionTriggerTool on each m_DragObject entry; the collect items cannot be dragged
	/// until this runs.
	/// </summary>
	public void OnTool5Hover(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.HideDraggingTip();
		tool.SetDragEnable(value: false);
		tool.enabled = false;
		Transform dragTarget = tool.drager.dragTarget;
		dragTarget.DOMove(tool.currentCollider.transform.position, 0.3f).OnComplete(delegate
		{
			m_Bag.gameObject.SetActive(value: true);
			tool.drager.BackPosition();
			tool.SetDragEnable(value: true);
			tool.enabled = true;
			tool.currentCollider.gameObject.SetActive(value: false);
			BlockLayer.Remove();
			ShowCollectBagTips();
			Transform[] dragObject = m_DragObject;
			for (int i = 0; i < dragObject.Length; i++)
			{
				Transform obj = dragObject[i];
				obj.GetComponent<SpriteDrag>().enabled = true;
				obj.GetComponent<SpriteCollisionTriggerTool>().enabled = true;
			}
		});
	}

	/// <summary>
	/// Shrinks the tool to 0.3 scale as it moves onto the spot. The fade sequence then lasts
	/// 0.6+0.8+0.6+0.8+0.6 = 3.4 s, which outlasts the powder dabbing coroutine, so the spot clears
	/// after the dabs end.
	/// </summary>
	public void OnHoverBlood(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.HideDraggingTip();
		tool.SetDragEnable(value: false);
		tool.enabled = false;
		Transform target = tool.drager.dragTarget;
		Vector3 orginToTriggerOffset = tool.drager.orginToTriggerOffset;
		target.DOScale(0.3f, 0.3f);
		target.DOMove(tool.currentCollider.transform.position, 0.3f).OnComplete(delegate
		{
			target.GetComponentInChildren<ParticleSystem>().Play();
			AudioManager.Instance.PlaySoundEffect("Common/comb_use");
			StartCoroutine(PlayFacePowderAnim(target));
			SpriteRenderer spriteRenderer = tool.currentCollider.transform.GetComponent<SpriteRenderer>();
			Sequence sequence = DOTween.Sequence();
			sequence.Append(spriteRenderer.DOFade(0.6f, 0.6f)).AppendInterval(0.8f).Append(spriteRenderer.DOFade(0.3f, 0.6f))
				.AppendInterval(0.8f)
				.Append(spriteRenderer.DOFade(0f, 0.6f));
			sequence.Play();
			sequence.OnComplete(delegate
			{
				SpaPageManager.Instance.togetherParticle.transform.position = tool.currentCollider.transform.position;
				SpaPageManager.Instance.togetherParticle.Play();
				AudioManager.Instance.PlaySoundEffect("UI/shiny");
				tool.currentCollider.gameObject.SetActive(value: false);
				m_BloodCount++;
				// The second cleared spot arms OnTool5SuccessBack, which credits step 5 on the
				// tool's return.
				if (m_BloodCount == 2)
				{
					tool.drager.OnTweenOverAction -= OnTool5SuccessBack;
					tool.drager.OnTweenOverAction += OnTool5SuccessBack;
				}
				tool.drager.BackPosition();
				tool.SetDragEnable(value: true);
				tool.enabled = true;
				BlockLayer.Remove();
			});
		});
	}

	/// <summary>
	/// Three dabs: each grows the tool to 0.4, shrinks it to 0.3 and nudges it 0.1 units (right-up,
	/// down, left), playing the child ParticleSystem and a sound; the target needs a ParticleSystem
	/// in its children.
	/// </summary>
	public IEnumerator PlayFacePowderAnim(Transform target)
	{
		target.DOScale(0.4f, 0.6f);
		yield return new WaitForSeconds(0.6f);
		target.DOScale(0.3f, 0.3f);
		target.DOMove(target.position + new Vector3(0.1f, 0.1f, 0f), 0.2f);
		yield return new WaitForSeconds(0.3f);
		target.GetComponentInChildren<ParticleSystem>().Play();
		AudioManager.Instance.PlaySoundEffect("Common/comb_use");
		target.DOScale(0.4f, 0.6f);
		yield return new WaitForSeconds(0.6f);
		target.DOScale(0.3f, 0.3f);
		target.DOMove(target.position + new Vector3(0f, -0.1f, 0f), 0.2f);
		yield return new WaitForSeconds(0.3f);
		target.GetComponentInChildren<ParticleSystem>().Play();
		AudioManager.Instance.PlaySoundEffect("Common/comb_use");
		target.DOScale(0.4f, 0.6f);
		yield return new WaitForSeconds(0.6f);
		target.DOScale(0.3f, 0.3f);
		target.DOMove(target.position + new Vector3(-0.1f, 0f, 0f), 0.2f);
		target.GetComponentInChildren<ParticleSystem>().Play();
		AudioManager.Instance.PlaySoundEffect("Common/comb_use");
	}

	/// <summary>
	/// The dragged tool is hidden while the blow animation plays and is shown again at the end of
	/// PlayTool2Anim.
	/// </summary>
	public void OnTool2Hover(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.drager.OnTweenOverAction -= OnTool2Back;
		tool.drager.OnTweenOverAction += OnTool2Back;
		m_Tool2Finish = false;
		tool.HideDraggingTip();
		tool.SetDragEnable(value: false);
		tool.enabled = false;
		tool.drager.dragTarget.gameObject.SetActive(value: false);
		StartCoroutine(PlayTool2Anim(tool));
	}

	/// <summary>
	/// Subscribing at drag start means a return without reaching the target still zooms out, with
	/// m_Tool2Finish deciding whether step 2 is credited.
	/// </summary>
	public void OnTool2StartDrag(UGUIDrag drager)
	{
		ZoomIn(1.5f, new Vector3(0f, -2.2f, 0f), 0.5f);
		drager.OnTweenOverAction -= OnTool2Back;
		drager.OnTweenOverAction += OnTool2Back;
	}

	public IEnumerator PlayTool2Anim(CollisionTriggerTool tool)
	{
		Transform target = tool.drager.dragTarget;
		target.DOMove(tool.currentCollider.transform.position, 0.3f);
		yield return new WaitForSeconds(0.3f);
		m_Girl.Find("AnimRoot").GetComponent<Animator>().Play("stand_by_blow");
		// Waits 8.2 s for the blow animation before picking the idle clip and re-enabling the
		// tool.
		yield return new WaitForSeconds(8.2f);
		// Uses the stand_by4 idle once step 5 is done, matching PlayCollectAnim, and stand_by1
		// before that.
		if (SpaPageManager.Instance.STEP_5)
		{
			m_Girl.Find("AnimRoot").GetComponent<Animator>().Play("stand_by4");
		}
		else
		{
			m_Girl.Find("AnimRoot").GetComponent<Animator>().Play("stand_by1");
		}
		m_Girl.Find("AnimRoot/slots/red/red").gameObject.SetActive(value: false);
		AudioManager.Instance.PlaySoundEffect("Common/much_better");
		tool.drager.BackPosition();
		tool.SetDragEnable(value: true);
		tool.enabled = true;
		tool.drager.dragTarget.gameObject.SetActive(value: true);
		m_Tool2Finish = true;
		BlockLayer.Remove();
	}

	private void OnTool2Back(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnTool2Back;
		ZoomOut();
		// Step 2 is credited only if the blow animation has finished.
		if (m_Tool2Finish && !SpaPageManager.Instance.STEP_2)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_2 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
	}

	public void OnTool4StartDrag()
	{
		ZoomIn(1.5f, new Vector3(0f, -2.2f, 0f), 0.5f);
	}

	public void OnTool4EndDrag()
	{
		ZoomOut();
	}

	public void OnTool4Hover(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.HideDraggingTip();
		tool.SetDragEnable(value: false);
		tool.enabled = false;
		m_CurrentTool = tool;
		Transform dragTarget = tool.drager.dragTarget;
		dragTarget.DOMove(tool.currentCollider.transform.position, 0.3f).OnComplete(delegate
		{
			tool.drager.BackPosition();
			tool.SetDragEnable(value: true);
			tool.enabled = true;
			BlockLayer.Remove();
			SpaPageManager.Instance.uiController.ShowShoesPopup(tool.transform);
		});
	}

	/// <summary>
	/// Depends on m_CurrentTool having been set by OnTool4Hover; calling this first throws
	/// NullReferenceException.
	/// </summary>
	public void OnTool4Complete()
	{
		m_CurrentTool.drager.BackPosition();
		m_CurrentTool.drager.SetDefaultPosition();
		m_CurrentTool.SetDragEnable(value: true);
		m_CurrentTool.enabled = true;
		StartCoroutine(PlayshakekNotebookAnim());
	}

	/// <summary>
	/// Blocks input for the 4 s animation before crediting step 4.
	/// </summary>
	public IEnumerator PlayshakekNotebookAnim()
	{
		BlockLayer.Show("BlockLayer2");
		m_Girl.Find("AnimRoot").GetComponent<Animator>().Play("animation3");
		SpaPageManager.Instance.togetherParticle.Play();
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		yield return new WaitForSeconds(4f);
		if (!SpaPageManager.Instance.STEP_4)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_4 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
		BlockLayer.Remove();
	}

	/// <summary>
	/// The anonymous handler is never removed, so it runs on every later return of this drager; the
	/// STEP_2 check keeps it from crediting again.
	/// </summary>
	public void OnTool2Complete(ScribbleCleanTool tool)
	{
		tool.enabled = false;
		UGUIDrag drager = tool.drager;
		SpaPageManager.Instance.togetherParticle.Play();
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		drager.OnTweenOverAction += delegate
		{
			if (!SpaPageManager.Instance.STEP_2)
			{
				SpaPageManager.Instance.quanpingParticle.Play();
				SpaPageManager.Instance.STEP_2 = true;
				SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
				AudioManager.Instance.PlaySoundEffect("UI/magic");
			}
		};
	}

	/// <summary>
	/// Clears the four dirt sprites and fades the freckles in, with particles at a fixed world
	/// point; the tool's return then hands over to Tool6 through OnTool5Back.
	/// </summary>
	public void OnTool5Complete(FoamTool tool)
	{
		tool.drager.OnTweenOverAction -= OnTool5Back;
		tool.drager.OnTweenOverAction += OnTool5Back;
		m_Tool5Com = true;
		if (m_FaceDiry)
		{
			m_FaceDiry.Find("Dirty1").GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
			m_FaceDiry.Find("Dirty2").GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
			m_FaceDiry.Find("Dirty3").GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
			m_FaceDiry.Find("Dirty4").GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
		}
		if (m_Freckle)
		{
			m_Freckle.GetComponent<SpriteRenderer>().DOFade(1f, 0.5f);
		}
		SpaPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0f);
		SpaPageManager.Instance.quanpingsmallParticle.Play();
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
	}

	private void OnTool5Back(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnTool5Back;
		// Needs a sibling named Tool6 under the same parent; the foam tool is hidden and the hand
		// tip points at Tool6.
		GameObject tool6 = drager.transform.parent.Find("Tool6").gameObject;
		tool6.SetActive(value: true);
		drager.gameObject.SetActive(value: false);
		SpaPageManager.Instance.uiController.ShowHandTip(tool6.transform.position, new Vector3(0.68f, 0.89f, 0f), 2f);
	}

	/// <summary>
	/// Step 2 needs the foam to be done first; the foam tool is reset whether or not the step was
	/// credited.
	/// </summary>
	public void CheckTool6Complete()
	{
		if (m_Tool5Com && !SpaPageManager.Instance.STEP_2)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_2 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
		foamTool.ResetStatus();
	}

	/// <summary>
	/// Step credit is deferred to OnTool6Back, which runs after the tool has returned.
	/// </summary>
	public void OnTool6Complete(FoamCleanTool tool)
	{
		SpaPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.7f, 0f);
		SpaPageManager.Instance.quanpingsmallParticle.Play();
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		tool.drager.OnTweenOverAction -= OnTool6Back;
		tool.drager.OnTweenOverAction += OnTool6Back;
	}

	private void OnTool6Back(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnTool6Back;
		CheckTool6Complete();
	}

	/// <summary>
	/// Plays the particle under the drag target for as long as the drag lasts; OnTool1EndDrag stops
	/// it.
	/// </summary>
	public void OnTool1StartDrag(UGUIDrag drag)
	{
		drag.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Play();
		ShowRope();
	}

	/// <summary>
	/// Subscribes on every end of drag; OnTool1Back removes one subscription each time it runs.
	/// </summary>
	public void OnTool1EndDrag(UGUIDrag drag)
	{
		drag.OnTweenOverAction += OnTool1Back;
		drag.dragTarget.transform.GetComponentInChildren<ParticleSystem>().Stop();
	}

	public void OnTool1Drag(UGUIDrag drag, PointerEventData eventData)
	{
	}

	public void ShowRope()
	{
	}

	public void HideRope()
	{
	}

	public void OnTool1Back(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnTool1Back;
		HideRope();
	}

	private void OnTool5SuccessBack(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnTool5SuccessBack;
		if (!SpaPageManager.Instance.STEP_5)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_5 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
		}
	}

	/// <summary>
	/// Either the schoolbag or the shoes completes step 4, and whichever arrives first gets the
	/// credit.
	/// </summary>
	public void SchoolBagComplete()
	{
		m_Schoolbag.gameObject.SetActive(value: true);
		if (!SpaPageManager.Instance.STEP_4)
		{
			SpaPageManager.Instance.STEP_4 = true;
			SpaPageManager.Instance.quanpingParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/magic");
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
		}
	}

	public void ShoesComplete()
	{
		m_Girl.Find("AnimRoot/slots/shoes/shoes").gameObject.SetActive(value: true);
		if (!SpaPageManager.Instance.STEP_4)
		{
			SpaPageManager.Instance.STEP_4 = true;
			SpaPageManager.Instance.quanpingParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/magic");
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
		}
	}

	public void ZoomIn(float scale, Vector3 endPos, float duration)
	{
		m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
		m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
	}

	/// <summary>
	/// Restores scale 1 and the origin linearly in 0.4 s, undoing any ZoomIn.
	/// </summary>
	public void ZoomOut()
	{
		m_Container.DOScale(1f, 0.4f).SetEase(Ease.Linear);
		m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Disables the hovered collider before starting the coroutine, so later hovers on it do not
	/// start a second collect.
	/// </summary>
	public void OnHoverBag(SpriteCollisionTriggerTool tool)
	{
		if (!(tool.hoverCollider2D == null))
		{
			Collider2D collider = tool.hoverCollider2D;
			collider.enabled = false;
			StartCoroutine(PlayCollectAnim(tool));
		}
	}

	public IEnumerator PlayCollectAnim(SpriteCollisionTriggerTool tool)
	{
		// The index comes from the object's name after its first four characters, so a name like
		// Drag2 maps to Bag/InBagPart2; a name without a number there makes int.Parse throw.
		int index = int.Parse(tool.gameObject.name.Substring(4));
		tool.transform.DOMove(tool.hoverCollider2D.transform.position, 0.4f);
		yield return new WaitForSeconds(0.4f);
		m_BagRoot.Find("Bag/InBagPart" + index).gameObject.SetActive(value: true);
		tool.gameObject.SetActive(value: false);
		m_CollectCount++;
		AudioManager.Instance.PlaySoundEffect("UI/Click");
		// Uses >= 4, so step 5 is credited once the fourth item lands, and the bag and its
		// collider are then hidden.
		if (m_CollectCount >= 4 && !SpaPageManager.Instance.STEP_5)
		{
			SpaPageManager.Instance.quanpingParticle.Play();
			SpaPageManager.Instance.STEP_5 = true;
			SpaPageManager.Instance.CheckLevelComplete(showChangeAnim: true);
			AudioManager.Instance.PlaySoundEffect("UI/magic");
			m_BagCollider.gameObject.SetActive(value: false);
			m_BagRoot.gameObject.SetActive(value: false);
			m_Girl.Find("AnimRoot").GetComponent<Animator>().Play("stand_by4");
		}
	}

	/// <summary>
	/// Resets each outfit slot to its starting state so the change steps can be replayed.
	/// </summary>
	public void InitGirl()
	{
		m_Girl.Find("AnimRoot/slots/skirt1/skirt1").gameObject.SetActive(value: true);
		m_Girl.Find("AnimRoot/slots/skirt2/skirt2").gameObject.SetActive(value: true);
		m_Girl.Find("AnimRoot/slots/shirt/shirt").gameObject.SetActive(value: false);
		m_Girl.Find("AnimRoot/slots/red/red").gameObject.SetActive(value: true);
		m_Girl.Find("AnimRoot/slots/luanfa/luanfa").gameObject.SetActive(value: true);
		m_Girl.Find("AnimRoot/slots/shoes/shoes").gameObject.SetActive(value: false);
	}

	public void ShowCollectBagTips()
	{
		if (m_HandTips)
		{
			m_HandTips.gameObject.SetActive(value: true);
			// Loops forever from the start position; HideTips stops the loop with DOKill.
			m_HandTips.DOLocalMove(new Vector3(2.31f, -1.11f, 0f), 1.5f).SetLoops(-1, LoopType.Restart);
		}
	}

	public void HideTips()
	{
		if (m_HandTips)
		{
			m_HandTips.DOKill();
			m_HandTips.gameObject.SetActive(value: false);
		}
	}
}
