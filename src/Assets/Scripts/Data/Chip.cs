/*
 * Serializable pair of an image name and a UI Image reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
[Serializable]
public class Chip
{
    public string m_ImageName;
    public Image m_Chilp;
}
