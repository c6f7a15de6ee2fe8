/*
 * Swaps the eyebrow shown in the scene for its UI drag copy: StartDrag hides the scene object and
 * shows the copy, and BackToPosition reverses that.
 */
using UnityEngine;

public class Eyebrow : MonoBehaviour
{
    public Transform m_Eyebrow;
    public RectTransform m_UIDragEyebrow;
    void Start()
    {

    }

    public void StartDrag(Transform parent)
    {
        m_Eyebrow.gameObject.SetActive(false);
        m_UIDragEyebrow.gameObject.SetActive(true);
    }

    public void BackToPosition()
    {
        m_Eyebrow.gameObject.SetActive(true);
        m_UIDragEyebrow.gameObject.SetActive(false);
    }
}
