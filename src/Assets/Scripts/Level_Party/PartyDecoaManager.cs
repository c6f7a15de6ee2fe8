/*
 * Coordinates the party stage level. It exposes itself through a static Instance, initializes its
 * UI, view and story controllers and loads the level's dialog. After loading, it shows the scene
 * lock and then a storyboard before play begins. CheckLevelComplete tests five step flags. Once
 * all are set it runs the ending: the UI hides, the screen flashes, and the story controller
 * preloads and then plays its end animation.
 */
using UnityEngine;
using System.Collections;

public class PartyDecoaManager : GamePageManager
{
    public static PartyDecoaManager Instance;

    [Space]
    public PartyDecoaUIController uiController;
    public PartyDecoaViewController viewController;
    public PartyDecoaStoryController storyController;

    void Awake()
    {
        // The last instance to wake is the one other scripts reach through Instance.
        Instance = this;
    }

    protected override void Init()
    {
        uiController.Init();
        viewController.Init();
        storyController.Init();

        DialogManager.GetInstance().InitDialog("dialog/Dialog_Level_Party.xml");
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule("comb1.0_noncore_stage_decoration");

        // The storyboard appears only in the scene lock's callback, and play starts only when the
        // storyboard closes.
        ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_PATRY], () =>
        {
            StoryBoardPopup.ShowStoyBoardWithText("Level_Party/storyboard.png", "The spotlight is on, the audience is clapping. It’s time to rock the stage!", "StoryBoard/lv4story", 5).onCloseEvent.AddListener(() =>
            {
                viewController.StartGame();
                uiController.ShowTopButton();
            });
        });
    }

    //解锁贴纸和地板
    protected override void OnUnlockContents()
    {
        uiController.UnlockToolsAndDecoras();
    }

    //解锁地点
    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }

    //检查是否都完成，完成则播放过关动画
    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        // The progress animation plays unless disabled. The method returns true, after starting
        // the ending story, only when all five steps are done.
        if (showChangeAnim)
        {
            uiController.ShowProgressChangeAnim();
        }

        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            StartCoroutine(StartStory());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs the same hide sequence as StartStory but hands off to the view controller's own
    /// animation.
    /// </summary>
    IEnumerator ShowAnim()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2);

        uiController.HideBtns();
        uiController.HideFirstBar();
        uiController.HideSecondBar(false);

        yield return new WaitForSeconds(2);
        BlockLayer.Remove();

        viewController.StartCoroutine(viewController.ShowAnim());
    }

    public IEnumerator ShowLevelComplete()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1);

        // The map unlock only moves up to 5, never down, while the completion count is saved on
        // every call.
        if (UnlockManager.instance.GetUnlockMapLevel() < 5)
        {
            BasePageManager.sharedData["UnlockedMap"] = 5;
            UnlockManager.instance.SetMapLevel(5);
        }
        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1f, 0f);
        levelfinishParticle.Play();
        yield return new WaitForSeconds(2);
        BlockLayer.Remove();

        BasePopUp.Show<PresentPopupController>("PresentPopup");
    }

    void OnDisable()
    {
    }

    public IEnumerator StartStory()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);

        uiController.HideBtns();
        uiController.HideFirstBar();
        uiController.HideSecondBar();

        yield return new WaitForSeconds(2);
        StartCoroutine(uiController.FlashWhiteScreen());

        storyController.gameObject.SetActive(true);
        // The second decoration is hidden while the story controller takes over.
        viewController.m_Decorate2.gameObject.SetActive(false);

        //预加载
        storyController.OnPreloaded += () =>
        {
            BlockLayer.Remove();
            storyController.StartCoroutine(storyController.StartLevelEndAnim());
        };

        // Preloading starts only after the completion handler is attached, so its completion is
        // not missed.
        storyController.StartPreLoad();
    }
}
