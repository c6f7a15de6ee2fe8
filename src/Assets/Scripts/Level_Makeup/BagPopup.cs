/*
 * Runs a drag-and-assemble puzzle inside a popup. Each chip's sprite is loaded into the draggable
 * piece and also into its same-named copy under m_Parts. When a piece is dropped on a target,
 * which arrives as a CollisionTriggerTool, it is animated into place and parented under the
 * same-named point in m_TargetPoints. m_Count counts finished drops. When it reaches the number of
 * chips, Complete plays the finale, adds BagComplete to the close event and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BagPopup : BasePopUp
{
    [Space]
    public Transform m_TargetPoints;
    public Transform m_Parts;

    public Chip[] m_Chilps;
    [HideInInspector] public Chip[] m_ClipTargets;
    public Image m_Bg;
    public Transform m_Basket;
    public Transform m_Bag;

    int m_Count = 0;

    List<Transform> m_Childs = new List<Transform>();
    public RectTransform handTip;

    /// <summary>
    /// Sprites are looked up in loadedSprite by asset path. Each chip needs a same-named child
    /// under m_Parts, because the Find result is used without a null check.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        for (int i = 0; i < m_Chilps.Length; i++)
        {
            m_Chilps[i].m_Chilp.sprite = loadedSprite[m_Chilps[i].m_ImageName];
            m_Chilps[i].m_Chilp.SetNativeSize();

            Image image = m_Parts.Find (m_Chilps [i].m_Chilp.transform.name).GetComponent<Image> ();
			image.sprite = loadedSprite [m_Chilps [i].m_ImageName];
			image.SetNativeSize ();
        }

        m_Bg.sprite = loadedSprite["Level_Makeup/BagPopup/Bg.png"];
        m_Basket.GetComponent<Image>().sprite = loadedSprite["Level_Makeup/BagPopup/Basket.png"];
        m_Bag.GetComponent<Image>().sprite = loadedSprite["Level_Makeup/BagPopup/Bag.png"];
    }

	protected override void OnShow()
	{
		base.OnShow();

		StartCoroutine (Init ());
	}

	/// <summary>
	/// Waits 0.3 s after the popup shows, then moves the hand tip toward anchor (-84, -233) every 2
	/// s. SetLoops(-1) repeats this until the tween is killed.
	/// </summary>
	IEnumerator Init()
	{
		yield return new WaitForSeconds (0.3f);

		if (handTip) {
			handTip.gameObject.SetActive (true);
			handTip.DOAnchorPos (new Vector2 (-84, -233), 2).SetLoops (-1);
		}

	}

    /// <summary>
    /// All the tweens share one clock. The spin runs from 0 to 1.5 s and the scale-up to 1.2 runs
    /// from 0.5 to 1.0 s. From 1 s the piece shrinks toward 0.8 over 1.5 s while it moves to the
    /// target in 0.4 s, so the callback fires at 1.4 s.
    /// </summary>
    public void OnPartHover(CollisionTriggerTool tool)
    {
        Transform part = tool.transform;
        Transform dest = tool.currentCollider.transform;
		part.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360);
		part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
		AudioManager.Instance.PlaySoundEffect("UI/Click");

		part.DOScale(Vector3.one * 0.8f, 1.5f).SetDelay(1).SetEase(Ease.InBack);
		// part and dest are captured locals, so this callback still works after the tool
		// components are destroyed below.
		part.DOMove(dest.position, 0.4f).SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(delegate ()
        {
			MakeupPageManager.Instance.togetherParticle.transform.position = dest.position;
			MakeupPageManager.Instance.togetherParticle.Play ();
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");
            m_Count++;
            // With three chips, the third finished move starts Complete. BlockLayer2 stays shown
            // until Complete removes it 2.5 s later.
            if (m_Count == m_Chilps.Length)
            {
				AudioManager.Instance.PlaySoundEffect ("Level_Makeup/timetoparty");
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Complete());
            } 
            
            Transform point =  m_TargetPoints.Find (part.name);
            part.SetParent(point);

        });

        // Destroying the collider, the drag component and the tool stops the placed piece from
        // raising this handler again and being counted twice.
        UnityEngine.Object.Destroy(tool.currentCollider);
        UnityEngine.Object.Destroy(tool.drager);
        UnityEngine.Object.Destroy(tool);
    }

    /// <summary>
    /// The BagComplete listener is added just before Close, so it runs when the popup closes after
    /// the 1 s + 1.5 s finale.
    /// </summary>
    IEnumerator Complete()
    {

		yield return new WaitForSeconds (1f);

		MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3 (0, 1f, 0);
		MakeupPageManager.Instance.quanpingsmallParticle.Play ();
		AudioManager.Instance.PlaySoundEffect ("UI/theStarsFlash");

        yield return new WaitForSeconds(1.5f);

        BlockLayer.Remove(0);

        this.onCloseEvent.AddListener(delegate()
            {
            MakeupPageManager.Instance.gameViewController.BagComplete();
            });

        Close();
     }

    /// <summary>
    /// DOTween.KillAll stops every active tween, not only this popup's. StopAllCoroutines ends a
    /// pending Init or Complete, so closing early never adds BagComplete.
    /// </summary>
    public void ClosePopup()
    {
        DOTween.KillAll();
        StopAllCoroutines();

        Close();
    }

	/// <summary>
	/// Shakes for 0.5 s with strength 10 and vibrato 20. ShakeBag uses the same values.
	/// </summary>
	public void ShakeBasket()
	{
		m_Basket.DOShakePosition (0.5f, 10, 20);
	}

	public void ShakeBag()
	{
		m_Bag.DOShakePosition (0.5f, 10, 20);
	}
}
