/*
 * Plays the level's closing cutscene. Once preloading finishes, it gives two materials loaded
 * textures and remembers their originals so OnDisable can restore them. ShowAnim starts the
 * armature animation, shows the skip button and steps through timed dialog images, then waits for
 * the next button. Both that button and OnClickSkip start the page manager's ShowLevelComplete
 * through its static Instance.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class FacialCarePageStoryController : BaseView
{
    public Material storyMat;
    Texture m_storyTex;
    public Animator anim;

    public DragonBones.UnityArmatureComponent m_Anim;

    public TalkUIController talkUIController;

    public AudioClip bgm;

    public Transform btnSkip;

    public Material m_LevelEndAnimMat, m_LevelEndAnimMat2;
    Texture m_CachedLevelEndAnimTex, m_CachedLevelEndAnimTex2;

    void Awake()
    {
    }

    /// <summary>
    /// Both texture keys must already be in loadedTexture2D. The originals are cached first so
    /// OnDisable can put them back.
    /// </summary>
    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();

        m_CachedLevelEndAnimTex = m_LevelEndAnimMat.mainTexture;
        m_LevelEndAnimMat.mainTexture = loadedTexture2D["Level_Spa/sleep.png"];

        m_CachedLevelEndAnimTex2 = m_LevelEndAnimMat2.mainTexture;
        m_LevelEndAnimMat2.mainTexture = loadedTexture2D["Level_Spa/sleep2.png"];
    }

    public IEnumerator ShowAnim()
    {
        m_Anim.animationName = "newAnimation";

        yield return new WaitForEndOfFrame();

        m_Anim.transform.localScale = Vector3.one;

        talkUIController.gameObject.SetActive(true);

        btnSkip.DOScale(1f, .7f).SetEase(Ease.OutBack);

        // Each wait is written as a base time times a factor; for example, 3.0f * 1.6f gives 4.8
        // seconds. The waits add up to about 40.2 seconds before the next button appears.
        yield return new WaitForSeconds(1.0f * 4f);

        talkUIController.ShowRight("dialog/dialogue5_1_1.png", "Level_Spa/lv5dialogue", false);

        yield return new WaitForSeconds(3.0f * 1.6f);

        talkUIController.ShowRight("dialog/dialogue5_1_2.png");

        yield return new WaitForSeconds(2.0f * 1.7f);

        talkUIController.ShowLeft("dialog/dialogue5_2.png", loop: true);

        yield return new WaitForSeconds(2.8f * 2f);

        talkUIController.ShowRight("dialog/dialogue5_3_1.png");

        yield return new WaitForSeconds(2.0f * 2f);

        talkUIController.ShowRight("dialog/dialogue5_3_2.png");

        yield return new WaitForSeconds(2.0f * 2f);

        talkUIController.ShowLeft("dialog/dialogue5_4.png", loop: true);

        yield return new WaitForSeconds(1.0f * 2f);

        talkUIController.ShowRight("dialog/dialogue5_5.png");

        yield return new WaitForSeconds(1.95f * 2f);

        talkUIController.ShowLeft("dialog/dialogue5_6_1.png", loop: true);

        yield return new WaitForSeconds(2.25f * 2f);

        talkUIController.ShowLeft("dialog/dialogue5_6_2.png", loop: true);

        yield return new WaitForSeconds(1.0f * 2f);

        talkUIController.ShowRight("dialog/dialogue5_7.png");

        yield return new WaitForSeconds(1.0f * 2f);

        talkUIController.ShowNextBtn();

        // Assigned after the button is shown and replaces any earlier handler. The skip button may
        // already be destroyed, which the check allows for.
        talkUIController.onNext = () =>
        {
            if (btnSkip)
                Destroy(btnSkip.gameObject);

            talkUIController.Hide();

            FacialCarePageManager.Instance.StartCoroutine(FacialCarePageManager.Instance.ShowLevelComplete());
        };
    }

    /// <summary>
    /// Ends the cutscene at once and starts the same completion as the next button.
    /// </summary>
    public void OnClickSkip()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        // Kills the scale-in tween so it cannot fight the shrink, and stops raycasts so the button
        // cannot be clicked again while it shrinks.
        btnSkip.DOKill();
        btnSkip.GetComponent<UnityEngine.UI.Graphic>().raycastTarget = false;
        btnSkip.DOScale(0f, .75f).SetEase(Ease.InBack).OnComplete(() => { Destroy(btnSkip.gameObject); });

        // Stopping both sets of coroutines halts ShowAnim, so no later dialog line or next-button
        // handler runs after the skip.
        StopAllCoroutines();
        talkUIController.StopAllCoroutines();
        talkUIController.StopSound();
        Destroy(talkUIController.gameObject);
        FacialCarePageManager.Instance.StartCoroutine(FacialCarePageManager.Instance.ShowLevelComplete());

        AudioManager.Instance.StopMusicByPath("Level_Spa/lv5dialogue");
    }

    /// <summary>
    /// Restores a texture only when both its cached original and its material exist. If preloading
    /// never completed, the cache is empty and the materials are left as they are.
    /// </summary>
    private void OnDisable()
    {
        if (m_CachedLevelEndAnimTex && m_LevelEndAnimMat)
        {
            m_LevelEndAnimMat.mainTexture = m_CachedLevelEndAnimTex;
        }

        if (m_CachedLevelEndAnimTex2 && m_LevelEndAnimMat2)
        {
            m_LevelEndAnimMat2.mainTexture = m_CachedLevelEndAnimTex2;
        }
    }
}
