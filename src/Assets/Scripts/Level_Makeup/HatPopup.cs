/*
 * Runs a shatter-and-rebuild hat puzzle. Each chip's sprite is loaded into the draggable piece
 * and, dimmed to 40% brightness, into its same-named target under topPartsPoints. On show, every
 * piece under topParts flies over 2 s to its same-named point under bottomPartsPoints with
 * dragging off, and dragging is then switched back on. Dropping a piece on a target animates it
 * into place and parents it to that target. When the number of placed pieces equals the number of
 * bottom points, Complete plays the finale, adds HatComplete to the close event and closes the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class HatPopup : BasePopUp
{
    [Space]
    public Transform topPartsPoints;
    public Transform topParts;
    public Transform bottomPartsPoints;

    public Chip[] m_Chilps;
    [HideInInspector] public Chip[] m_ClipTargets;
    public Image mask1;
    public Image maskLight;

    int m_Count = 0;

    List<Transform> m_Childs = new List<Transform>();
    public RectTransform handTip;

    protected override void OnStart()
    {
        base.OnStart();

        for (int i = 0; i < m_Chilps.Length; i++)
        {
            m_Chilps[i].m_Chilp.sprite = loadedSprite[m_Chilps[i].m_ImageName];
            m_Chilps[i].m_Chilp.SetNativeSize();

            Image image = topPartsPoints.Find(m_Chilps[i].m_Chilp.transform.name).GetComponent<Image>();
            image.sprite = loadedSprite[m_Chilps[i].m_ImageName];
            image.SetNativeSize();

            // The dark grey tint marks an empty slot. The coloured piece becomes its child when
            // placed, so it draws over the grey copy.
            image.color = new Color(0.4f, 0.4f, 0.4f);
        }

        maskLight.sprite = loadedSprite["Level_Makeup/HatPopup/MaskLight.png"];
        maskLight.SetNativeSize();
    }

	protected override void OnShow()
	{
		base.OnShow();

		StartCoroutine (Init ());
	}

	IEnumerator Init()
	{
		yield return new WaitForSeconds (0.3f);

		AudioManager.Instance.PlaySoundEffect ("Common/GlassCrackCrunch1");

		// Assumes every child of topParts has a same-named point under bottomPartsPoints and a
		// UGUIDrag component.
		for (int i = 0; i < topParts.childCount; i++)
		{
			Transform part = topParts.GetChild (i);
			Transform point = bottomPartsPoints.Find (part.name);
			part.DOLocalMove (point.localPosition, 2f).SetEase(Ease.InOutQuart);
			part.DOScale (point.localScale, 2f);
			part.DOLocalRotate (point.localEulerAngles, 2f,RotateMode.FastBeyond360);
			part.GetComponent<UGUIDrag>().enabled = false;
			m_Childs.Add (part);
		}

		// This wait matches the 2 s fly-out, so pieces cannot be dragged while still moving.
		yield return new WaitForSeconds (2f);

		for (int i = 0; i < topParts.childCount; i++)
		{
			Transform part = topParts.GetChild (i);
			part.GetComponent<UGUIDrag>().enabled = true;
		}

		// The hand tip loops toward anchor (5, 200) every 2 s until its tween is killed.
		if (handTip) {
			handTip.gameObject.SetActive (true);
			handTip.DOAnchorPos(new Vector2 (5, 200),2).SetLoops (-1);
		}
	}
  
    /// <summary>
    /// The piece moves from 0 to 0.5 s and scales to 1.2 from 0.5 to 1.0 s. From 1 s it spins 720
    /// degrees past the target's rotation over 1.5 s while scaling toward 1.3. The callback fires
    /// at 2.5 s, when the spin ends.
    /// </summary>
    public void OnPartHover(CollisionTriggerTool tool)
    {
        Transform part = tool.transform;
        Transform dest = tool.currentCollider.transform;
		part.DOMove(dest.position, 0.5f);
		part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);
		AudioManager.Instance.PlaySoundEffect("UI/Click");


		part.DOScale(Vector3.one * 1.3f, 1.5f).SetDelay(1).SetEase(Ease.InBack);
		part.DOLocalRotate(dest.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(delegate ()
        {

			MakeupPageManager.Instance.togetherParticle.transform.position = dest.position;
			MakeupPageManager.Instance.togetherParticle.Play ();
			AudioManager.Instance.PlaySoundEffect ("UI/shiny");

            m_Count++;
            // Completion counts the children of bottomPartsPoints, not the chips, so each bottom
            // point needs one placed piece before Complete starts.
            if (m_Count == bottomPartsPoints.childCount)
            {
				BlockLayer.Show("BlockLayer2");
                StartCoroutine(Complete());
            }

            Transform point =  topPartsPoints.Find (part.name);
            part.SetParent(point);

        });

		// The light fades out 0.4 s after the drop, whether or not it was shown.
		HideLight ();

        UnityEngine.Object.Destroy(tool.currentCollider);
        UnityEngine.Object.Destroy(tool.drager);
        UnityEngine.Object.Destroy(tool);
    }

    /// <summary>
    /// Orders m_Childs by name using string.Compare, then applies that order as sibling order. Only
    /// parts still under topParts are moved, and each one gets its list position as its sibling
    /// index.
    /// </summary>
    void Sort()
    {
        m_Childs.Sort(delegate(Transform x, Transform y)
        {
            return string.Compare(x.name, y.name);
        });

        for (int i = 0; i < m_Childs.Count; i++)
        {
            if (m_Childs[i].parent == topParts)
            {
                m_Childs[i].SetSiblingIndex(i);
            }
        }
    }


    /// <summary>
    /// Same finale timing as the bag popup, with an extra cheer sound. HatComplete runs only once
    /// the popup has closed.
    /// </summary>
    IEnumerator Complete()
    {

		yield return new WaitForSeconds (1f);

		MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3 (0, 1f, 0);
		MakeupPageManager.Instance.quanpingsmallParticle.Play ();
		AudioManager.Instance.PlaySoundEffect ("UI/theStarsFlash");
		AudioManager.Instance.PlaySoundEffect ("Common/amazing");

        yield return new WaitForSeconds(1.5f);

        BlockLayer.Remove(0);

        this.onCloseEvent.AddListener(delegate()
            {
            MakeupPageManager.Instance.gameViewController.HatComplete();
            });

        Close();
     }

    /// <summary>
    /// Kills every DOTween tween and this popup's coroutines, so an unfinished Complete never adds
    /// HatComplete.
    /// </summary>
    public void ClosePopup()
    {
        DOTween.KillAll();
        StopAllCoroutines();

        Close();
    }

	/// <summary>
	/// DOKill stops any running or delayed fade first, so a pending HideLight cannot override a
	/// later ShowLight.
	/// </summary>
	public void ShowLight()
	{
		maskLight.DOKill ();
		maskLight.DOFade (1, 0.2f);
	}

	public void HideLight()
	{
		maskLight.DOKill ();
		maskLight.DOFade (0, 0.2f).SetDelay(0.4f);
	}
}
