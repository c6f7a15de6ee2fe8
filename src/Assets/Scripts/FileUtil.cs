using UnityEngine;

/// <summary>
/// 文件路径工具
/// </summary>
public static class FileUtil
{
    /// <summary>
    /// StreamingAssets 的 WWW 地址前缀（以 "/" 结尾）
    /// </summary>
    public static string streamingAssetPath
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }
}
