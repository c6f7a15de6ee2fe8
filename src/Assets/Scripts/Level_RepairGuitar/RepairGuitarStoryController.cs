/*
 * Runs the guitar-repair level's story scenes: an opening cutscene that plays a timed dialog
 * script and then hands control to gameplay, and a closing cutscene that plays dialog and switches
 * music before showing level completion. Each cutscene coroutine reveals a skip button and records
 * an action code, and OnClickSkip reads that code to pick its branch. StartGame turns on the
 * gameplay view and turns off this story object. The background sprite is read from the page
 * manager's preloaded sprite cache, so that sprite must be loaded before PreLoadComplete or Init
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RepairGuitarStoryController : BaseView
{
    public SpriteRenderer m_Bg;
    public Animator m_BeginAnimator;
    public TalkUIController talkUIController;
    public AudioClip m_Bgm;
    public AudioClip m_ChangeBgm;
    public Transform btnSkip;

    /// <summary>
    /// Skip branch selector: ShowBeginAnim sets 0, which makes a skip jump to gameplay. ShowEndAnim
    /// sets 1, and any non-zero value jumps straight to level completion.
    /// </summary>
    private int m_ClickSkipAction;

    private void Awake()
    {
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
        m_Bg.sprite = BasePageManager.loadedSprite["Level_RepairGuitar/bg.jpg"];
    }

    public void Init()
    {
        m_Bg.sprite = BasePageManager.loadedSprite["Level_RepairGuitar/bg.jpg"];
    }

    public void StartGame()
    {
        // The flash and ShowUI1 coroutines run on uiController rather than on this component, so
        // turning off this story object two lines below does not stop them.
        RepairGuitarPageManager.Instance.uiController.StartCoroutine(RepairGuitarPageManager.Instance.uiController.FlashWhiteScreen(0, 1));
        RepairGuitarPageManager.Instance.viewController.gameObject.SetActive(true);
        RepairGuitarPageManager.Instance.storyController.gameObject.SetActive(false);
        RepairGuitarPageManager.Instance.uiController.StartCoroutine(RepairGuitarPageManager.Instance.uiController.ShowUI1());
        AudioManager.Instance.PlaySoundEffect("Level_RepairGuitar/vanessa4", 1, 1);
        AudioManager.Instance.PlayBgMusic(RepairGuitarPageManager.Instance.bgMusic, true);
    }



    public IEnumerator ShowBeginAnim()
    {
        RepairGuitarPageManager.Instance.uiController.StartCoroutine(RepairGuitarPageManager.Instance.uiController.FlashWhiteScreen(0, 2));
        // Waiting one frame lets the flash start before the animator object appears.
        yield return new WaitForEndOfFrame();

        m_BeginAnimator.gameObject.SetActive(true);
        m_BeginAnimator.transform.localScale = Vector3.one;
        m_BeginAnimator.Play("newAnimation");

        yield return new WaitForSeconds(0.2f);
        // Dialog script timing: the waits add up to about 47.7 s from here to StartGame (0.2 + 5.5
        // + 4.5 + 3.5 + 5 + 5.5 + 5 + 4.5 + 0.5 + 2 + 1.5 + 6 + 4).
        ShowSkipButton(0);

        DialogManager.GetInstance().SetActive(true);
        DialogManager.GetInstance().ShowDialog(0);
        yield return new WaitForSeconds(5.5f);
        DialogManager.GetInstance().ChangeText(1);
        yield return new WaitForSeconds(4.5f);
        DialogManager.GetInstance().ChangeText(2);
        yield return new WaitForSeconds(3.5f);
        DialogManager.GetInstance().ShowDialog(3);
        yield return new WaitForSeconds(5);
        DialogManager.GetInstance().ShowDialog(4);
        yield return new WaitForSeconds(5.5f);
        DialogManager.GetInstance().ChangeText(5);
        yield return new WaitForSeconds(5);
        DialogManager.GetInstance().ChangeText(6);
        yield return new WaitForSeconds(4.5f);
        AudioManager.Instance.PlaySoundEffect("Level_RepairGuitar/Genie Magic", 1, 0);
        yield return new WaitForSeconds(0.5f);
        DialogManager.GetInstance().ShowDialog(7);
        yield return new WaitForSeconds(2f);
        AudioManager.Instance.PlaySoundEffect("Level_RepairGuitar/falldown", 1, 0);
        DialogManager.GetInstance().ShowDialog(8);
        yield return new WaitForSeconds(1.5f);
        DialogManager.GetInstance().ShowDialog(9);
        yield return new WaitForSeconds(6);
        DialogManager.GetInstance().ChangeText(10);
        yield return new WaitForSeconds(4);
        // Clicks are blocked while the button shrinks. The raycast target is switched back on
        // before the button is hidden, so it can be clicked the next time ShowSkipButton grows it.
        btnSkip.GetComponent<Graphic>().raycastTarget = false;
        btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(() =>
        {
            btnSkip.GetComponent<Graphic>().raycastTarget = true;
            btnSkip.gameObject.SetActive(false);
        });
        StartGame();
    }

    public IEnumerator ShowEndAnim()
    {
        AudioManager.Instance.StopAllMusic();
        AudioManager.Instance.PlayBgMusic(m_Bgm, true);
        RepairGuitarPageManager.Instance.uiController.StartCoroutine(RepairGuitarPageManager.Instance.uiController.FlashWhiteScreen(0, 1));
        yield return new WaitForEndOfFrame();

        m_BeginAnimator.gameObject.SetActive(true);
        m_BeginAnimator.transform.localScale = Vector3.one;
        m_BeginAnimator.Play("newAnimation");
        yield return new WaitForEndOfFrame();
        // The skip button appears about 2 s into the closing scene. The dialog then runs until the
        // music change at about 37.8 s.
        yield return new WaitForSeconds(2);

        ShowSkipButton(1);
        DialogManager.GetInstance().SetActive(true);
        DialogManager.GetInstance().ShowDialog(3);
        yield return new WaitForSeconds(3f);
        DialogManager.GetInstance().ShowDialog(4);
        yield return new WaitForSeconds(4.3f);
        DialogManager.GetInstance().ShowDialog(5);
        yield return new WaitForSeconds(2.2f);
        DialogManager.GetInstance().ShowDialog(6);
        yield return new WaitForSeconds(4.2f);
        DialogManager.GetInstance().ShowDialog(7);
        yield return new WaitForSeconds(1.5f);
        DialogManager.GetInstance().ShowDialog(8);
        yield return new WaitForSeconds(9.5f);
        DialogManager.GetInstance().ShowDialog(9);
        yield return new WaitForSeconds(2.6f);
        DialogManager.GetInstance().ShowDialog(10);
        yield return new WaitForSeconds(8.5f);

        // The alternate track plays for 15 s, roughly 37.8 s to 52.8 s, and then the main track
        // comes back. Level completion starts at about 64.3 s.
        AudioManager.Instance.StopBgMusic();
        AudioManager.Instance.PlayBgMusic(m_ChangeBgm, true);

        yield return new WaitForSeconds(15);

        AudioManager.Instance.StopBgMusic();
        AudioManager.Instance.PlayBgMusic(m_Bgm, true);

        DialogManager.GetInstance().ShowDialog(11);
        yield return new WaitForSeconds(7.5f);
        DialogManager.GetInstance().ShowDialog(12);
        yield return new WaitForSeconds(4f);
        // Started on the page manager, so completion runs on its component and not on this one.
        RepairGuitarPageManager.Instance.StartCoroutine(RepairGuitarPageManager.Instance.ShowLevelComplete());
    }


    /// <summary>
    /// Grows the button from its current scale to 1 with an overshoot ease. Callers must pass the
    /// action the skip should take.
    /// </summary>
    public  void ShowSkipButton(int action)
    {
        m_ClickSkipAction = action;
        btnSkip.gameObject.SetActive(true);
        btnSkip.DOScale(1, 0.7f).SetEase(Ease.OutBack);
    }
    public  void HideSkipButton()
    {
        // Stops any grow tween still running so it cannot fight the shrink.
        btnSkip.DOKill();
        btnSkip.GetComponent<Graphic>().raycastTarget = false;
        btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(() =>
        {
            btnSkip.GetComponent<Graphic>().raycastTarget = true;
            btnSkip.gameObject.SetActive(false);
        });
    }

    public  void OnClickSkip()
    {
      

        if (m_ClickSkipAction == 0)
        {
            AudioManager.Instance.StopAllMusic();
            // Stops the coroutines on the gameplay view's component before StartGame turns that
            // view on.
            RepairGuitarPageManager.Instance.viewController.StopAllCoroutines();
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
            HideSkipButton();
            // StartGame turns off this story object, which in Unity also stops coroutines running
            // on this component, such as ShowBeginAnim.
            StartGame();
            DialogManager.GetInstance().SetActive(false);
            DialogManager.GetInstance().HideAll();
            return;
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
            // The closing skip is final, so the button is destroyed after it shrinks instead of
            // being hidden for reuse.
            btnSkip.DOKill();
            btnSkip.GetComponent<Graphic>().raycastTarget = false;
            btnSkip.DOScale(0, 0.75f).SetEase(Ease.InBack).OnComplete(() =>
            {
                Destroy(btnSkip.gameObject);
            });
            // Stops ShowEndAnim when it runs on this component, so its later dialog steps and its
            // own ShowLevelComplete call never fire.
            StopAllCoroutines();
            DialogManager.GetInstance().SetActive(false);
            DialogManager.GetInstance().HideAll();
            // A speed of zero freezes the cutscene animation on its current frame behind the
            // completion screen.
            m_BeginAnimator.speed = 0;
            RepairGuitarPageManager.Instance.StartCoroutine(RepairGuitarPageManager.Instance.ShowLevelComplete());
        }

    }


    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }


}
