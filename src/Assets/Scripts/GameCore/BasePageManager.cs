/*
 * Preloads a configured list of textures and sprites, from Resources or StreamingAssets, into
 * static dictionaries shared by every page manager and keyed by asset path. StartPreLoad starts
 * one LoadAsset coroutine per entry. Each entry bumps a counter once it is handled, and the entry
 * that makes the counter equal the total calls PreLoadComplete, which subclasses override and
 * which here starts the background music. Entries flagged cache go to the cached dictionaries,
 * which only DestroyCached empties; the rest go to the loaded dictionaries, which DestroyLoaded
 * empties when any instance is destroyed. Objects from Resources are recorded in resourcesAssets
 * so the destroy methods skip them rather than destroying project assets.
 */
using UnityEngine;
using DG.Tweening;
using System.Linq;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// BasePageManager
/// </summary>
public class BasePageManager : MonoBehaviour
{
    /// <summary>
    /// These are static, so every instance shares them, and because OnDestroy calls DestroyLoaded,
    /// destroying any one manager empties them for all.
    /// </summary>
    public static Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public static Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Holds assets loaded with Asset.cache set; they survive OnDestroy and are freed only by an
    /// explicit DestroyCached call.
    /// </summary>
    public static Dictionary<string, Sprite> cachedSprite = new Dictionary<string, Sprite>();
    public static Dictionary<string, Texture2D> cachedTexture2D = new Dictionary<string, Texture2D>();
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();
    /// <summary>
    /// 从Resources载入的资源(每载入一次记一次)，是项目里的资源，不能销毁
    /// </summary>
    public static List<UnityEngine.Object> resourcesAssets = new List<UnityEngine.Object>();
    /// <summary>
    /// 背景音乐
    /// </summary>
    public AudioClip bgMusic;

    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;

    /// <summary>
    /// Counts entries handled so far; after each entry it is compared with m_loadTotal to detect
    /// when the whole list has finished.
    /// </summary>
    private int m_loadIndex;

    /// <summary>
    /// 总共的资源数量
    /// </summary>
    private int m_loadTotal;

    /// <summary> 
    /// 是否已经预加载完成
    /// </summary>
    private bool m_preLoaded;

    /// <summary>
    /// 是否已经预加载完成
    /// </summary>
    public bool preLoaded
    {
        get { return m_preLoaded; }
    }

