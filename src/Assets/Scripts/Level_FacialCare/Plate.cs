/*
 * Handles a mask dropped onto the plate. The first drop sets STEP_4, plays the full-screen
 * particle and checks level completion. Every drop runs TronMask, which shrinks the mask onto the
 * plate, hides the plate, flies the mask off, resets its drag state, shows the first bar and zooms
 * out. The whole animation runs under the "BlockLayer2" block layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Plate : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnMaskHover(GameObject obj)
    {
        // The STEP_4 flag keeps the reward effects and completion check to one run.
        if (!FacialCarePageManager.Instance.STEP_4)
        {
            FacialCarePageManager.Instance.STEP_4 = true;
            FacialCarePageManager.Instance.quanpingParticle.Play();
            FacialCarePageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }

        StartCoroutine(TronMask(obj));
    }

    public IEnumerator TronMask(GameObject obj)
    {
        BlockLayer.Show("BlockLayer2");
        SpriteDrag sd = obj.GetComponent<SpriteDrag>();
        sd.enabled = false;
        // X, Y and scale run as separate linear 0.4s tweens so they finish together.
        obj.transform.DOLocalMoveX(0.18f, 0.4f).SetEase(Ease.Linear);
        obj.transform.DOLocalMoveY(-3.4f, 0.4f).SetEase(Ease.Linear);
        obj.transform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.4f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.8f);
        FacialCarePageManager.Instance.viewController.HidePlate(true);
        // The OutBack slide would take 0.4s, but DOKill after 0.3s stops it early, before the mask
        // is reset.
        obj.transform.DOLocalMoveX(7.15f, 0.4f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.3f);
        obj.transform.DOKill();
        AudioManager.Instance.PlaySoundEffect("Level_FacialCare/flawlessskin");
        sd.enabled = false;
        // The mask returns to its start before its default position is recorded and it is
        // deactivated.
        sd.BackPosition();
        sd.SetDefaultPosition();
        obj.SetActive(false);
        FacialCarePageManager.Instance.uiController.ShowFirstBar();
        FacialCarePageManager.Instance.viewController.ZoomOut();
        BlockLayer.Remove(0);
        
    }
}
