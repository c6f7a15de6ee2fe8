/*
 * Drives the facial-care level scene: Init loads the background, swaps the character material's
 * texture and scales an optional guitar image from file, and OnDisable puts the original texture
 * back. Each tool has a Hover or drag handler that freezes the tool and brackets a timed animation
 * with BlockLayer.Show and BlockLayer.Remove. The tool is then returned and re-enabled. Finishing
 * a task sets one of FacialCarePageManager's STEP flags the first time only, plays the full-screen
 * particle and calls CheckLevelComplete. Handlers attached to a drager's OnTweenOverAction are
 * removed before being added, so repeated drags never stack duplicate callbacks.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.IO;

public class FacialCarePageViewController : BaseView
{
    [Space]
    public SpriteRenderer bg;

	public Material m_GirlMat;
	private Texture m_CachedGirlTexture;
    public Transform m_MainRole;
    private Animator m_MainRoleAnimator;
    public Transform waterPrefab;

    public Transform m_MaskeRoot;

	public Transform m_Freckle;
	public Transform[] m_Eyebrow;
	public Transform m_Container;
	public Transform m_Eyelash;

    public ParticleSystem m_Sweat;
    public RectTransform m_EyebrowPlate;

    public static int s_BeanCount = 3;

    public FoamTool foamTool;

    public SpriteRenderer m_Guitar;
    public SpriteRenderer m_BadyBling;

    int m_TearCount;
    int m_EyeCount;
    int m_EyebrowCount;
    int m_CreamCount;

    [HideInInspector]
    public int m_PressedBeanCount;

    private const int TOOL2_STATE_EMPTY = 0;
    private const int TOOL2_STATE_HAVEITEM = 1;
    private int m_Tool2State = TOOL2_STATE_EMPTY;

    public bool m_BadyBlingIsSet;

    private bool m_Tool1IsFinish;
    private int m_HoverForeheadTick;
    private bool m_Tool5Com;
    private Eyebrow m_CurrentDragEyebrow;
    public Transform m_TornMaskTips;

    public void Init()
    {
        bg.sprite = BasePageManager.loadedSprite["Level_FacialCare/bg.jpg"];

		// The material's current texture is cached before it is replaced, so that OnDisable can
		// restore it.
		m_CachedGirlTexture = m_GirlMat.mainTexture;
		m_GirlMat.mainTexture = BasePageManager.loadedTexture2D["Level_FacialCare/lv3body_tex.png"];

        m_MainRoleAnimator = m_MainRole.Find("AnimationRoot").GetComponent<Animator>();

        // Set Guitar image
        byte[] data = FileUtil.LoadFile("Guitar_For_Show");
        if (data != null)
        {
            // The 1x1 size is temporary, because LoadImage resizes the texture to the decoded
            // image's dimensions.
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(data);

            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);

            m_Guitar.sprite = sprite;

            // Width and height always get the same value, so the scale is uniform. With a 640x1136
            // screen the ratio is 1.775, which is not below about 1.479, so the scale is 1136/1136
            // = 1. With a 1024x768 screen the ratio is 0.75, so the scale becomes 768/1024*1.1 =
            // 0.825.
            float targetHeight = 1136;
            float targetMinRatio = 1136f / 768f;

            float sw = Screen.width;
            float sh = Screen.height;

            float width = targetHeight / sh;
            float height = targetHeight / sh;
            float ratio = sh / sw;


            if (ratio < targetMinRatio)
            {
                width = 768 * 1f / Screen.width * 1.1f;
                height = 768 * 1f / Screen.width * 1.1f;
            }

            m_Guitar.transform.localScale = new Vector3(width, height, 1f);
        }
    }

    public void ShowMainRole()
    {
        // OutBack overshoots slightly before settling at local x 0.42.
        m_MainRole.DOLocalMoveX(0.42f, 0.4f).SetEase(Ease.OutBack);
        m_MainRoleAnimator.Play("blink");
    }

    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        // The tool is hidden from tips and cannot be dragged or updated until PlaySprayAnim
        // returns it.
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
        StartCoroutine(PlaySprayAnim(tool));
    }

    public IEnumerator PlaySprayAnim(CollisionTriggerTool tool)
    {
        Transform tarTransform = tool.drager.dragTarget;
        tarTransform.DOMove(tool.currentCollider.transform.position, 0.3f);
        // The 0.4s wait outlasts the 0.3s move, so the spray starts only once the tool has reached
        // the collider.
        yield return new WaitForSeconds(0.4f);

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
        tarTransform.GetComponentInChildren<ParticleSystem>().Play();

        yield return new WaitForSeconds(2f);
        tarTransform.GetComponentInChildren<ParticleSystem>().Stop();
        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;

        AudioManager.Instance.PlaySoundEffect("Common/satisfying", 1f);
        // The satisfying sound plays on every spray. The step reward and the magic sound happen
        // only the first time.
        if (!FacialCarePageManager.Instance.STEP_4)
        {
            FacialCarePageManager.Instance.quanpingParticle.Play();
            FacialCarePageManager.Instance.STEP_4 = true;
            FacialCarePageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic", 1f);
        }

        // The BadyBling flag is set inside the load callback, so it becomes true only after the
        // sprite has actually been assigned.
        if (!m_BadyBlingIsSet)
        {
            ResManager.Instance.LoadSpriteFromStreamingAsset("Level_FacialCare/BadyBling.png", (Sprite sprite) =>
            {
                m_BadyBling.sprite = sprite;
                m_BadyBling.gameObject.SetActive(true);
                m_BadyBlingIsSet = true;
            }, new Vector2(0.5f, 0.5f), false);
        }

        BlockLayer.Remove();
    }

    public void OnTool1Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        var dragTarget = tool.drager.dragTarget;

        StartCoroutine(PlayTool1HoveAnim(tool));
    }

    public IEnumerator PlayTool1HoveAnim(CollisionTriggerTool tool)
    {
        Transform tarTransform = tool.drager.dragTarget;
        tarTransform.DOMove(tool.currentCollider.transform.position, 0.3f);
        yield return new WaitForSeconds(0.4f);

        // The tool object is hidden for the 8 seconds in which the character animation acts out
        // its use.
        tarTransform.gameObject.SetActive(false);

        m_MainRoleAnimator.Play("stand_by_blow");

        yield return new WaitForSeconds(8);

        m_Tool1IsFinish = true;

        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;
        tarTransform.gameObject.SetActive(true);

        // Tool1Complete stays attached after it fires, so the much_better sound plays on every
        // later tween-over of this drager. The STEP_1 check keeps the reward to a single time.
        tool.drager.OnTweenOverAction -= Tool1Complete;
        tool.drager.OnTweenOverAction += Tool1Complete;

        BlockLayer.Remove();
    }

    private void Tool1Complete(UGUIDrag drager)
    {
        AudioManager.Instance.PlaySoundEffect("Common/much_better", 1f);
        if (!FacialCarePageManager.Instance.STEP_1)
        {
            FacialCarePageManager.Instance.quanpingParticle.Play();
            FacialCarePageManager.Instance.STEP_1 = true;
            FacialCarePageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic", 1f);
        }
    }

    public void OnTool2Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        StartCoroutine(PlayTool2HoverAnim(tool));
    }

    public IEnumerator PlayTool2HoverAnim(CollisionTriggerTool tool)
    {
        // Both the tween and the wait last 0.5s, so the tool is returned right after it arrives.
        tool.drager.dragTarget.DOMove(tool.currentCollider.transform.position, 0.5f);
        yield return new WaitForSeconds(0.5f);

        tool.SetDragEnable(true);
        tool.enabled = true;
        tool.drager.BackPosition();
        // The popup is anchored to the tool's transform after the tool has been sent back to its
        // default position.
        tool.drager.SetDefaultPosition();

        FacialCarePageManager.Instance.uiController.ShowJuicePopup(tool.transform);
        BlockLayer.Remove();
    }

    public void OnTool3StartDrag(UGUIDrag tool)
    {
        tool.OnTweenOverAction -= OnTool3Back;
        tool.OnTweenOverAction += OnTool3Back;

        // Zooms the container to 1.5x around (0, -0.5, 0.5). The sweat particles are scaled by the
        // same factor so they stay in proportion; OnTool3Back reverses both.
        ZoomIn(1.5f, new Vector3(0f, -0.5f, 0.5f), 0.5f);
        m_Sweat.transform.DOScale(1.5f, 0.5f);
    }

    public void OnTool3Hover(CollisionTriggerTool tool)
    {
        tool.HideDraggingTip();
        // Counts calls while the tool stays over the forehead. At 90 calls the counter resets, and
        // the collider is deactivated and then destroyed, so this can complete only once per
        // collider.
        m_HoverForeheadTick += 1;
        if (m_HoverForeheadTick == 90)
        {
            m_HoverForeheadTick = 0;
            tool.currentCollider.gameObject.SetActive(false);
            if (!FacialCarePageManager.Instance.STEP_3)
            {
                FacialCarePageManager.Instance.quanpingParticle.Play();
                FacialCarePageManager.Instance.STEP_3 = true;
                FacialCarePageManager.Instance.CheckLevelComplete();
                AudioManager.Instance.PlaySoundEffect("UI/magic", 1f);
                AudioManager.Instance.PlaySoundEffect("lv6/just_go_to_bed", 1f);
                // Sweat stops only on the first completion, inside the step guard.
                m_Sweat.Stop();
            }
            // This destroys only the collider component. Its GameObject was already deactivated
            // above.
            Destroy(tool.currentCollider);
        }
    }

    public void OnTool3Back(UGUIDrag drager)
    {
        ZoomOut();
        m_Sweat.transform.DOScale(1f, 0.4f);
    }

    #region Tool5
    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;
        var dragTarget = tool.drager.dragTarget;
        // This uses the tween's OnComplete instead of a coroutine. The tool is re-enabled right
        // after the wire popup opens, without waiting for the popup to finish.
        dragTarget.DOMove(tool.currentCollider.transform.position, 0.3f).OnComplete(() =>
        {
            var wire = FacialCarePageManager.Instance.uiController.ShowWirePopup(tool.transform);

            // Tool5Complete runs only when the popup reports completion.
            wire.SetCompleteCallBack(() =>
            {
                Tool5Complete();
            });
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            tool.enabled = true;

            BlockLayer.Remove();
        });
    }

    public void Tool5Complete()
    {
        // The particle and both sounds play on every completion. The step reward happens only
        // once.
        FacialCarePageManager.Instance.togetherParticle.Play();

        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/timetorock", 1f);
        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);

        if (!FacialCarePageManager.Instance.STEP_5)
        {
            FacialCarePageManager.Instance.quanpingParticle.Play();
            FacialCarePageManager.Instance.STEP_5 = true;
            FacialCarePageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic", 1f);
        }
    }
    #endregion Tool5

    #region 起泡管
    public void OnTool1Complete(FoamTool tool)
    {
        // OnTool1Back removes itself when it runs, so the swap to Tool6 happens once per
        // completion.
        tool.drager.OnTweenOverAction -= OnTool1Back;
        tool.drager.OnTweenOverAction += OnTool1Back;

        m_Tool5Com = true;

        FacialCarePageManager.Instance.quanpingsmallParticle.transform.position = new Vector3(0.71f, 1.70f, 0);
        FacialCarePageManager.Instance.quanpingsmallParticle.Play();

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
    }

    private void OnTool1Back(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnTool1Back;
        // Tool6 must be a sibling of the dragged object. The current tool is hidden and replaced
        // by it, and a hand tip points the way for 2 seconds.
        var tool6 = drager.transform.parent.Find("Tool6").gameObject;
        tool6.SetActive(true);
        drager.gameObject.SetActive(false);

        FacialCarePageManager.Instance.uiController.ShowHandTip(tool6.transform.position, new Vector3(0.68f, 0.89f, 0), 2f);
    }
    #endregion 起泡管

    #region Juice

    public void OnTool6StartDrag(UGUIDrag tool)
    {
        tool.OnTweenOverAction -= OnTool6Back;
        tool.OnTweenOverAction += OnTool6Back;
        // While the tool is dragged, juice_b replaces juice_s; OnTool6Back swaps them back when
        // the drager's tween finishes.
        tool.dragTarget.Find("juice_s").gameObject.SetActive(false);
        tool.dragTarget.Find("juice_b").gameObject.SetActive(true);
    }

    private void OnTool6Back(UGUIDrag drager)
    {
        drager.dragTarget.Find("juice_s").gameObject.SetActive(true);
        drager.dragTarget.Find("juice_b").gameObject.SetActive(false);
    }

    public void OnTool6Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        tool.enabled = false;

        StartCoroutine(PlayTool6HoverAnim(tool));
    }

    public IEnumerator PlayTool6HoverAnim(CollisionTriggerTool tool)
    {
        Transform tarTransform = tool.drager.dragTarget;

        tarTransform.DOMove(tool.currentCollider.transform.position, 0.3f);
        yield return new WaitForSeconds(0.3f);

        tool.drager.dragTarget.gameObject.SetActive(false);

        // The juice object is hidden for the 6 seconds in which the character animation acts out
        // drinking.
        m_MainRoleAnimator.Play("stand_by_suck");

        yield return new WaitForSeconds(6);

        tool.drager.dragTarget.gameObject.SetActive(true);

        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;
        tool.drager.dragTarget.transform.Find("juice_b").gameObject.SetActive(false);

        FacialCarePageManager.Instance.uiController.SetCupEmpty();

        // The idle animation chosen depends on whether STEP_1 has already been reached.
        if (FacialCarePageManager.Instance.STEP_1)
        {
            m_MainRoleAnimator.Play("stand_by2");
        }
        else
        {
            m_MainRoleAnimator.Play("stand_by1");
        }

        // STEP_2 can also be set by ClearPlate after three eyebrows. Whichever path happens first
        // gets the reward.
        if (!FacialCarePageManager.Instance.STEP_2)
        {
            FacialCarePageManager.Instance.STEP_2 = true;
            FacialCarePageManager.Instance.quanpingParticle.Play();
            FacialCarePageManager.Instance.CheckLevelComplete();
            AudioManager.Instance.PlaySoundEffect("UI/magic", 1f);
        }

        BlockLayer.Remove();
    }
    #endregion Juice

    #region Plate
    public void ShowPlate()
    {
        // Killing running tweens first keeps overlapping show and hide calls from fighting over
        // the anchored position.
        m_EyebrowPlate.DOKill();
        m_EyebrowPlate.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/hd_fx_sys_popup", 1f);
    }

	public void HidePlate(bool reset = true)
    {
        m_EyebrowPlate.DOKill();
        // Slides the plate to anchored x 715, the opposite end of the motion in ShowPlate.
        m_EyebrowPlate.DOAnchorPosX(715, 0.5f).SetEase(Ease.OutBack);
    }

    public IEnumerator ClearPlate(Eyebrow eyebrow, CollisionTriggerTool tool)
    {
        // Reparenting under the plate makes the zero anchored position the plate's anchor point.
        eyebrow.m_UIDragEyebrow.transform.SetParent(m_EyebrowPlate);
        eyebrow.m_UIDragEyebrow.DOAnchorPos(new Vector2(0, 0), 0.4f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.3f);

        // FastBeyond360 makes the rotation a full spin, rather than being treated as no change
        // from 0 degrees.
        eyebrow.m_UIDragEyebrow.DOLocalRotate(new Vector3(0f, 0f, 360), 0.6f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
        FacialCarePageManager.Instance.quanpingsmallParticle.transform.position = eyebrow.m_UIDragEyebrow.position;
        FacialCarePageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);

        yield return new WaitForSeconds(0.6f);
        // Sequence: about 1.2s after arriving, the scene eyebrow is destroyed. The plate then
        // hides, and 0.3s later the UI copy is destroyed.
        Destroy(eyebrow.gameObject);
        yield return new WaitForSeconds(0.6f);
        HidePlate(true);

        yield return new WaitForSeconds(0.3f);
        Destroy(eyebrow.m_UIDragEyebrow.gameObject);

        tool.enabled = true;
        foreach (Collider2D collider in tool.colliders)
        {
            // Unity's bool conversion skips colliders that have been destroyed, for example by
            // OnTool3Hover, so only live ones are turned back on.
            if (collider)
            {
                collider.enabled = true;
            }
        }
		// The third cleared eyebrow sets STEP_2, unless the juice path has already set it.
		m_EyebrowCount += 1;

		if (m_EyebrowCount >= 3 && !FacialCarePageManager.Instance.STEP_2)
		{
			FacialCarePageManager.Instance.STEP_2 = true;
			FacialCarePageManager.Instance.quanpingParticle.Play();
			FacialCarePageManager.Instance.CheckLevelComplete();
			AudioManager.Instance.PlaySoundEffect("UI/magic", 1f);
		}
	}
    #endregion Plate

    public IEnumerator StartTornMask()
    {
        // The one-second delay happens before the tip and the plate appear.
        yield return new WaitForSeconds(1f);

        m_TornMaskTips.gameObject.SetActive(true);

        ShowPlate();
    }

    #region Zoom
    public void ZoomIn(float scale, Vector3 endPos, float duration)
    {
        // Scale and position tween together with the same duration and ease, so the zoom keeps its
        // focus point.
        m_Container.DOScale(scale, duration).SetEase(Ease.OutQuart);
        m_Container.DOLocalMove(endPos, duration).SetEase(Ease.OutQuart);
    }

    public void ZoomOut()
    {
        // Always returns to scale 1 at the origin over a fixed 0.4s, whatever ZoomIn used.
        m_Container.DOScale(1f, 0.4f).SetEase(Ease.Linear);
        m_Container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.Linear);
    }
    #endregion Zoom

	void OnDisable()
	{
		// If Init never ran, the cached texture is null and the material stays as it is.
		if (m_CachedGirlTexture && m_GirlMat)
		{
			m_GirlMat.mainTexture = m_CachedGirlTexture;
		}
	}

    public void ShowEyelash()
    {
        m_Eyelash.gameObject.SetActive(true);
    }
}
