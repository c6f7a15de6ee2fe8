using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 从 StreamingAssets 读取图片，生成新的 Texture2D / Sprite 回调给调用者（调用者负责销毁）
/// </summary>
public class ResManager : MonoBehaviour
{
    static ResManager m_Instance;

    public static ResManager Instance
    {
        get
        {
            // Unity's null check also matches a destroyed instance, so a new one is created on the
            // next access.
            if (m_Instance == null)
            {
                GameObject go = new GameObject("ResManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<ResManager>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 读取 StreamingAssets 下的图片为 Texture2D；失败时回调 null
    /// </summary>
    /// <param name="path">相对 StreamingAssets 的路径</param>
    /// <param name="readable">是否需要可读像素（这里读出的贴图总是可读的）</param>
    /// <param name="flag">原 SDK 的第4个参数，含义不明，不使用</param>
    public void LoadTexture2DFromStreamingAsset(string path, Action<Texture2D> callBack, bool readable = false, bool flag = false)
    {
        // readable and flag are not read.
        StartCoroutine(LoadTexture(path, callBack));
    }

    public void LoadSpriteFromStreamingAsset(string path, Action<Sprite> callBack)
    {
        LoadSpriteFromStreamingAsset(path, callBack, new Vector2(0.5f, 0.5f), false);
    }

    /// <summary>
    /// 读取 StreamingAssets 下的图片为 Sprite（整张图，100 像素/单位）；失败时回调 null
    /// </summary>
    public void LoadSpriteFromStreamingAsset(string path, Action<Sprite> callBack, Vector2 pivot, bool flag)
    {
        StartCoroutine(LoadTexture(path, (t) =>
        {
            Sprite sprite = null;
            // t is null after an error, so the callback then receives a null sprite.
            if (t)
            {
                // Example: a 256x128 image at 100 px/unit gives a 2.56 x 1.28 unit sprite, with a
                // pivot of (0.5,0.5) at its centre.
                sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), pivot, 100f);
                sprite.name = path;
            }
            if (callBack != null)
                callBack(sprite);
        }));
    }

    IEnumerator LoadTexture(string path, Action<Texture2D> callBack)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + path);
        yield return www;
        Texture2D t = null;
        if (string.IsNullOrEmpty(www.error))
        {
            // The texture is taken before Dispose, which runs on both paths ahead of the callback.
            t = www.texture;
            t.name = path;
        }
        else
        {
            Debug.LogError("ResManager load " + path + " error: " + www.error);
        }
        www.Dispose();
        if (callBack != null)
            callBack(t);
    }
}
