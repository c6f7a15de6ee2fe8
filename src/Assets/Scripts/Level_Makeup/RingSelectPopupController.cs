/*
 * Popup offering two choices that records which one closed it in currentClickItem for the caller
 * to read. The under-bed choice is also stored on storyViewController. Once stored, the under-bed
 * button starts disabled on later openings.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RingSelectPopupController : BasePopUp
{
    public Image bg;
    public Image txt;
    public Button onTable;
    public Button underBed;
    public enum ClickItem
    {
        Close,
        OnTable,
        UnderBed
    }
    /// <summary>
    /// Stays Close, the enum's default value, if the popup closes without either button.
    /// </summary>
    ClickItem m_ClickItem;

    public ClickItem currentClickItem
    {
        get
        {
            return m_ClickItem;
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite["comm/box/bg.png"];
        txt.sprite = loadedSprite["Level_Makeup/ringpopup/text.png"];
        onTable.GetComponent<Image>().sprite = loadedSprite["Level_Makeup/ringpopup/ontableBtn.png"];
        underBed.GetComponent<Image>().sprite = loadedSprite["Level_Makeup/ringpopup/underBed.png"];
        if (MakeupPageManager.Instance.storyViewController.clickedUnderBed)
        {
            underBed.interactable = false;
        }
    }

    protected override void OnShow() {
        base.OnShow();
    }

    public void OnClickOnTable() {
        // Clicks are ignored while this component is disabled.
        if (enabled)
        {
            m_ClickItem = ClickItem.OnTable;
            onTable.interactable = false;
            Close();
        }
    }

    public void OnClickUnderBed()
    {
        if (enabled)
        {
            m_ClickItem = ClickItem.UnderBed;
            MakeupPageManager.Instance.storyViewController.clickedUnderBed = true;
            underBed.interactable = false;
            Close();
        }
    }
}
