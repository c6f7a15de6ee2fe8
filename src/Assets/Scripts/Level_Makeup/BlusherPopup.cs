/*
 * Runs a colour-mixing popup where balls are dragged into a blusher box one at a time. A drop
 * locks input and plays a move, shake and particle sequence. The ball is then sent back and its
 * sprite is shown in the next Result slot. The third drop starts PlayMixAnim, which shakes the
 * box, plays the finale and, on close, tells the game view controller to fill the box and switch
 * to the last ball's blusher index. m_Count, m_ResultIndex and m_CurrentBlusherIndex carry this
 * progress from one drop to the next.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BlusherPopup : BasePopUp
{
    [Space]
    public Image m_Bg;

	public Sprite[] m_MixBall;
	public Transform m_BlusherBox;

    int m_Count = 0;
    List<Transform> m_Childs = new List<Transform>();
	public RectTransform handTip;
	/// <summary>
	/// Starts at -1 and is overwritten on every drop. After the third drop it holds that ball's
	/// index, which is passed to SetCurrentSmokeColorIndex and ChangeBlusher.
	/// </summary>
	int m_CurrentBlusherIndex = -1;
	public Transform m_ResultRoot;
	/// <summary>
	/// Starts at 1 because result slots are found by the names Result1, Result2 and so on.
	/// </summary>
	int m_ResultIndex = 1;
	public ParticleSystem[] m_BallFallEffect;

	public Transform m_BallsRoot;

    protected override void OnStart()
    {
        base.OnStart();
        m_Bg.sprite = loadedSprite["Level_Makeup/BlusherPopup/bg.png"];
    }

	protected override void OnShow()
	{
		base.OnShow();

		StartCoroutine (Init ());
	}

	protected override void OnUnlockContents()
	{
		// Passing true to GetComponentsInChildren also unlocks tools on inactive balls.
		if (m_BallsRoot) {

			//做完一个颜色后，解锁其他剩余瓶子
			CollisionTriggerTool[] tools = m_BallsRoot.GetComponentsInChildren<CollisionTriggerTool> (true);
			foreach (CollisionTriggerTool tool in tools) {
				tool.Unlock ();
			}
		}
	}

	IEnumerator Init()
	{
		yield return new WaitForSeconds (0.3f);

		if (handTip) {
			handTip.gameObject.SetActive (true);
			handTip.DOAnchorPos (new Vector2 (0,-233), 2).SetLoops (-1);
		}

	}

	public void HideTips()
	{
		handTip.gameObject.SetActive (false);
	}

	/// <summary>
	/// Replaces the pool of cheer sounds, then plays a random one each time a ball drag starts.
	/// </summary>
	public void OnBallStatDrag()
	{
		GamePageManager.gamePageInstance.SetSounds (new string[]{"Common/lovely","Common/amazing","Common/nice"});
		GamePageManager.gamePageInstance.PlayRandomSound ("default");
	}

	/// <summary>
	/// Drag is switched off before the animation so the ball cannot be grabbed mid-sequence.
	/// BlockLayer2 stays shown until PlayDrapBallAnim removes it.
	/// </summary>
	public void OnBallHover(CollisionTriggerTool tool)
	{
		tool.SetDragEnable (false);
		tool.drager.enabled = false;

		BlockLayer.Show ("BlockLayer2");

		StartCoroutine (PlayDrapBallAnim (tool));
	}

	/// <summary>
	/// The sequence takes about 1.6 s: a 0.5 s move, shake, 0.2 s, particles, 0.1 s, send back,
	/// then 0.8 s before the result is shown.
	/// </summary>
	IEnumerator PlayDrapBallAnim(CollisionTriggerTool tool)
	{
		Transform part = tool.drager.dragTarget;
		Transform dest = tool.currentCollider.transform;

		part.DOMove(dest.position, 0.5f);

		yield return new WaitForSeconds (0.5f);

		//抖动
		AudioManager.Instance.PlaySoundEffect ("Level_Makeup/shake");

		part.DOShakePosition (0.3f,20,5,10);

		yield return new WaitForSeconds (0.2f);

		//出现分子
		m_CurrentBlusherIndex = int.Parse (tool.drager.gameObject.name.Substring (4, 1));

		// The index is the single character at position 4 of the drag object's name. A name whose
		// fifth character is 2 plays m_BallFallEffect[2]. A shorter name, or a non-digit in that
		// position, makes Substring or int.Parse throw.
		m_BallFallEffect [m_CurrentBlusherIndex].Play ();

		yield return new WaitForSeconds (0.1f);

		//分子跳出来 显示result
		tool.drager.BackPosition (-1);

		yield return new WaitForSeconds (0.8f);

		m_Count++;

		// The sprite is read from dragTarget, so the result slot shows the dropped ball's own
		// image.
		ShowResult (tool.drager.dragTarget.GetComponent<Image> ().sprite);

		// StartCoroutine runs PlayMixAnim up to its first yield at once, so its BlockLayer.Show
		// happens before the Remove(0) below.
		if (m_Count == 3) {

			StartCoroutine (PlayMixAnim ());

			MakeupPageManager.Instance.gameViewController.SetCurrentSmokeColorIndex (m_CurrentBlusherIndex);
		}

		BlockLayer.Remove (0);
	}

	/// <summary>
	/// The shake sound is played as music so it can be stopped by path when the 2 s box shake ends.
	/// </summary>
	IEnumerator PlayMixAnim()
	{
		BlockLayer.Show ("BlockLayer2");

		m_BlusherBox.DOShakePosition (2f, 20f,15);


		AudioManager.Instance.PlayMusic ("Level_Makeup/shake");

		yield return new WaitForSeconds (2f);
		AudioManager.Instance.StopMusicByPath ("Level_Makeup/shake");
		AudioManager.Instance.PlaySoundEffect ("Level_Makeup/timetoparty");

		MakeupPageManager.Instance.quanpingsmallParticle.transform.position = new Vector3 (0, 1f, 0);
		MakeupPageManager.Instance.quanpingsmallParticle.Play ();
		AudioManager.Instance.PlaySoundEffect ("UI/theStarsFlash");

		yield return new WaitForSeconds (1.5f);

		BlockLayer.Remove (0);

		// These calls are tied to the close event, so the game view changes only after the popup
		// closes.
		this.onCloseEvent.AddListener (delegate() {
			MakeupPageManager.Instance.gameViewController.SetBlusherBoxFull ();

			MakeupPageManager.Instance.gameViewController.ChangeBlusher (m_CurrentBlusherIndex);

			MakeupPageManager.Instance.gameViewController.ShowBlusherTips();
		});
		
		foreach (ParticleSystem p in m_BallFallEffect) {
			p.gameObject.SetActive (false);
		}
		Close ();
	}


    protected override void OnClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// Kills every DOTween tween and this popup's coroutines, so an unfinished PlayMixAnim never
    /// adds its close listener.
    /// </summary>
    public void ClosePopup()
    {
        DOTween.KillAll();
        StopAllCoroutines();

        Close();
    }
		
    /// <summary>
    /// The new ball starts fully transparent (alpha 0) and stays invisible until its colour is
    /// faded in. Its scale is reset to one after parenting.
    /// </summary>
    public Transform CreateBallToMix(Transform parent, Vector3 pos, int index)
    {
		GameObject result = new GameObject ();
		result.AddComponent<Image> ();
		Image ball = result.GetComponent<Image> ();
		ball.sprite = m_MixBall [index];
		ball.SetNativeSize ();
		ball.color = new Color (1, 1, 1, 0);
		result.transform.SetParent (parent);
		result.transform.position = pos;
		result.transform.localScale = Vector3.one;
		return result.transform;
    }

	/// <summary>
	/// Each call fills the next slot, so the third call fills Result3, which grows to scale 0.6
	/// with an InOutBack ease.
	/// </summary>
	public void ShowResult(Sprite sprite)
	{
		Transform result = m_ResultRoot.Find ("Result" + m_ResultIndex);
		result.GetComponent<Image> ().sprite = sprite;
		result.DOScale (new Vector3 (0.6f, 0.6f, 0.6f), 0.5f).SetEase (Ease.InOutBack);
		m_ResultIndex++;
	}



}
