/*
 * Popup for the star-connecting game. On start it sets its sprites from preloaded assets and,
 * after one second, reveals the star lines and a hand hint. When the game is finished, it fades in
 * the title and star with particles and waits 2.5 s. It then queues a close action that shows the
 * star in the view and, only the first time, marks the step done and checks level completion.
 * Finally it removes the path points and closes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class StarGamePopup : BasePopUp
{
	[Space]
	public Transform m_Title;
	public Transform m_StarImage;
	public Transform m_StarLineRoot;
    public RectTransform handTip;
    public Image m_Bg;
    public Image m_Star;
    public Image m_StarBright;

    private int m_Count = 0;
    private int m_LoadCount = 0;
    private bool m_Finish = false;

    private Transform m_SelectedStyleRoot;

    protected override void OnStart ()
	{
        base.OnStart();
        //Restore Default Sound.
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");

        // These keys must already exist in loadedSprite, or the lookup throws.
        m_Bg.sprite = loadedSprite["Level_Party/StarGamePopup/bg.png"];
        m_Star.sprite = loadedSprite["Level_Party/StarGamePopup/Stars.png"];
        m_StarBright.sprite = loadedSprite["Level_Party/StarGamePopup/StarsBright.png"];

        Init();
	}

    protected override void OnClose()
    {
        base.OnClose();
        PartyDecoaManager.Instance.viewController.ZoomOut();
    }

    private IEnumerator InitGame()
	{
        //延迟1s  再线段飘过去流星可见
        yield return new WaitForSeconds(1f);
        m_StarLineRoot.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect("Common/GlassCrackCrunch1");
        handTip.gameObject.SetActive(true);
    }

	public void Init()
	{
        //初始化锁住界面  
		BlockLayer.Show("BlockLayer2");

        // m_SelectedStyleRoot is assigned here, so Init must run before ShowFlashTips or
        // HideFlashTips.
        m_SelectedStyleRoot = container.Find("GameRoot");
		StartCoroutine(InitGame());
        
        BlockLayer.Remove();
    }
   
	private void LoadCallback(Texture2D t)
	{
		// Counts down pending loads, and only reaching exactly zero starts the game, so the count
		// has to be set to the number of requests beforehand.
		m_LoadCount--;
		if (m_LoadCount == 0)
		{
            BlockLayer.Remove();
            StartCoroutine(InitGame());
        }
	}


   
	public void HideTips()
	{
       handTip.gameObject.SetActive(false);
    }

	public void OnGameFinish()
	{
        //游戏完成锁住界面
		BlockLayer.Show("BlockLayer2");
		StartCoroutine(Complete());
	}
    //游戏完成动画
	IEnumerator Complete()
	{
		m_Title.gameObject.SetActive(true);
		m_StarImage.gameObject.SetActive(true);
        m_Title.GetComponent<Image>().DOFade(1, 0.5f);
        m_StarImage.GetComponent<Image>().DOFade(1, 0.5f);
        PartyDecoaManager.Instance.quanpingsmallParticle.transform.position = Vector3.up * 0.5f;
        PartyDecoaManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/theStarsFlash");
        yield return new WaitForSeconds(2.5f);
        BlockLayer.Remove();
		// The listener runs when the popup closes. STEP_5 guards the reward, so finishing again
		// does not replay the particles, sound or completion check.
		onCloseEvent.AddListener(delegate ()
		{
            PartyDecoaManager.Instance.viewController.ShowStar();
            if (!PartyDecoaManager.Instance.STEP_5) { 
                PartyDecoaManager.Instance.quanpingParticle.Play();
                PartyDecoaManager.Instance.STEP_5 = true;
                PartyDecoaManager.Instance.CheckLevelComplete(true);
                AudioManager.Instance.PlaySoundEffect("UI/magic");
            }
        });
        PartyDecoaManager.Instance.viewController.DestoryPathPoint();
		Close();
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        //Restore Default Sound.
        GamePageManager.gamePageInstance.ResetSoundRandCount("default");
    }

    //显示提示
    public void ShowFlashTips()
    {
        Image m_Image = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
        // Killing running tweens first keeps a pending delayed hide from overriding this show.
        m_Image.DOKill();
        m_Image.DOFade(1, 0.2f);
    }

    //隐藏提示
    public void HideFlashTips()
    {
        Image m_Image = m_SelectedStyleRoot.Find("FlashTips").GetComponent<Image>();
        m_Image.DOKill();
        m_Image.DOFade(0, 0.2f).SetDelay(0.4f);
    }

    public void ClosePopup()
    {
        // Kills every DOTween tween in the program, not only this popup's, before stopping
        // coroutines and closing.
        DOTween.KillAll();
        PartyDecoaManager.Instance.viewController.DestoryPathPoint();
        StopAllCoroutines();
        Close();
    }
}
