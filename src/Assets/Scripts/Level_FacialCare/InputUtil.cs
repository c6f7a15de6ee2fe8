using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 输入工具
/// </summary>
public static class InputUtil
{
    /// <summary>
    /// 鼠标（手指）是否按在 UI 上，按在 UI 上时场景里的物体不响应
    /// </summary>
    public static bool CheckMouseOnUI()
    {
        // A scene with no EventSystem counts as not over UI.
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
