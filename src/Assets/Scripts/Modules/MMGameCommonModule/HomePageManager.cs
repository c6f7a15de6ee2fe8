/*
 * Runs the home page. It caches the original textures of three shared animation materials, hides
 * the play and arrow buttons, and fills buttons and materials with preloaded textures. Once the
 * loading screen is gone it enters the home module and runs the intro, in which the logo appears,
 * music starts and the buttons pop in. Button handlers start the story page, confirm a progress
 * reset, open the rating popup or the privacy link, and Escape asks to quit; OnDisable puts the
 * cached textures back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class HomePageManager : GamePageManager
{
    public static HomePageManager Instance;

	public Animator logoAnimator;
    public RawImage btnPrivacy;
    public RawImage btnReset;

    public RawImage btnRateUs;

    public RawImage btnPlay;
    public RawImage btnArrow;

    public RawImage btnStore;

    [Space]
    public Material m_LogoAnimationMat;
    public Material m_StartAnimationMat1;
    public Material m_StartAnimationMat2;

    public SpriteRenderer bg;
    public string privacyUrl;

    Texture m_CachedLogoTex;
    Texture m_CachedStartAnimationTex1;
    Texture m_CachedStartAnimationTex2;
    public static bool s_IsFirstEnter = true;
    #region unity lifecycle
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Buttons start at zero scale, with the arrow turned 90 degrees and the play button's touch
    /// scaling off, so nothing reacts before ShowAnim reveals them.
    /// </summary>
    protected override void Init()
	{
        m_CachedLogoTex = m_LogoAnimationMat.mainTexture;
        m_CachedStartAnimationTex1 = m_StartAnimationMat1.mainTexture;
        m_CachedStartAnimationTex2 = m_StartAnimationMat2.mainTexture;
        btnPlay.transform.localScale = Vector3.zero;
        btnArrow.transform.localScale = Vector3.zero;
        btnArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
        btnPlay.GetComponent<UITouchScale>().enabled = false;
	}
	#endregion
    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        btnPrivacy.texture = BasePageManager.loadedTexture2D["HomePage/PRIVACY_POLICY.png"];
        btnReset.texture = BasePageManager.loadedTexture2D["HomePage/RESET.png"];
        btnRateUs.texture = BasePageManager.loadedTexture2D["HomePage/RATEUS2.png"];
        btnPlay.texture = BasePageManager.loadedTexture2D["HomePage/play2.png"];
        btnArrow.texture = BasePageManager.loadedTexture2D["HomePage/play3.png"];
        m_StartAnimationMat1.mainTexture = BasePageManager.loadedTexture2D["HomePage/StartAnimation1.png"];
        m_StartAnimationMat2.mainTexture = BasePageManager.loadedTexture2D["HomePage/StartAnimation2.png"];
        m_LogoAnimationMat.mainTexture = BasePageManager.loadedTexture2D["HomePage/LogoAnimation.png"];

    }
    protected override void OnLoadingRemoved()
    {
        // The flag passed to EnterModule is true unless ads were removed by purchase.
        ModuleManager.Instance.EnterModule("comb1.0_home", !PluginManager.Instance.IsAdRemovedByIAP);

        StartCoroutine(ShowAnim());

        s_IsFirstEnter = false;
    }

    IEnumerator ShowAnim()
    {
        logoAnimator.Play("appear");
        yield return new WaitForSeconds(1.0f);
        AudioManager.Instance.PlayMusic("Home/logo0020", 1f, false, true);
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(2.0f);


        // The play button grows to full size over 0.5 seconds and the coroutine waits for that
        // tween. The arrow then scales up and rotates back to upright together over 0.4 seconds,
        // and only after that is touch scaling enabled.
        yield return btnPlay.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
        btnArrow.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        btnArrow.transform.DOLocalRotate(Vector3.zero, 0.4f).SetEase(Ease.OutBack);

        btnPlay.GetComponent<UITouchScale>().enabled = true;
        yield return new WaitForSeconds(1f);
    }
    public void OnClickPlay()
    {
        AudioManager.Instance.PlaySoundEffect("Home/femaleplaybutton", 1f, 0);
        AudioManager.Instance.PlaySoundEffect("UI/button_close", 1f, 0);
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        Loading.Create("StoryPage", 1.2f);
    }

    public void OnClickReset()
    {
        ConfirmPopUpController alert = ConfirmPopUpController.CreateAlert();
        alert.txtInfo.fontSize += 5;
        // Only a confirmed answer resets; ResetMapLevel sets the unlocked and current level back
        // to 1 and leaves purchases untouched.
        alert.Show("Reset all progress?", (bool obj) => {
            if (obj)
            {
                UnlockManager.instance.ResetMapLevel();
            }
        });
    }

    public void OnClickRateus()
    {
        BasePopUp.Show<RateUsPopUpAuto>("RateUsPopUpAuto", null);
    }

    public void OnClickPrivacy()
    {       
        Application.OpenURL(privacyUrl);
    }

    /// <summary>
    /// The materials are shared, so the loaded textures are swapped back for the cached originals;
    /// each pair is checked first in case either was never set or is gone.
    /// </summary>
    void OnDisable()
    {
        if (m_CachedStartAnimationTex1 && m_StartAnimationMat1)
        {
            m_StartAnimationMat1.mainTexture = m_CachedStartAnimationTex1;
        }

        if (m_CachedStartAnimationTex2 && m_StartAnimationMat2)
        {
            m_StartAnimationMat2.mainTexture = m_CachedStartAnimationTex2;
        }
        if (m_CachedLogoTex && m_LogoAnimationMat)
        {
            m_LogoAnimationMat.mainTexture = m_CachedLogoTex;
        }
    }
    void Update()
    {
        // The quit prompt opens only when no loading screen and no confirm popup are up, so
        // repeated Escape presses do not stack dialogs.
        if (Loading.current == null && Input.GetKeyDown(KeyCode.Escape) && ConfirmPopUpController.instance == null)
        {
            ConfirmPopUpController confirm = ConfirmPopUpController.CreateAlert();
            confirm.Show("Are you sure you want to quit this game?", (bool result) => {
                if (result)
                {
                    PluginManager.Instance.QuitGame();
                }
            });
        }
    }
}
