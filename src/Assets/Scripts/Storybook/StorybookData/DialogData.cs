/*
 * Holds the data for one dialog entry in public fields: the sound path, duration, speaker icon and
 * name, text, display type and font styling. It has no logic of its own.
 */
using UnityEngine;

public class DialogData {

    public string m_SoundFilePath;
    public float m_Duration;
    public string m_HeadIcon;
    public string m_Name;  
    public string m_Content;

     /// <summary>
     /// The display type uses the enum nested in DialogManager.
     /// </summary>
     public DialogManager.DISPLAY_TYPE m_DiaplayType;
    /// <summary>
    /// 对话的字体大小
    /// </summary>
    public int m_ContentFontSize;    
    /// <summary>
    /// 角色名字的字体大小
    /// </summary>
    public int m_NameFontSize;
    // 旁白和对话的字体是否有阴影
    public bool m_ContentShadow;
    // 角色名字的字体是否有阴影
    public bool m_NameShadow;
    // 旁白和对话的字体是否有描边
    public bool m_ContentOutline;
    // 角色名字的字体是否有描边
    public bool m_NameOutline;
}
