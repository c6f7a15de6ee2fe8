using System.IO;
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

    /// <summary>
    /// 读取 persistentDataPath 下保存的文件（如 SaveToPng 保存的图片），没有该文件时返回 null
    /// </summary>
    public static byte[] LoadFile(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        return File.ReadAllBytes(path);
    }
}
