/*
 * Handlers for shared UI buttons: Home loads HomePage at once, Map asks for confirmation and loads
 * MapPage only on a true answer, and Store opens the IapPopUp popup.
 */
using UnityEngine;

public class CommUIButtonController : MonoBehaviour
{

    static System.Action<bool> pk;
    // Use this for initialization
    void Start()
    {

    }

    public void OnClickHomeButton()
    {
        Loading.Create("HomePage");
    }

    public void OnClickMapButton()
    {
        ConfirmPopUpController alert = ConfirmPopUpController.CreateAlert();
        alert.Show(string.Empty, (b) =>
        {
            if (b) Loading.Create("MapPage", 0);
        });
    }

    public void OnClickStore()
    {
        BasePopUp.Show<IapPopUp>("IapPopUp");
    }
}
