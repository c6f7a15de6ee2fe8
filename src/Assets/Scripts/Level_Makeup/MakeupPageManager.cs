/*
 * Drives the makeup level. `Awake` publishes the static `Instance`. After loading it enters the
 * module and shows the scene lock, then a storyboard whose close calls `StartMakeup`.
 * `StartMakeup` removes the story view, blocks input, starts the music, activates the game view
 * and subscribes to its preload event before starting the preload; that event lifts the block and
 * shows the game and UI. `CheckLevelComplete` tests five step flags and, once all are set, runs a
 * timed completion sequence ending in the present popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class MakeupPageManager : GamePageManager {

    /// <summary>
    /// Set in `Awake`. Popups and the story view reach the game view and `StartMakeup` through it.
    /// </summary>
    public static MakeupPageManager Instance;

    //预设
    [Space]
    public MakeupUIController uiController;
    public MakeupGameViewController gameViewController;
    public MakeupStoryViewController storyViewController;

    public ParticleSystem ringParticle;

    void Awake () {
        Instance = this;
    }

    protected override void Init () {
        gameViewController.Init ();
    }

    protected override void OnLoadingRemoved () {
        ModuleManager.Instance.EnterModule ("comb1.0_core_makeup", false);

        // 显示面板
        ShowSceneLock (UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_MAKEUP], () => {
            StoryBoardPopup.ShowStoyBoardWithText ("Level_Makeup/storyboard.png",
                                                   "Makeup time! Give Vanessa a fantastic makeover for the performance!",
                                          "StoryBoard/lv2story",
                                          6f).onCloseEvent.AddListener (() => {
                                              StartMakeup ();
                                          });
        });
    }

    // 开启游戏
    public void StartMakeup () {
        // Both the story's ring path and its skip button call this, and each destroys the story
        // view it came from.
        Destroy (storyViewController.gameObject);

        //背景音乐
        BlockLayer.Show ("BlockLayer2");

        AudioManager.Instance.PlayBgMusic (gameViewController.bgm, loop: true);

        //显示游戏场景
        gameViewController.gameObject.SetActive (true);

        // The handler is subscribed before `StartPreLoad` is called, and the block layer shown
        // above stays until it runs. Because `+=` is used, every call to `StartMakeup` adds
        // another handler.
        gameViewController.OnPreloaded += () => {

            //屏蔽层
            BlockLayer.Remove ();

            //显示游戏
            gameViewController.Showbella ();

            //显示元素
            uiController.StartCoroutine (uiController.ShowUI ());


            // 跟艾拉对话
            if (RingPopupController.Instance) {
                RingPopupController.Instance.ShowOnElla ();
            }
        };
        gameViewController.StartPreLoad ();
    }

    void Make () {

    }

    protected override void OnUnlockContents () {
        uiController.UnlockToolsAndDecoras ();
    }

    protected override void OnUnlockLevels () {
        uiController.UnlockLevels ();
    }

    /// <summary>
    /// Returns true only when all five step flags are set, and starts the completion coroutine
    /// then. Pass `false` to skip the progress animation.
    /// </summary>
    public bool CheckLevelComplete (bool showChangeAnim = true) {
        if (showChangeAnim) {
            uiController.ShowProgressChangeAnim ();
        }

        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5) {
            StartCoroutine (ShowLevelComplete ());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Input stays blocked for about 3 s: a 1 s wait, then the map is raised to 3 only if it is
    /// lower. The completion count is saved and particles play, then a 2 s wait before unblocking
    /// and showing the present popup.
    /// </summary>
    IEnumerator ShowLevelComplete () {
        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds (1f);

        // 改变火车地图
        if (UnlockManager.instance.GetUnlockMapLevel () < 3) {
            BasePageManager.sharedData["UnlockedMap"] = 3;
            UnlockManager.instance.SetMapLevel (3);
        }

        //统计
        UnlockManager.instance.SaveLvCompleteCount ();

        //粒子效果
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        levelfinishParticle.Play ();

        //稍等一会，服饰也会有动画效果
        yield return new WaitForSeconds (2f);

        BlockLayer.Remove ();

        //出现弹窗
        BasePopUp.Show<PresentPopupController> ("PresentPopup");
    }

}
