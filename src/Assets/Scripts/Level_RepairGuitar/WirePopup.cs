/*
 * Runs a placement game inside a popup. OnPartHover tweens the tool's object onto the collider it
 * currently touches, then colours the TopPartPoints child with the same name and destroys the
 * piece. When the placed count equals that child count, Complete blocks input briefly and closes.
 * OnClose calls the callback only in that case.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 接铜丝: drag each piece of copper wire onto its place on the guitar; when all are in place the popup closes and calls back.
/// </summary>
public class WirePopup : BasePopUp
{
	Transform m_TopParts;
	int m_Count = 0;
	System.Action m_CompleteCallBack;

	public void SetCompleteCallBack (System.Action callBack) {
		m_CompleteCallBack = callBack;
	}

	protected override void OnStart ()
	{
		base.OnStart ();
		Transform root = container.Find ("GameRoot");
		m_TopParts = root.Find ("TopPartPoints");
	}

	public void OnPartHover (CollisionTriggerTool tool) {
		Transform p = tool.transform;
		Transform dest = tool.currentCollider.transform;
		AudioManager.Instance.PlaySoundEffect ("UI/Click", 1f, 0f);
		p.DOMove (dest.position, 0.5f).OnComplete (() => {
			AudioManager.Instance.PlaySoundEffect ("UI/shiny", 1f, 0f);
			// Each piece's name must match a child of TopPartPoints, or Find returns null here.
			m_TopParts.Find (p.name).GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			Destroy (p.gameObject);
			m_Count++;
			if (m_Count == m_TopParts.childCount) {
				StartCoroutine (Complete ());
			}
		});
		// Destroyed at once, before the tween ends, so the same spot cannot be matched again.
		Destroy (tool.currentCollider);
		Destroy (tool.drager);
	}

	IEnumerator Complete () {
		BlockLayer.Show ("BlockLayer2");
		yield return new WaitForSeconds (1f);
		AudioManager.Instance.PlaySoundEffect ("UI/theStarsFlash", 1f, 0f);
		BlockLayer.Remove ();
		Close ();
	}

	protected override void OnClose ()
	{
		base.OnClose ();
		// Closing before every piece is placed does not call the callback.
		if (m_CompleteCallBack != null && m_Count == m_TopParts.childCount) {
			m_CompleteCallBack ();
		}
	}
}
