/*
 * Shows a checklist popup on an open-book background with up to five step marks. Start shrinks
 * every assigned step image to zero scale and appends the book sprite to the preload list before
 * the base start runs; OnStart then puts that loaded sprite on bg. OnShow pops in each step whose
 * flag on the game page is set, playing a pencil sound and staggering it by how many steps were
 * already shown.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CheckListPopup : BasePopUp
{
    public Image bg;

    [Header("完成")]
    public Image step1;
    public Image step2;
    public Image step3;
    public Image step4;
    public Image step5;

    protected override IEnumerator Start()
    {
        if (step1) step1.transform.localScale = Vector3.zero;
        if (step2) step2.transform.localScale = Vector3.zero;
        if (step3) step3.transform.localScale = Vector3.zero;
        if (step4) step4.transform.localScale = Vector3.zero;
        if (step5) step5.transform.localScale = Vector3.zero;

        // Arrays cannot grow, so the existing preload entries are copied into a list, the book
        // sprite is added, and the array is replaced.
        List<BasePageManager.Asset> tmpAssets = new List<BasePageManager.Asset>(preLoadTextures);
        BasePageManager.Asset openBookImg = new BasePageManager.Asset();
        openBookImg.path = "comm/openBook.png";
        openBookImg.type = BasePageManager.AssetType.Sprite;
        openBookImg.meshType = SpriteMeshType.FullRect;
        openBookImg.pivot = Vector2.one * 0.5f;
        tmpAssets.Add(openBookImg);
        preLoadTextures = tmpAssets.ToArray();
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The key is the same path string added to the preload list in Start.
        bg.sprite = loadedSprite["comm/openBook.png"];
    }

    protected override void OnShow()
    {
        base.OnShow();
        int index = 0;
        float dur = 0.25f;
        float delay = 0.15f;
        if (GamePageManager.gamePageInstance.STEP_1)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil");
            step1.transform.DOScale(1, dur).SetEase(Ease.OutBack);
            index++;
        }

        if (GamePageManager.gamePageInstance.STEP_2)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay * index);
            // The delay counts only steps actually shown: with steps 1 and 3 set, step 3 waits
            // 0.15 × 1 = 0.15 s, not 0.30 s.
            step2.transform.DOScale(1, dur).SetEase(Ease.OutBack).SetDelay(delay * index);
            index++;
        }

        if (GamePageManager.gamePageInstance.STEP_3)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay * index);
            step3.transform.DOScale(1, dur).SetEase(Ease.OutBack).SetDelay(delay * index);
            index++;
        }

        if (GamePageManager.gamePageInstance.STEP_4)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay * index);
            step4.transform.DOScale(1, dur).SetEase(Ease.OutBack).SetDelay(delay * index);
            index++;
        }

        if (GamePageManager.gamePageInstance.STEP_5)
        {
            AudioManager.Instance.PlaySoundEffect("UI/pencil", 1, delay * index);
            step5.transform.DOScale(1, dur).SetEase(Ease.OutBack).SetDelay(delay * index);
        }
    }
}
