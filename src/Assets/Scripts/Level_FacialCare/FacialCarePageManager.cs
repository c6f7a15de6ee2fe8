/*
 * Runs the facial care level page, from intro to level completion. When loading ends it enters a
 * module and shows the scene lock. The lock's callback opens a storyboard popup, and closing that
 * popup reveals the main role and starts the UI. Progress checks test five inherited step flags;
 * once all are set, a completion coroutine plays effects, raises the unlocked map level to at
 * least 4 and opens a present popup. StartStory replaces the view with the story controller and
 * waits for its preload before starting the cutscene. BlockLayer is shown around each timed
 * sequence and removed when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class FacialCarePageManager : GamePageManager
{
    /// <summary>
    /// Set in Awake to the most recent instance. The story controller reaches this manager only
    /// through this field when its cutscene ends or is skipped.
    /// </summary>
    public static FacialCarePageManager Instance;

    void Awake()
    {
        Instance = this;
    }

    [Space]
    public FacialCarePageUIController uiController;
    public FacialCarePageViewController viewController;
    public FacialCarePageStoryController storyController;

    public RectTransform nextStory;

    protected override void Init()
    {
        uiController.Init();
        viewController.Init();
    }

    /// <summary>
    /// The callbacks are nested, so each stage starts only after the one before it closes: first
    /// the scene lock, then the storyboard, then the main role and the UI.
    /// </summary>
    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_noncore_stage_release", false);

        ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_FACIALCARE], () =>
        {
            StoryBoardPopup.ShowStoyBoardWithText("Level_FacialCare/storyboard.png", "Help this nervous girl to calm down before the show!", "StoryBoard/lv3story", 5f).onCloseEvent.AddListener(() =>
            {
                viewController.ShowMainRole();
                uiController.StartCoroutine(uiController.ShowUI());
            });
        });
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    /// <summary>
    /// The progress animation plays on every call when requested, even if the level is not yet
    /// complete; passing false updates without it.
    /// </summary>
    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        if (showChangeAnim)
            uiController.ShowProgressChangeAnim();

        // All five flags must be true; if STEP_5 is still false, this returns false and no
        // completion sequence starts.
        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            StartCoroutine(ShowLevelComplete());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps input blocked for 2 seconds with the buttons and first bar hidden, then starts the
    /// knock sound and the story music before handing over to StartStory.
    /// </summary>
    IEnumerator ShowAnim()
    {
        BlockLayer.Show("BlockLayer2");

        uiController.HideBtns();
        uiController.HideFirstBar();

        yield return new WaitForSeconds(2f);

        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/Knocking_01");

        AudioManager.Instance.PlayBgMusic(storyController.bgm);

        BlockLayer.Remove();

        StartStory();
    }

    public IEnumerator ShowLevelComplete()
    {
        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(1f);

        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");

        levelfinishParticle.Play();

        // This only ever raises the map level: at 4 or higher nothing changes. Shared data and
        // UnlockManager are both set so the two agree.
        if (UnlockManager.instance.GetUnlockMapLevel() < 4)
        {
            BasePageManager.sharedData["UnlockedMap"] = 4;
            UnlockManager.instance.SetMapLevel(4);
        }

        yield return new WaitForSeconds(2f);

        BlockLayer.Remove();

        // Opened after the block layer is removed so the popup can receive input.
        PresentPopupController presentPop = BasePopUp.Show<PresentPopupController>("PresentPopup");
    }

    /// <summary>
    /// Each line is typed over a set duration with a looping type sound that OnComplete stops. The
    /// wait after each line is longer than its typing time (1.9s of typing inside a 3s wait), so
    /// the text finishes before it is cleared. The sequence ends by loading MapPage.
    /// </summary>
    IEnumerator ShowNextStory()
    {
        nextStory.gameObject.SetActive(true);

        nextStory.SetAsLastSibling();

        yield return nextStory.Find("Bg").GetComponent<Image>().DOFade(1f, .5f).WaitForCompletion();

        Text text = nextStory.GetComponentInChildren<Text>();

        yield return new WaitForSeconds(.5f);

        AudioManager.Instance.PlayMusic("UI/Type", loop: true);

        text.DOText("Next on Secret High School.", 1.9f).OnComplete(()=> { AudioManager.Instance.StopMusicByPath("UI/Type"); });

        AudioManager.Instance.PlaySoundEffect("Level_Spa/Next1");

        yield return new WaitForSeconds(3f);

        text.text = string.Empty;

        AudioManager.Instance.PlayMusic("UI/Type", loop: true);

        text.DOText("\"Spencer, what are you doing here? You dropped out of school a year ago.\"", 5.1f).OnComplete(() => { AudioManager.Instance.StopMusicByPath("UI/Type"); });

        AudioManager.Instance.PlaySoundEffect("Level_Spa/Next2");

        yield return new WaitForSeconds(6f);

        text.text = string.Empty;

        AudioManager.Instance.PlayMusic("UI/Type", loop: true);
        text.DOText("\"Leave her alone, OK? You hurt her so deep, she will never forgive you.\"", 7.3f).OnComplete(() => { AudioManager.Instance.StopMusicByPath("UI/Type"); });

        AudioManager.Instance.PlaySoundEffect("Level_Spa/Next3");

        yield return new WaitForSeconds(8f);

        text.text = string.Empty;

        AudioManager.Instance.PlayMusic("UI/Type", loop: true);
        text.DOText("\"Believe it or not, I came back not because she become a vampire but I love her. I don't want to hunt you guys.\"", 8.5f).OnComplete(() => { AudioManager.Instance.StopMusicByPath("UI/Type"); });

        AudioManager.Instance.PlaySoundEffect("Level_Spa/Next4");

        yield return new WaitForSeconds(9f);

        text.text = string.Empty;

        AudioManager.Instance.PlayMusic("UI/Type", loop: true);
        text.DOText("More secrets of their love story will be revealed. Stay tuned for your next app!", 4.9f).OnComplete(() => { AudioManager.Instance.StopMusicByPath("UI/Type"); });

        AudioManager.Instance.PlaySoundEffect("Level_Spa/Next5");

        yield return new WaitForSeconds(6);

        Loading.Create("MapPage", 0f);
    }

    void StartStory()
    {
        // The view and the loaded resources are released before the story controller is activated.
        Destroy(viewController.gameObject);

        DestroyLoaded();

        storyController.gameObject.SetActive(true);

        BlockLayer.Show("BlockLayer2");

        // Subscribed before StartPreLoad, so a preload that completes during that call still fires
        // the handler. Because += adds a handler, each StartStory call adds one more.
        storyController.OnPreloaded += () =>
        {
            BlockLayer.Remove();

            storyController.StartCoroutine(storyController.ShowAnim());
        };

        storyController.StartPreLoad();
    }
}
