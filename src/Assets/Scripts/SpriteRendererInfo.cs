/*
 * A serializable pair of an image name and a SpriteRenderer.
 */
using UnityEngine;

[System.Serializable]
public class SpriteRendererInfo {
	public string m_ImageName ;
	public SpriteRenderer m_SpriteRenderer;
}
