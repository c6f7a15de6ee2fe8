/*
 * Runs a juice-making minigame inside a popup. After a short delay it picks three target fruits
 * out of eight and shows them. The player drags matching fruits into the juicer, drags in ice once
 * three fruits have landed, presses the switch to blend, then drags the full juicer onto the cup
 * to pour. Each stage is a coroutine that shows the "BlockLayer2" block layer while its tweens,
 * particles and sounds play, and removes it at the end. The counters m_Count and m_DropIndex carry
 * progress between stages, and one hand-tip RectTransform is moved and re-tweened for each hint.
 * Pouring ends by closing the popup with a listener that marks the cup full on the page manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;
using UnityEngine.SceneManagement;
public class JuicePopup : BasePopUp
{
	[Space]
	public Image m_Bg;
	public Sprite[] m_MixBall;

	/// <summary>
	/// Counts fruits whose drop animation has finished. When it reaches 3, the ice tray slides in.
	/// </summary>
	int m_Count = 0;
	public RectTransform handTip;

	public Transform m_FruitRoot;
	public Transform m_ResultRoot;
    public Transform m_TargetRoot;
    public Transform m_JuicerRoot;
    public Transform m_IceRoot;
    public Transform m_CupRoot;
    public Transform m_Ice;
    public Transform m_Switch;
    public Animator m_JuicerAnimator;
    public Transform[] m_FruitInCup;
    public Particle2DUGUI m_FallWaterEffect;
    /// <summary>
    /// Starts at 1, so the first ShowResult call fills the child "Result1", the next one "Result2",
    /// and so on.
    /// </summary>
    int m_ResultIndex = 1;
    /// <summary>
    /// Next free slot in m_FruitInCup. It advances by one for each accepted fruit, and PlayMixAnim
    /// later fades slots 0 to 2.
    /// </summary>
    int m_DropIndex = 0;
    List<Transform> m_Childs = new List<Transform>();
    int m_CurrentBlusherIndex = -1;
    /// <summary>
    /// Fruit indices chosen by RandomSetTarget, each in 0 to 7. IsInTargetList and SetTargetGray
    /// both read them.
    /// </summary>
    int[] m_TargetList = new int[3];

    protected override void OnStart()
	{
		base.OnStart();

	}
	protected override void OnShow()
	{
		base.OnShow();
		StartCoroutine(Init());
	}


    IEnumerator Init()
    {
        // Short pause before the first hint, sound and target reveal.
        yield return new WaitForSeconds(0.3f);
        ShowDragFruitTips();
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/whichfruit");
        RandomSetTarget();
    }

    public void ShowDragFruitTips()
    {
        if (handTip)
        {
            handTip.gameObject.SetActive(true);
            // SetLoops(-1) repeats the move forever until HideTips kills the tween.
            handTip.DOAnchorPos(new Vector2(-50f, -49f), 2f, false).SetLoops(-1);
        }
    }
    public void ShowDrapIceTips()
    {
        if(handTip)
        {
            // Jumps the tip to the ice tray's start point so the loop begins from there rather
            // than from wherever the last hint left it.
            handTip.anchoredPosition = new Vector2(199f, -227f);
            handTip.gameObject.SetActive(true);
            handTip.DOAnchorPos(new Vector2(-52f, -57f), 2f, false).SetLoops(-1);
        }
    }
    public void ShowTrueOnJuicerTips()
    {
        if (handTip)
        {
            handTip.anchoredPosition = new Vector2(-56f, -285f);
            // Starts enlarged and loops the shrink back to 1, which gives a pulsing "press here"
            // hint instead of a drag path.
            handTip.transform.localScale = Vector3.one * 1.5f;
            handTip.gameObject.SetActive(true);
            handTip.DOScale(1f, 1.5f).SetLoops(-1);
        }
    }

    public void HideTips()
    {
        // DOKill(false) stops the looping tween without completing it, so the tip does not snap to
        // its end value before it is hidden.
        handTip.DOKill(false);
        handTip.gameObject.SetActive(false);
    }

	public void OnBallStatDrag()
	{
		GamePageManager.gamePageInstance.SetSounds(new string[]{"Common/lovely", "Common/amazing", "Common/nice"});
        GamePageManager.gamePageInstance.PlayRandomSound();
	}
    public void OnFruitHover(CollisionTriggerTool tool)
    {
        // Reads the fruit index from the sixth character of the dragged object's name. For example
        // "Fruit3" gives Substring(5,1) = "3", so the index is 3. Only single-digit indices can be
        // read. A fruit that is not a target simply returns, and its drag stays active.
        int fruitindex = int.Parse(tool.drager.gameObject.name.Substring(5, 1));
        if (!IsInTargetList(fruitindex))
            return;
        // Drag is switched off before the coroutine starts so the same fruit cannot trigger a
        // second drop while it animates.
        tool.SetDragEnable(false);
        tool.drager.enabled = false;
        BlockLayer.Show("BlockLayer2");
        StartCoroutine(PlayDrapFruitAnim(tool));
    }
    IEnumerator PlayDrapFruitAnim(CollisionTriggerTool tool)
    {
        // Object names are 0-based but effect and sprite names are 1-based. Fruit index 3 uses
        // "Effect4" and "Fruit4.png".
        int fruitindex = int.Parse(tool.drager.gameObject.name.Substring(5, 1));
        var part = tool.drager.dragTarget;
        var dest = tool.currentCollider.transform;
        part.DOMove(dest.position, 0.5f);
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("Level_Makeup/shake");
        part.DOShakePosition(1.5f, 20, 5);
        m_JuicerRoot.Find("DropFruitEffect/Effect" + (fruitindex + 1)).GetComponent<Particle2DUGUI>().Play();
        m_FruitInCup[m_DropIndex].GetComponent<Image>().sprite = loadedSprite["Level_FacialCare/JuicePopup/Fruit" + (fruitindex + 1) + ".png"];
        // The 1s delay lets the shake and particles run before the fruit appears in the juicer
        // cup.
        m_FruitInCup[m_DropIndex].GetComponent<Image>().DOFade(1f, 0.8f).SetDelay(1f);
        m_DropIndex++;
        yield return new WaitForSeconds(2f);

        m_JuicerRoot.Find("DropFruitEffect/Effect" + (fruitindex + 1)).GetComponent<Particle2DUGUI>().Stop();
        tool.drager.BackPosition(-1);
        // Greys the matching target icon so the player can see which fruits are still needed.
        SetTargetGray(fruitindex);
        yield return new WaitForSeconds(0.8f);

        m_Count++;
        // The third accepted fruit slides the ice tray to x = -414 and switches the hint to the
        // ice drag.
        if (m_Count == 3)
        {
            yield return new WaitForSeconds(0.2f);
            m_IceRoot.GetComponent<RectTransform>().DOAnchorPosX(-414, 0.5f);
            yield return new WaitForSeconds(0.5f);
            ShowDrapIceTips();
        }
        // Pairs with the Show in OnFruitHover, so input is blocked for the whole drop.
        BlockLayer.Remove(0);
    }

    public void OnIceHover(CollisionTriggerTool tool)
    {
        tool.HideDraggingTip();
        BlockLayer.Show("BlockLayer2");
        StartCoroutine(PlayDropIceAnim(tool));
    }

    public IEnumerator PlayDropIceAnim(CollisionTriggerTool tool)
    {
        var target = tool.drager.dragTarget;
        target.DOMove(tool.currentCollider.transform.position, 0.3f);
        yield return new WaitForSeconds(0.3f);
        // Tilts the ice container 76 degrees so it looks like it is being poured.
        target.DORotate(new Vector3(0f, 0f, 76f), 0.3f);
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/ice_cube", 1f, 0.1f);
        m_Ice.gameObject.SetActive(false);
        foreach (var fx in m_JuicerRoot.Find("DropIceEffect").GetComponentsInChildren<Particle2DUGUI>())
        {
            fx.Play();
        }
        yield return new WaitForSeconds(0.3f);
        // The effects run for only 0.3s as a short burst.
        foreach (var fx in m_JuicerRoot.Find("DropIceEffect").GetComponentsInChildren<Particle2DUGUI>())
        {
            fx.Stop();
        }
        yield return new WaitForSeconds(0.6f);
        // Only dropping the ice makes the switch pressable, so blending cannot start before the
        // ice step.
        SetSwitchEnable();
        tool.drager.BackPosition(-1);
        // Slides the tray back off to x = 23 after the ice is used.
        m_IceRoot.GetComponent<RectTransform>().DOAnchorPosX(23, 0.5f);
        BlockLayer.Remove(0);
    }
    
    public void SetSwitchEnable()
    {
        // UITouchScale on the switch is what lets it be tapped. It is turned on here and off again
        // in OnClickSwitch, so the switch can be pressed only once.
        m_Switch.GetComponent<UITouchScale>().enabled = true;
        m_JuicerAnimator.Play("4");
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/Soda cup");
        ShowTrueOnJuicerTips();
    }
    public void OnClickSwitch()
    {
        HideTips();
        m_Switch.DOLocalRotateQuaternion(Quaternion.Euler(0, 0, -38), 0.5f);
        m_Switch.GetComponent<UITouchScale>().enabled = false;
        StartCoroutine(PlayMixAnim());
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/Press keyboard");
    }
    /// <summary>
    /// Timeline: 0.5s wait, blender state "1". After 2.5s the fruit slots fade out while the juice
    /// fades in over 2.5s. After 3s comes state "2", and after 1.5s the cup slides to x = -404.
    /// After 0.8s the pour hint appears. Input stays blocked for about 8.3s.
    /// </summary>
    IEnumerator PlayMixAnim()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        m_JuicerAnimator.Play("1");
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/blender");
        yield return new WaitForSeconds(2.5f);
        m_FruitInCup[0].GetComponent<Image>().DOFade(0f, 2.5f);
        m_FruitInCup[1].GetComponent<Image>().DOFade(0f, 2.5f);
        m_FruitInCup[2].GetComponent<Image>().DOFade(0f, 2.5f);
        m_JuicerRoot.Find("Juice").gameObject.SetActive(true);
        m_JuicerRoot.Find("Juice").GetComponent<Image>().DOFade(1f, 2.5f);
        yield return new WaitForSeconds(3f);
        m_JuicerAnimator.Play("2");
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
        yield return new WaitForSeconds(1.5f);
        m_CupRoot.GetComponent<RectTransform>().DOAnchorPosX(-404, 0.5f);
        yield return new WaitForSeconds(0.8f);
        if(handTip)
        {
            handTip.anchoredPosition = new Vector2(-107, -149f);
            handTip.gameObject.SetActive(true);
            handTip.DOAnchorPos(new Vector2(137, -155f), 2f, false).SetLoops(-1);
        }
        // Turns on dragging of the juicer and its trigger, which leads to OnCupHover when it
        // reaches the cup.
        m_JuicerRoot.GetComponent<UGUIDrag>().enabled = true;
        m_JuicerRoot.GetComponent<CollisionTriggerTool>().enabled = true;
        BlockLayer.Remove(0);
    }
    #region 倒果汁
    public void OnCupHover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.HideDraggingTip();
        tool.SetDragEnable(false);
        // Disabling the tool stops further hover callbacks while the pour plays.
        tool.enabled = false;
        StartCoroutine(PlayFallJuice(tool));
    }
    public IEnumerator PlayFallJuice(CollisionTriggerTool tool)
    {
        yield return new WaitForSeconds(0.5f);
        var target = tool.drager.dragTarget;
        var dest = tool.currentCollider.transform;
        // Places the juicer slightly left of and above the cup so the tilt reads as pouring into
        // it.
        target.DOMove(dest.position + new Vector3(-0.1f, 1.5f), 0.4f);
        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/drink_use");
        target.DORotate(new Vector3(0f, 0f, -90f), 1.5f);
        yield return new WaitForSeconds(0.5f);
        m_FallWaterEffect.Play();
        // Both fills run for 1s together, so the juice appears to move from the juicer to the cup.
        m_JuicerRoot.Find("Juice").GetComponent<Image>().DOFillAmount(0f, 1f);
        m_CupRoot.Find("Juice").GetComponent<Image>().DOFillAmount(1f, 1f);
        yield return new WaitForSeconds(1f);
        m_FallWaterEffect.Stop();
        
        tool.SetDragEnable(false);
        // The tool is re-enabled but drag stays off, so the juicer cannot be dragged again after
        // returning.
        tool.enabled = true;
        tool.drager.BackPosition(-1);
        yield return new WaitForSeconds(0.5f);
        Complete();
        BlockLayer.Remove(0);
    }

    public void Complete()
    {
        // The listener is added before Close so the cup-full update runs as part of the close
        // event.
        onCloseEvent.AddListener(() =>
        {
            FacialCarePageManager.Instance.uiController.SetCupFull();
        });
        Close();
    }
    
    #endregion
    protected override void OnClose()
	{
		base.OnClose();
	}

    public void ClosePopup()
    {
        // DOTween.KillAll stops every running tween in the game, not only this popup's.
        // StopAllCoroutines halts any stage still in progress.
        DOTween.KillAll();
        StopAllCoroutines();
        Close();
    }

    /// <summary>
    /// Builds a new UI Image from m_MixBall[index] at its native size, with alpha 0 so it is
    /// invisible until faded in. The world position is set after parenting, and local scale is
    /// reset to 1 because SetParent keeps the world scale by default.
    /// </summary>
    public Transform CreateBallToMix(Transform parent, Vector3 pos, int index)
    {
        var go = new GameObject();
        go.AddComponent<Image>();
        var img = go.GetComponent<Image>();
        img.sprite = m_MixBall[index];
        img.SetNativeSize();
        img.color = new Color(1f, 1f, 1f, 0f);
        go.transform.SetParent(parent);
        go.transform.position = pos;
        go.transform.localScale = Vector3.one;
        return go.transform;
    }

    public void ShowResult(Sprite sprite)
    {
        var item = m_ResultRoot.Find("Result" + m_ResultIndex);
        item.GetComponent<Image>().sprite = sprite;
        // The item scales up to 0.6 with a back ease as a pop-in.
        item.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.5f).SetEase(Ease.InOutBack);
        m_ResultIndex++;
    }

    public void RandomSetTarget()
    {
        // Partial Fisher-Yates style shuffle over the eight fruit indices. Each of the first three
        // positions swaps with a random position from 0 to 7. For example, with rm = 5 at u = 0,
        // nums[0] becomes 5 and nums[5] becomes 0. Because only swaps are done, the three picked
        // values are always distinct.
        int[] nums = new int[]{ 0, 1, 2, 3, 4, 5, 6, 7 };
        for (int u = 0; u < 3; u++)
        {
            int rm = UnityEngine.Random.Range(0, 8);
            int index = u % nums.Length;
            if (index != rm)
            {
                int temp = nums[rm];
                nums[rm] = nums[index];
                nums[index] = temp;
            }
        }

        for (int i = 0; i < m_TargetList.Length; i++)
        {
            m_TargetList[i] = nums[i];
            // Each target icon copies the sprite of the fruit named "Fruit{n}", using the same
            // 0-based numbering that OnFruitHover parses.
            var sprite = m_FruitRoot.Find("Fruit" + nums[i] + "/Image").GetComponent<Image>().sprite;
            var t = m_TargetRoot.Find("Target" + i);
            t.GetComponent<Image>().sprite = sprite;
            t.GetComponent<Image>().SetNativeSize();
            t.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.5f).SetEase(Ease.InOutBack);
        }
    }

    bool IsInTargetList(int fruitIndex)
    {
        for (int i = 0; i < m_TargetList.Length; i++)
        {
            if (fruitIndex == m_TargetList[i])
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Dims only the first matching target to half brightness. The break stops after one match.
    /// </summary>
    public void SetTargetGray(int fruitIndex)
    {
        for (int i = 0; i < m_TargetList.Length; i++)
        {
            if (fruitIndex == m_TargetList[i])
            {
                m_TargetRoot.Find("Target" + i).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                break;
            }
        }
    }
}
