using System.IO;
using UnityEngine;

/// <summary>
/// 把贴图保存成 png 文件（放在 persistentDataPath 下，用 FileUtil.LoadFile 按同一个名字读回）
/// </summary>
public static class SaveToPng
{
    /// <summary>
    /// 保存贴图，写完后回调
    /// </summary>
    public static void SaveTextureToPNG(Texture2D texture, string fileName, System.Action callBack = null)
    {
        // Encodes the whole texture as PNG; the texture must be readable from script or encoding
        // fails.
        byte[] bytes = texture.EncodeToPNG();
        // Writes under persistentDataPath, replacing any existing file with the same name. Use the
        // same name to read it back.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), bytes);
        // The callback runs straight after the write, on the same call. If the write throws, it is
        // not reached.
        if (callBack != null)
        {
            callBack();
        }
    }
}