    /// <summary>
    /// 启动预加载
    /// </summary>
    public virtual void StartPreLoad()
    {
        // An empty or missing list completes at once, so subclasses still get their
        // PreLoadComplete call.
        if(preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            // The coroutines run side by side and may finish in any order; only the shared counter
            // decides when all are done.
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

    /// <summary>
    /// Must run before StartPreLoad, which takes m_loadTotal from the array length. The given list
    /// is extended in place, so passing [A, B] with preLoadTextures [C] leaves both the list and
    /// the array as [A, B, C].
    /// </summary>
    public void AddPreloadAssets(List<Asset> assets)
    {
        assets.AddRange(preLoadTextures);
        preLoadTextures = assets.ToArray();
    }

    /// <summary>
    /// 载入资源
    /// </summary>
    private IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        Debug.Log("asset.path ====== " + asset.path);
        // In the Resources branch each type first checks its own dictionary by path, so an asset
        // already present is not loaded again but still counts toward completion.
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case AssetType.Texture2D:
                    if(asset.cache)
                    {
                        if (!cachedTexture2D.ContainsKey(asset.path))
                        {
                            ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                            // Waits for the asynchronous load, then stores the result; rr.asset is
                            // cast with as, so nothing of that type at the path stores null.
                            yield return rr;
                            if (rr.isDone)
                            {
                                cachedTexture2D[asset.path] = rr.asset as Texture2D;
                                // Recorded so DestroyLoaded and DestroyCached recognise it as a
                                // project asset and leave it alive.
                                resourcesAssets.Add(rr.asset);
                            }
                        }
                    }
                    else if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                            resourcesAssets.Add(rr.asset);
                        }
                    }
                    break;
                case AssetType.Sprite:
                    if (asset.cache)
                    {
                        if (!cachedSprite.ContainsKey(asset.path))
                        {
                            ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                            yield return rr;
                            if (rr.isDone)
                            {
                                cachedSprite[asset.path] = rr.asset as Sprite;
                                resourcesAssets.Add(rr.asset);
                            }
                        }
                    }
                    else if (!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                            resourcesAssets.Add(rr.asset);
                        }
                    }
                    break;
                case AssetType.Sprites:
                    if (asset.cache)
                    {
                        // For Sprites the texture dictionary, not the sprite one, marks the path
                        // as done, because the individual sprites are stored under longer keys.
                        if (!cachedTexture2D.ContainsKey(asset.path))
                        {
                            // LoadAll runs synchronously and returns every sprite at the path, and
                            // each is stored as path/name: path "ui/icons" with sprites "a" and
                            // "b" gives keys "ui/icons/a" and "ui/icons/b".
                            Sprite[] sprits = Resources.LoadAll<Sprite>(asset.path);
                            for (int i = 0; i < sprits.Length; i++)
                            {
                                cachedSprite[asset.path + "/" + sprits[i].name] = sprits[i];
                            }
                            resourcesAssets.AddRange(sprits);
                            // The first sprite's texture is stored under the bare path; an empty
                            // result stores nothing, so a later call tries again.
                            if (sprits.Length > 0)
                            {
                                cachedTexture2D[asset.path] = sprits[0].texture;
                                resourcesAssets.Add(sprits[0].texture);
                            }
                        }
                    }
                    else if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        Sprite[] sprits = Resources.LoadAll<Sprite>(asset.path);
                        for(int i = 0; i <  sprits.Length; i++)
                        {
                            loadedSprite[asset.path + "/" + sprits[i].name] = sprits[i];
                        }
                        resourcesAssets.AddRange(sprits);
                        if (sprits.Length > 0)
                        {
                            loadedTexture2D[asset.path] = sprits[0].texture;
                            resourcesAssets.Add(sprits[0].texture);
                        }
                    }
                    break;
                default:
                    break;
            }
            // Counted after the switch, so every Resources entry, loaded or skipped, advances
            // toward m_loadTotal exactly once.
            m_loadIndex++;
            if (m_loadIndex == m_loadTotal)
            {
                PreLoadComplete();
            }
        }
        else
        {
            // In the StreamingAssets branch needLoad is cleared only when a Texture2D or Sprite is
            // already stored for this path; Sprites entries always issue a request.
            bool needLoad = true;
            if (asset.cache)
            {
                switch (asset.type)
                {
                    case AssetType.Texture2D:
                        if (cachedTexture2D.ContainsKey(asset.path))
                            needLoad = false;
                        break;
                    case AssetType.Sprite:
                        if (cachedSprite.ContainsKey(asset.path))
                            needLoad = false;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (asset.type)
                {
                    case AssetType.Texture2D:
                        if (loadedTexture2D.ContainsKey(asset.path))
                            needLoad = false;
                        break;
                    case AssetType.Sprite:
                        if (loadedSprite.ContainsKey(asset.path))
                            needLoad = false;
                        break;
                    default:
                        break;
                }
            }
            //预加载的资源不需要第二次加载
            if (needLoad)
            {
                // The counter advances inside the callback, so completion waits for the texture to
                // arrive, not just for the request to be issued.
                ResManager.Instance.LoadTexture2DFromStreamingAsset(asset.path, (t) =>
                {
                    switch (asset.type)
                    {
                        case AssetType.Texture2D:
                            {
                                // Clamp maps to TextureWrapMode.Clamp and every other Wrap value
                                // maps to Repeat.
                                t.wrapMode = asset.warpMode == BasePageManager.Wrap.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                                t.filterMode = FilterMode.Bilinear;
                                if (asset.cache)
                                {
                                    cachedTexture2D[asset.path] = t;
                                }
                                else
                                {
                                    loadedTexture2D[asset.path] = t;
                                }
                            }
                            break;
                        case AssetType.Sprite:
                            {
                                t.wrapMode = asset.warpMode == BasePageManager.Wrap.Clamp ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                                t.filterMode = FilterMode.Bilinear;
                                if (asset.cache)
                                {
                                    cachedTexture2D[asset.path] = t;
                                }
                                else
                                {
                                    loadedTexture2D[asset.path] = t;
                                }
                                if (asset.type == BasePageManager.AssetType.Sprite)
                                {
                                   // Spans the full texture at 100 pixels per unit with no
                                   // extrusion; because its rect equals the texture size,
                                   // DestroyLoaded and DestroyCached will destroy it.
                                   Sprite sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), asset.pivot, 100f, 0, asset.meshType);
                                    if (asset.cache)
                                    {
                                        cachedSprite[asset.path] = sprite;
                                    }
                                    else
                                    {
                                        loadedSprite[asset.path] = sprite;
                                    }
                                }
                            }
                            break;
                        // Sprites entries land here and only advance the counter.
                        default:
                            break;
                    }
                    m_loadIndex++;
                    if (m_loadIndex == m_loadTotal)
                    {
                        PreLoadComplete();
                    }
                }, false);
            }
            else if (++m_loadIndex == m_loadTotal)
            {
                PreLoadComplete();
            }
        }
    }

    /// <summary>
    /// 预加载完成
    /// </summary>
    protected virtual void PreLoadComplete()
    {
        // Unity's implicit bool check skips an unassigned or destroyed clip.
        if(bgMusic)
        {
            AudioManager.Instance.PlayBgMusic(bgMusic);
        }
    }

    protected virtual void OnDestroy()
    {
        // Frees only the static loaded dictionaries; cached entries wait for DestroyCached.
        DestroyLoaded();
    }

    public void DestroyLoaded()
    {
        foreach (var item in loadedSprite.Values)
        {
            // Remove returns true for a recorded Resources object and drops one of its entries, so
            // that object is left alive; only runtime-created objects reach DestroyImmediate.
            if (item != null && !resourcesAssets.Remove(item))
            {
                // Only sprites covering their whole texture are destroyed; a sprite cut from a
                // larger sheet has a smaller rect and is kept.
                if (item.textureRect.width == item.texture.width && item.textureRect.height == item.texture.height)
                    DestroyImmediate(item);
            }
        }
        foreach (var item in loadedTexture2D.Values)
        {
            if (item != null && !resourcesAssets.Remove(item))
                DestroyImmediate(item);
        }
        // Cleared after both passes so the next preload starts from empty dictionaries.
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }

    public void DestroyCached()
    {
        foreach (var item in cachedSprite.Values)
        {
            if (item != null && !resourcesAssets.Remove(item))
            {
                if (item.textureRect.width == item.texture.width && item.textureRect.height == item.texture.height)
                    DestroyImmediate(item);
            }
        }
        foreach (var item in cachedTexture2D.Values)
        {
            if (item != null && !resourcesAssets.Remove(item))
                DestroyImmediate(item);
        }
        cachedSprite.Clear();
        cachedTexture2D.Clear();
    }

    /// <summary>
    /// 销毁所有子物体
    /// </summary>
    /// <param name="obj"></param>
    public static void DestoryAllChild(GameObject obj)
    {
        // Destroy is deferred to the end of the frame, so childCount does not change during the
        // loop and indexing by i reaches every child.
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            GameObject child = obj.transform.GetChild(i).gameObject;
            Destroy(child);
        }
    }

    /// <summary>
    /// An inspector-editable preload entry: where the asset lives, which type to load and how to
    /// set up the result.
    /// </summary>
    [System.Serializable]
    public class Asset
    {
        public AssetPath folder; 
        public AssetType type;
        /// <summary>
        /// 只在type为Sprite的时候有效
        /// </summary>
        public SpriteMeshType meshType;
        /// <summary>
        /// 只有在type为sprite的时候生效
        /// </summary>
        public Vector2 pivot;

        public bool readable;
        /// <summary>
        /// Sends the result to the cached dictionaries instead of the loaded ones.
        /// </summary>
        public bool cache;
        /// <summary>
        /// Dictionary key and load path: a Resources path, or the path passed to ResManager for
        /// StreamingAssets.
        /// </summary>
        public string path;
        /// <summary>
        /// Applied only to textures loaded from StreamingAssets.
        /// </summary>
        public Wrap warpMode;
        public Asset()
        {
            // The default pivot is the centre, (0.5, 0.5).
            pivot = Vector2.one * 0.5f;
        }
    }

    /// <summary>
    /// Chooses which branch of LoadAsset handles the entry.
    /// </summary>
    public enum AssetPath
    {
        StreamingAssets,
        Resources
    }

    public enum AssetType
    {
        Sprite,
        Texture2D,
        /// <summary>
        /// Every sprite at one Resources path; only the Resources branch stores them.
        /// </summary>
        Sprites
    }

    public enum Wrap
    {
        Clamp,
        Repeat
    }
}
