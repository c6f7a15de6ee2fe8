/*
 * Popup whose only setup is assigning the under-bed picture as its background.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UnderBedPopupController : BasePopUp
{
    public Image bg;

    protected override void OnStart()
    {
        base.OnStart();
        bg.sprite = loadedSprite["Level_Makeup/underBedPic.png"];
    }
}
