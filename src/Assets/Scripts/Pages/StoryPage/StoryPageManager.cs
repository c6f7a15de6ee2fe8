/*
 * Plays a three-page intro story and then loads MapPage. Each page plays its Animator with music,
 * timed captions through ShowTextInfo, and a pulsing skip button. m_Step records the page reached,
 * so each page's coroutine body runs only once whether a timer or a skip reaches it. Page textures
 * are swapped in at PreLoadComplete; Init caches the originals and OnDisable puts them back.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class StoryPageManager : GamePageManager {
    [Space]
    public Transform gameView;
    public Text txtInfo;
    public RawImage txtTop;
    
    public Animator page1;
    public Animator page2;
    public Animator page3;

    public Image m_Mask;
    public Image btnSkip;

    public SpriteRenderer m_Bg;

    [Space]
    public Material m_Page1AnimationMat;
    private Texture m_CachedPage1AnimationTex;
    public Material m_Page2AnimationMat;
    private Texture m_CachedPage2AnimationTex;
    public Material m_Page3AnimationMat;
    private Texture m_CachedPage3AnimationTex;

    public Text m_TextInfo;

    void Awake()
    {
        m_TextInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Caches the original page textures before PreLoadComplete replaces them. The skip button
    /// starts at zero scale until the first page shows it.
    /// </summary>
    protected override void Init()
    {
        m_CachedPage1AnimationTex = m_Page1AnimationMat.mainTexture;
        m_CachedPage2AnimationTex = m_Page2AnimationMat.mainTexture;
        m_CachedPage3AnimationTex = m_Page3AnimationMat.mainTexture;

        
        btnSkip.transform.localScale = Vector3.zero;
    }
    
    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_noncore_storypicture", false);

        StartCoroutine(ShowPage1());
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();

        m_Page1AnimationMat.mainTexture = BasePageManager.loadedTexture2D["StoryPage/Page1.png"];
        m_Page2AnimationMat.mainTexture = BasePageManager.loadedTexture2D["StoryPage/Page2.png"];
        m_Page3AnimationMat.mainTexture = BasePageManager.loadedTexture2D["StoryPage/Page3.png"];
        m_Bg.sprite = BasePageManager.loadedSprite["StoryPage/Bg1.jpg"];
    }

    /// <summary>
    /// Takes the values 1, 2 and 3. ShowPage2 and ShowPage3 do nothing if this step or a later one
    /// has already been reached.
    /// </summary>
    int m_Step = 1;
    /// <summary>
    /// Timeline: the mask fades out over 0.2 s, there is a 0.5 s wait, then two 6 s captions, so
    /// page 2 starts about 12.5 s in.
    /// </summary>
    IEnumerator ShowPage1()
    {
        m_Step = 1;

        m_Mask.gameObject.SetActive(true);
        m_Mask.DOFade(0f, 0.2f).OnComplete(() =>
        {
            m_Mask.gameObject.SetActive(false);
        });

        page1.transform.localScale = Vector3.one;
        page1.Play("newAnimation");
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlayMusic("Story/story1", 1f, false, false);
        StartCoroutine(ShowTextInfo("10-year-old nerdy girl Hannah accidentally got magical powers from a magical meteor shower.", 6f));
        ShowSkip();
        yield return new WaitForSeconds(6f);
        StartCoroutine(ShowTextInfo("She can turn into a beautiful 16-year-old girl named Vanessa at her wish!", 6f));
        yield return new WaitForSeconds(6f);

        StartCoroutine(ShowPage2());
    }

    /// <summary>
    /// The skip button ignores taps until its 0.5 s pop-in completes. It then pulses from 1 to 1.2
    /// and back every 1.5 s without end. DOKill first stops the previous page's pulse.
    /// </summary>
    void ShowSkip()
    {
        btnSkip.gameObject.SetActive(true);
        btnSkip.transform.DOKill(false);
        btnSkip.raycastTarget = false;
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            btnSkip.transform.DOScale(1.2f, 1.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            btnSkip.raycastTarget = true;
        });
    }

    void HideSkipAndText()
    {
        btnSkip.transform.DOKill(false);
        btnSkip.transform.localScale = Vector3.zero;
        btnSkip.gameObject.SetActive(false);

        txtTop.gameObject.SetActive(false);
    }

    IEnumerator ShowPage2()
    {
        if(m_Step < 2)
        {
            m_Step = 2;

            m_Bg.sprite = BasePageManager.loadedSprite["StoryPage/Bg2.jpg"];

            AudioManager.Instance.StopMusicByPath("Story/story1");

            HideSkipAndText();
            page2.transform.localScale = Vector3.one;
            page2.Play("newAnimation");
            // Unity's null check skips an object that has already been destroyed.
            if (page1)
            {
                GameObject.DestroyImmediate(page1.gameObject);
            }

            AudioManager.Instance.PlayMusic("Story/story2", 1f, false, false);
            StartCoroutine(ShowTextInfo("Hannah always had a big dream to be a superstar! Her first time out as Vanessa caught sight of a famous talent scout from the national top reality show TEEN IDOL.", 9f));
            ShowSkip();
            yield return new WaitForSeconds(9f);
            StartCoroutine(ShowPage3());
        }
    }

    IEnumerator ShowPage3()
    {
        if (m_Step < 3)
        {
            m_Step = 3;

            m_Bg.sprite = BasePageManager.loadedSprite["StoryPage/Bg3.jpg"];

            AudioManager.Instance.StopMusicByPath("Story/story2");


            HideSkipAndText();
            page3.transform.localScale = Vector3.one;
            page3.Play("animation");

            if (page2)
            {
                GameObject.DestroyImmediate(page2.gameObject);
            }

            // The page lasts 10.5 s plus 6 s of captions before the fade to the closing line.
            StartCoroutine(ShowTextInfo("Hannah decided to go to the show, but a heavy rain stopped her. When she was all wet, a boy came with an umbrella to save her day. It was Jeremy, Hannah's secret crush.", 10.5f));
            AudioManager.Instance.PlayMusic("Story/story3", 1f, false, false);
            ShowSkip();
            yield return new WaitForSeconds(10.5f);
            StartCoroutine(ShowTextInfo("Of course Jeremy didn't recognize that the gorgeous Vanessa was really the nerdy girl Hannah.", 6f));
            yield return new WaitForSeconds(6f);
            AudioManager.Instance.StopMusicByPath("Story/story3");

            m_Mask.gameObject.SetActive(true);
            txtInfo.gameObject.SetActive(true);
            m_Mask.DOFade(1f, 0.2f);

            // The mask has finished its 0.2 s fade before the typed line starts.
            yield return new WaitForSeconds(0.9f);
            
            AudioManager.Instance.PlayMusic("Story/story4", 1f, false, false);
            AudioManager.Instance.PlayMusic("UI/Type", 1f, true, true);
            // Typing starts after a 0.4 s delay and lasts 3.4 s, finishing at 3.8 s. The looping
            // type sound stops on completion, just before the 4 s wait ends and MapPage loads.
            txtInfo.DOText(@"Something intriguing must have happened on that day...", 3.4f, false, ScrambleMode.None, null).SetDelay(0.4f).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByPath("UI/Type");
            }); ;
            yield return new WaitForSeconds(4f);

            Loading.Create("MapPage", 0f);
        }
        
    }

    /// <summary>
    /// Turning off raycasts blocks repeat taps during the 0.6 s delay, so only one Skip is queued.
    /// ShowSkip turns them back on for the next page.
    /// </summary>
    public void OnClickSkip()
    {
        btnSkip.raycastTarget = false;
        Invoke("Skip", 0.6f);
    }

    /// <summary>
    /// StopAllCoroutines ends the running page timeline and its caption coroutines before the next
    /// page starts. At step 3, every story track and the type loop is stopped before loading
    /// MapPage.
    /// </summary>
    void Skip()
    {
        if(m_Step == 1)
        {
            StopAllCoroutines();
            StartCoroutine(ShowPage2());
        }
        else if(m_Step == 2)
        {
            StopAllCoroutines();
            StartCoroutine(ShowPage3());
        }
        else
        {
            AudioManager.Instance.StopMusicByPath("Story/story1");
            AudioManager.Instance.StopMusicByPath("Story/story2");
            AudioManager.Instance.StopMusicByPath("Story/story3");
            AudioManager.Instance.StopMusicByPath("Story/story4");
            AudioManager.Instance.StopMusicByPath("UI/Type");

            Loading.Create("MapPage", 0f);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnDisable()
    {
        if (m_CachedPage1AnimationTex && m_Page1AnimationMat)
            m_Page1AnimationMat.mainTexture = m_CachedPage1AnimationTex;
        if (m_CachedPage2AnimationTex && m_Page2AnimationMat)
            m_Page2AnimationMat.mainTexture = m_CachedPage2AnimationTex;
        if (m_CachedPage3AnimationTex && m_Page3AnimationMat)
            m_Page3AnimationMat.mainTexture = m_CachedPage3AnimationTex;
    }

    /// <summary>
    /// When both the RawImage and the loaded texture exist, the image's previous texture is
    /// destroyed and replaced by the clamped new one, and the callback receives it. Otherwise the
    /// callback receives null.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage sr, Action<Texture2D> callBack = null)
    {
        ResManager.Instance.LoadTexture2DFromStreamingAsset(url, (Texture2D t) => { 
            if(sr && t)
            {
                if(sr.texture)
                {
                    DestroyImmediate(sr.texture, false);
                }
                t.wrapMode = TextureWrapMode.Clamp;
                sr.texture = t;
                t.name = url;
                if(callBack != null)
                    callBack(t);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }, false, true);

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Shows a caption for the given number of seconds, then clears and hides it.
    /// </summary>
    public IEnumerator ShowTextInfo(string text, float duration)
    {
        m_TextInfo.gameObject.SetActive(true);
        m_TextInfo.text = text;
        yield return new WaitForSeconds(duration);
        m_TextInfo.text = string.Empty;
        m_TextInfo.gameObject.SetActive(false);
    }
}
