/*
 * Runs an eyelash-application popup. On start it loads the head sprite and the default eyelash. On
 * show it slides the tool in and then loops a hand hint. Each hover of the tool over a target
 * raises the alpha of the target's parent Image. A full target hides its collider, and the fourth
 * full target returns and disables the tool, marks step 5 on the page manager and closes the popup
 * with a level-completion check. ChangeEyelash swaps the eyelash sprite using a suffix of the
 * chosen object's name.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MakeEyelashPopup : BasePopUp
{
	[Space]
	public Transform eyeContainer;
	public RectTransform secondContent;
    public Image head;
    public SpriteRenderer eyelash;
    public Material diamodSpriteMat;
    public RectTransform m_EyelashTool;
    public RectTransform handTip;
    /// <summary>
    /// The one looping hint sequence. It is killed before each rebuild so only one runs at a time.
    /// </summary>
    Sequence m_HandTipQue;
    /// <summary>
    /// Number of targets brought to full alpha. The popup finishes at 4.
    /// </summary>
    int m_EyelashCount;
	void Awake()
	{
        
        
	}
    protected override void OnUnlockContents()
    {
       
    }

    protected override IEnumerator Start()
    {
        return base.Start();
    }
    protected override void OnStart()
	{
		base.OnStart();
        head.sprite = loadedSprite["Level_FacialCare/MakeEyelashPopup/head.png"];
        string spritePath0 = "Level_Makeup/eyeshadowpopup/eyelash/eyelash.png";
        StartCoroutine(LoadSpriteAndReplace(spritePath0, eyelash, null));

        GamePageManager.gamePageInstance.ResetSoundRandCount();



    }
    protected override void OnShow()
    {
        base.OnShow();
        m_EyelashTool.DOAnchorPosX(0, 0.6f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            // The hint starts only once the tool has finished sliding in to x = 0.
            ShowHandTip(new Vector3(8f, -258, 0), new Vector3(8, 248, 0), 1.2f);

        });

    }

    void Update()
	{
	}


    public void ChangeEyelash(GameObject go)
    {
        // Takes the text after the last underscore. For example "Btn_3" gives "3", which loads
        // eyelash_3.png. With no underscore, LastIndexOf returns -1, so the whole name is used.
        var eyelashName = go.name.Substring(go.name.LastIndexOf("_") + 1);
        string spritePath = "Level_Makeup/eyeshadowpopup/eyelash/eyelash_" + eyelashName + ".png";
        StartCoroutine(LoadSpriteAndReplace(spritePath, eyelash, null));
        GamePageManager.gamePageInstance.SetSounds(new string[] { "Common/good_job", "Common/perfect", "Common/great", "Common/sparkling" });
        GamePageManager.gamePageInstance.PlayRandomSound();
    }
    
    public void ClosePopup()
    {
        HideHandTip();
        // The tool is hidden before Close so it does not stay visible during the close.
        m_EyelashTool.gameObject.SetActive(false);
        base.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        GamePageManager.gamePageInstance.ResetSoundRandCount();
    }

    public void OnToolStartDrag()
    {
        HideHandTip();
    }
    public void OnToolHover(CollisionTriggerTool tool)
    {
        var targetImg = tool.currentCollider.transform.parent.transform.GetComponent<Image>();
        var col = targetImg.color;
        float t = col.a;
        // Each hover call adds 0.05 alpha, so a target starting at alpha 0 needs about 20 calls to
        // reach full.
        t += 0.05f;
        if (t >= 1)
        {
            t = 1;
            tool.currentCollider.gameObject.SetActive(false);
            m_EyelashCount++;
            if (m_EyelashCount >= 4)
            {
                tool.drager.BackPosition();
                tool.drager.SetDefaultPosition();
                tool.drager.enabled = false;
                AudioManager.Instance.PlaySoundEffect("Common/satisfying");
                // The STEP_5 flag makes the full-screen particle and magic sound play only the
                // first time this step is done.
                if(!FacialCarePageManager.Instance.STEP_5)
                {
                    FacialCarePageManager.Instance.quanpingParticle.Play();
                    FacialCarePageManager.Instance.STEP_5 = true;
                    AudioManager.Instance.PlaySoundEffect("UI/magic");
                }
                
                FacialCarePageManager.Instance.viewController.ShowEyelash();
                // The listener is attached before ClosePopup so completion is checked when the
                // popup actually closes.
                onCloseEvent.AddListener(() =>
                {
                    AudioManager.Instance.PlaySoundEffect("Common/perfect");
                    FacialCarePageManager.Instance.CheckLevelComplete(true);
                });
                ClosePopup();
            }
        }
        col.a = t;
        targetImg.color = col;

    }
    public void HideHandTip()
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);

    }
    /// <summary>
    /// Sequence: 0.2s fade in, move over `during`, 0.2s fade out, 0.2s pause, then restart forever.
    /// One cycle lasts `during` + 0.6s. SetAsLastSibling draws the tip above its siblings.
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(true);
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.anchoredPosition = startPos;
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
        m_HandTipQue.Append(handTip.DOAnchorPos(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }

}
