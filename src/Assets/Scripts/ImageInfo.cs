/*
 * Serializable pairing of a name string with a UI Image reference.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ImageInfo {
	public string m_ImageName ;
	public Image m_Image;
}
