/*
 * Preloads a view's own textures and sprites, described by BasePageManager.Asset entries, into
 * per-instance dictionaries, and raises OnPreloaded once every entry has been counted. Each entry
 * runs its own LoadAsset coroutine. Resources objects are also recorded in the shared
 * BasePageManager.resourcesAssets list, so OnDestroy leaves them alive while destroying
 * runtime-created textures and sprites. LoadSpriteAndReplace and LoadTexture load single files
 * from StreamingAssets through ResManager and hand the result to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseView : MonoBehaviour
{
    /// <summary>
    /// Raised from PreLoadComplete after isPreloaded becomes true; subscribe before StartPreLoad,
    /// since an empty list completes synchronously.
    /// </summary>
    public event Action OnPreloaded;

    /// <summary>
    /// These are instance fields, unlike BasePageManager's static ones, so each view owns and frees
    /// its own entries; the Asset cache flag is not consulted here.
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;
    private int m_loadIndex;
    private int m_loadTotal;
    private bool m_IsPreLoaded;

    public bool isPreloaded { get { return m_IsPreLoaded; } }

    /// <summary>
    /// 启动预加载
    /// </summary>
    public virtual void StartPreLoad()
    {
        // With no entries, PreLoadComplete runs at once.
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            for (int i = 0; i < preLoadTextures.Length; i++)
            {
                StartCoroutine(LoadAsset(preLoadTextures[i]));
            }
        }
        else
        {
            PreLoadComplete();
        }
    }

    private IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        // Resources entries are looked up by path first, as in BasePageManager, and stored in this
        // view's dictionaries.
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Texture2D:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                            // The list is shared, so OnDestroy here and BasePageManager's destroy
                            // methods both treat this object as a project asset.
                            BasePageManager.resourcesAssets.Add(rr.asset);
                        }
                    }
                    break;
                case BasePageManager.AssetType.Sprite:
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                            BasePageManager.resourcesAssets.Add(rr.asset);
                        }
                    }
                    break;
                case BasePageManager.AssetType.Sprites:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        // Sprites go under path/name, and the first sprite's texture goes under
                        // the bare path, which also marks the path as loaded.
                        Sprite[] sprits = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < sprits.Length; i++)
                        {
                            loadedSprite[asset.path + "/" + sprits[i].name] = sprits[i];
                        }
                        BasePageManager.resourcesAssets.AddRange(sprits);
                        if (sprits.Length > 0)
                        {
                            loadedTexture2D[asset.path] = sprits[0].texture;
                            BasePageManager.resourcesAssets.Add(sprits[0].texture);
                        }
                    }
                    break;
                default:
                    break;
            }
            m_loadIndex += 1;
        }
        else
        {
            // Sprites entries never match here, so they always issue a request whose callback
            // stores nothing for them.
            bool needLoad = true;
            switch (asset.type)
            {
                case BasePageManager.AssetType.Texture2D:
                    if (loadedTexture2D.ContainsKey(asset.path))
                        needLoad = false;
                    break;
                case BasePageManager.AssetType.Sprite:
                    if (loadedSprite.ContainsKey(asset.path))
                        needLoad = false;
                    break;
                default:
                    break;
            }
            //预加载的资源不需要第二次加载
            if (needLoad)
            {
                ResManager.Instance.LoadTexture2DFromStreamingAsset(asset.path, (t) =>
                {
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Texture2D:
                            {
                                t.wrapMode = asset.warpMode == BasePageManager.Wrap.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                                t.filterMode = FilterMode.Bilinear;
                                loadedTexture2D[asset.path] = t;
                            }
                            break;
                        case BasePageManager.AssetType.Sprite:
                            {
                                t.wrapMode = asset.warpMode == BasePageManager.Wrap.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                                t.filterMode = FilterMode.Bilinear;
                                loadedTexture2D[asset.path] = t;
                                if (asset.type == BasePageManager.AssetType.Sprite)
                                {
                                    Sprite sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), asset.pivot, 100f, 0, asset.meshType);
                                    loadedSprite[asset.path] = sprite;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }, false);

            }
            // Counted as soon as the request is issued, not inside the callback, so the counter
            // can reach m_loadTotal before StreamingAssets textures are stored.
            m_loadIndex += 1;
        }
        // Only the coroutine whose increment reaches the total goes on to completion; it waits 0.1
        // seconds of scaled time before calling PreLoadComplete.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        }
        else
        {
            // Coroutines that did not reach the total end after one more frame.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// 预加载完成
    /// </summary>
    protected virtual void PreLoadComplete()
    {
        // Set before the event is raised so handlers see isPreloaded as true.
        m_IsPreLoaded = true;
        if (OnPreloaded != null)
            OnPreloaded();
    }

  
    #region 组件界面下自带方法
    protected virtual void OnDestroy()
    {
        // Uses the same release rule as BasePageManager.DestroyLoaded. Resources objects consume
        // one entry in the shared list and survive, runtime textures and full-texture sprites are
        // destroyed, and sprites cut from a larger texture are kept.
        foreach (var item in loadedSprite.Values)
        {
            if (item != null && !BasePageManager.resourcesAssets.Remove(item))
            {
                if (item.textureRect.width == item.texture.width && item.textureRect.height == item.texture.height)
                    DestroyImmediate(item);
            }
        }
        foreach (var item in loadedTexture2D.Values)
        {
            if (item != null && !BasePageManager.resourcesAssets.Remove(item))
                DestroyImmediate(item);
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }
    #endregion
    /// <summary>
    /// Replaces a SpriteRenderer's sprite with one built from a StreamingAssets file. The coroutine
    /// waits only one frame and not for the load, so the result arrives only through callBack.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Sprite> callBack = null)
    {
        ResManager.Instance.LoadTexture2DFromStreamingAsset(url, (t) =>
        {
            // Unity's null check also rejects a renderer destroyed while the load was pending.
            if (sr && t)
            {
                // destroy loaded asset
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    // An unpacked previous sprite is treated as runtime-created and destroyed
                    // along with its texture; a packed one belongs to an atlas and is only
                    // unassigned.
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
                t.wrapMode = TextureWrapMode.Clamp;
                // A full-rect, centred sprite at 100 pixels per unit, which meets the full-texture
                // rule that OnDestroy uses to free sprites.
                Sprite sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100f, 0, SpriteMeshType.FullRect);
                if (sr)
                {
                    sr.sprite = sprite;
                }
                t.name = url;
                if (callBack != null)
                    callBack(sprite);
            }
            else
            {
                // A missing texture or renderer still reports back to the caller, with null.
                if (callBack != null)
                    callBack(null);
            }
          }, false);
        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// Loads one StreamingAssets texture, sets Clamp wrapping and names it after url before passing
    /// it to callBack. As in LoadSpriteAndReplace the coroutine does not wait for the load, and the
    /// texture is stored in no dictionary, so the caller owns it.
    /// </summary>
    protected IEnumerator LoadTexture(string url, Action<Texture2D> callBack = null)
    {
        ResManager.Instance.LoadTexture2DFromStreamingAsset(url, (t) =>
        {
            if (t)
            {
               
                t.wrapMode = TextureWrapMode.Clamp;
                t.name = url;
                if (callBack != null)
                    callBack(t);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }, false);
        yield return new WaitForEndOfFrame();
    }
}
