/*
 * Runs a modal pop-up from opening to closing. Start fades the mask in and hides the container,
 * either above the screen or at zero scale. It then waits for an optional view to finish
 * preloading, and StartPreLoad starts one LoadAsset coroutine per configured asset. Each LoadAsset
 * adds to a shared counter, and the one that reaches the total starts PreLoadComplete, which plays
 * the entry tween and calls OnStart and OnShow around it. Close plays the reverse tween and
 * destroys the object, after which OnDestroy releases loaded assets that are not listed in
 * BasePageManager.resourcesAssets.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BasePopUp : MonoBehaviour
{
    /// <summary>
    /// Set by Show from its pageManager argument, so it is null when none was given.
    /// </summary>
    protected GamePageManager m_PageManager;

    [Header("预加载的资源")]
    public BaseView checkViewLoaded;
    /// <summary>
    /// Each entry gets its own LoadAsset coroutine; a null or empty array goes straight to
    /// PreLoadComplete.
    /// </summary>
    public BasePageManager.Asset[] preLoadTextures;
    /// <summary>
    /// Keyed by asset path; a sprite from a Sprites sheet is keyed as path + "/" + sprite name.
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by asset path; a streaming-asset Sprite entry also keeps its source texture here, and
    /// a Sprites sheet keeps its first sprite's texture.
    /// </summary>
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Number of LoadAsset coroutines that have reached their end; when it equals m_loadTotal,
    /// PreLoadComplete starts, and only once.
    /// </summary>
    private int m_loadIndex;
    private int m_loadTotal;

    public enum AnimType
    {
        TopToCenter,
        Scale
    }
    /// <summary>
    /// TopToCenter slides the container from anchored y 1200 to 0; Scale grows it from zero to one.
    /// </summary>
    public AnimType animType = AnimType.Scale;
    public Graphic mask;
    public RectTransform container;

    /// <summary>
    /// These graphics ignore raycasts from Start until the entry tween ends, so they can't be
    /// clicked while the pop-up is animating.
    /// </summary>
    public Graphic[] animDisables;
    public UnityEngine.Events.UnityEvent onStartEvent;
    public UnityEngine.Events.UnityEvent onShowEvent;
    public UnityEngine.Events.UnityEvent onCloseEvent;

    /// <summary>
    /// When set, the Scale animation also moves the container from this point to m_ContainerPos on
    /// open and back to it on close.
    /// </summary>
    [HideInInspector]
    public Transform scaleCenter;
    [HideInInspector]
    public Vector3 m_ContainerPos;

    protected virtual IEnumerator Start()
    {
        // Read before the container is moved or scaled, so this is its laid-out resting position,
        // used as the target of the opening move.
        m_ContainerPos = container.position;
        for (int i = 0; i < animDisables.Length; i++)
        {
            if (animDisables[i] != null)
                animDisables[i].raycastTarget = false;
        }
        mask.color = new Color(0, 0, 0, 0);
        if (animType == AnimType.TopToCenter)
            container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200);
        else
            container.localScale = Vector3.zero;

        // The mask takes 0.4 s to reach half alpha, then a further 0.1 s (TopToCenter) or 0.4 s
        // (Scale) passes before loading starts.
        yield return mask.DOFade(0.5f, 0.4f).WaitForCompletion();
        if (animType == AnimType.TopToCenter)
            yield return new WaitForSeconds(0.1f);
        else
            yield return new WaitForSeconds(0.4f);

        if (checkViewLoaded)
        {
            // Polled once per frame until the view reports isPreloaded; with no view assigned,
            // this step is skipped.
            while (!checkViewLoaded.isPreloaded)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        StartPreLoad();

        // OnDestroy removes these two listeners.
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
    }

    protected virtual void OnUnlockContents() { }

    protected virtual void OnUnlockLevels() { }

    /// <summary>
    /// Calls Unlock(false) on every ToolIconButton under icons, including inactive ones; a null
    /// transform does nothing.
    /// </summary>
    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            ToolIconButton[] btns = icons.GetComponentsInChildren<ToolIconButton>(true);
            for (int i = 0; i < btns.Length; i++)
            {
                btns[i].Unlock(false);
            }
        }
    }

    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            // The total is set before any coroutine starts, so with 3 assets the third LoadAsset
            // to reach the counter starts PreLoadComplete.
            m_loadTotal = preLoadTextures.Length;
            for (int i = 0; i < preLoadTextures.Length; i++)
            {
                StartCoroutine(LoadAsset(preLoadTextures[i]));
            }
        }
        else
        {
            StartCoroutine(PreLoadComplete());
        }
    }

    /// <summary>
    /// Assets in the Resources folder are loaded through Resources and registered in
    /// BasePageManager.resourcesAssets. Assets in any other folder go through ResManager's
    /// streaming-asset texture loader with a callback. A path already in the dictionaries is not
    /// loaded again, but it still counts toward m_loadTotal.
    /// </summary>
    private IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Texture2D:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        // The asset is stored under its path once the request is done; the cast
                        // leaves null if the loaded object is not a Texture2D.
                        if (rr.isDone)
                        {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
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
                // Loads every sprite sliced from one texture in a single synchronous call, and
                // stores that texture under the bare path when at least one sprite exists.
                case BasePageManager.AssetType.Sprites:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        Sprite[] sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int s = 0; s < sprites.Length; s++)
                        {
                            loadedSprite[asset.path + "/" + sprites[s].name] = sprites[s];
                        }
                        BasePageManager.resourcesAssets.AddRange(sprites);
                        if (sprites.Length > 0)
                        {
                            loadedTexture2D[asset.path] = sprites[0].texture;
                            BasePageManager.resourcesAssets.Add(sprites[0].texture);
                        }
                    }
                    break;
            }
        }
        else
        {
            // Only Texture2D and Sprite entries are checked for an existing key; any other type
            // always goes to the loader.
            bool shouldLoad = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                {
                    shouldLoad = false;
                }
            }
            else
            {
                if (asset.type == BasePageManager.AssetType.Sprite)
                {
                    if (loadedSprite.ContainsKey(asset.path))
                    {
                        shouldLoad = false;
                    }
                }
            }

            if (shouldLoad)
                ResManager.Instance.LoadTexture2DFromStreamingAsset(asset.path,
                    (t) =>
                    {
                        if (t)
                        {
                            switch (asset.type)
                            {
                                case BasePageManager.AssetType.Texture2D:
                                case BasePageManager.AssetType.Sprite:
                                    // Texture and Sprite entries both keep the texture in
                                    // loadedTexture2D, with Repeat or Clamp wrap taken from the
                                    // asset.
                                    t.wrapMode = asset.warpMode == BasePageManager.Wrap.Repeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
                                    t.filterMode = FilterMode.Bilinear;
                                    loadedTexture2D[asset.path] = t;
                                    if (asset.type == BasePageManager.AssetType.Sprite)
                                    {
                                        // A full-texture sprite with the asset's pivot, 100 pixels
                                        // per unit and mesh type, stored under the same path.
                                        Sprite sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), asset.pivot, 100f, 0, asset.meshType);
                                        loadedSprite[asset.path] = sprite;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            Debug.LogError("BasePopup LoadTexture2DFromStreamingAsset error!");
                        }
                    });
        }

        // The coroutine that brings m_loadIndex to m_loadTotal waits 0.1 s and then starts
        // PreLoadComplete; the others end after one frame.
        m_loadIndex++;
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(PreLoadComplete());
        }
        else yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// OnStart shows the block layer before the entry tween, and OnShow removes it after raycasts
    /// are restored, so input stays blocked for the whole animation.
    /// </summary>
    private IEnumerator PreLoadComplete()
    {
        OnStart();
        yield return new WaitForSeconds(.05f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
        if (animType == AnimType.TopToCenter)
        {
            yield return container.DOAnchorPosY(0, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();
        }
        else
        {
            if (scaleCenter)
            {
                // The container jumps to scaleCenter and then moves back to m_ContainerPos over
                // the same 0.8 s as the scale, so it seems to grow out of that point.
                container.position = scaleCenter.position;
                container.DOMove(m_ContainerPos, 0.8f).SetEase(Ease.OutQuart);
            }
            yield return container.DOScale(1, 0.8f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        for (int i = 0; i < animDisables.Length; i++)
        {
            if (animDisables[i] != null)
                animDisables[i].raycastTarget = true;
        }
        OnShow();
    }

    /// <summary>
    /// Replaces the renderer's sprite with one loaded from streaming assets. The old sprite and its
    /// texture are destroyed only when the sprite is not packed. callBack receives the new sprite,
    /// or null when the renderer or the loaded sprite is missing. The coroutine itself just waits
    /// one frame and does not wait for the load.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Sprite> callBack = null)
    {
        ResManager.Instance.LoadSpriteFromStreamingAsset(url, (sprite) =>
        {
            if (sr && sprite)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else sr.sprite = null;
                sr.sprite = sprite;
                if (callBack != null)
                    callBack(sprite);
            }
            else if (callBack != null)
                callBack(null);
        });
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Works like the SpriteRenderer overload, and also resizes the Image to the new sprite's
    /// native size.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, Image sr, System.Action<Sprite> callBack = null)
    {
        ResManager.Instance.LoadSpriteFromStreamingAsset(url, (sprite) =>
        {
            if (sr && sprite)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else sr.sprite = null;
                sr.sprite = sprite;
                sr.SetNativeSize();
                if (callBack != null)
                    callBack(sprite);
            }
            else if (callBack != null)
                callBack(null);
        });
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Destroys any texture the RawImage already holds, then assigns the loaded texture with Clamp
    /// wrap and names it after url; callBack receives null when either the RawImage or the texture
    /// is missing.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage sr, System.Action<Texture2D> callBack = null)
    {
        ResManager.Instance.LoadTexture2DFromStreamingAsset(url, (t) =>
        {
            if (sr && t)
            {
                if (sr.texture)
                {
                    DestroyImmediate(sr.texture, false);
                }
                t.wrapMode = TextureWrapMode.Clamp;
                sr.texture = t;
                t.name = url;
                if (callBack != null)
                    callBack(t);
            }
            else if (callBack != null)
                callBack(null);
        });
        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// Hands the loaded texture to callBack with no checks and does not wait for the load.
    /// </summary>
    protected IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null)
    {
        ResManager.Instance.LoadTexture2DFromStreamingAsset(url, (t) =>
        {
            if (callBack != null)
                callBack(t);
        });
        yield return new WaitForEndOfFrame();
    }

    protected virtual void OnStart()
    {
        BlockLayer.Show();
        onStartEvent.Invoke();
    }

    protected virtual void OnShow()
    {
        onShowEvent.Invoke();
        BlockLayer.Remove();
    }

    public virtual void Close()
    {
        StartCoroutine(_Close());
    }

    /// <summary>
    /// The block layer is shown at once and stays up through a 0.5 s delay, the exit tween and a
    /// 0.35 s mask fade. OnClose runs just before the object is destroyed.
    /// </summary>
    private IEnumerator _Close()
    {
        BlockLayer.Show();
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
        if (animType == AnimType.TopToCenter)
            yield return container.DOAnchorPosY(1200f, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        else
        {
            if (scaleCenter)
                container.DOMove(scaleCenter.position, 0.6f).SetEase(Ease.OutQuart);
            yield return container.DOScale(0, 0.6f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        yield return mask.DOFade(0, 0.35f).WaitForCompletion();
        BlockLayer.Remove();
        OnClose();
        Destroy(gameObject);
    }

    protected virtual void OnClose()
    {
        onCloseEvent.Invoke();
    }

    /// <summary>
    /// Assets found in BasePageManager.resourcesAssets are only removed from that shared list.
    /// Unlisted sprites are destroyed only when they cover their whole texture, so a sprite that is
    /// a slice of a larger texture stays. Unlisted textures are destroyed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        foreach (Sprite sprite in loadedSprite.Values)
        {
            if (sprite != null && !BasePageManager.resourcesAssets.Remove(sprite))
            {
                if (sprite.textureRect.width == sprite.texture.width &&
                    sprite.textureRect.height == sprite.texture.height)
                {
                    DestroyImmediate(sprite);
                }
            }
        }
        foreach (Texture2D t2d in loadedTexture2D.Values)
        {
            if (t2d != null && !BasePageManager.resourcesAssets.Remove(t2d))
            {
                DestroyImmediate(t2d);
            }
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }

    /// <summary>
    /// Instantiates the Resources prefab called name under the object tagged Canvas, at unit scale
    /// and the local origin. It passes scaleCenter and pageManager to the prefab's BasePopUp, if it
    /// has one, and returns its T component; Start then runs the opening sequence.
    /// </summary>
    public static T Show<T>(string name, Transform scaleCenter = null, GamePageManager pageManager = null)
    {
        Transform popGo = Instantiate<Transform>(Resources.Load<Transform>(name));
        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        popGo.SetParent(canvas.transform);
        popGo.transform.localScale = Vector3.one;
        popGo.transform.localPosition = Vector3.zero;
        BasePopUp pop = popGo.GetComponent<BasePopUp>();
        if (pop)
        {
            pop.m_PageManager = pageManager;
            pop.scaleCenter = scaleCenter;
        }

        return popGo.GetComponent<T>();
    }
}
