/*
 * Drives the level map. The children of roadLvs are level nodes, indexed by level minus one, and a
 * sign marks the current level. Awake hides every node, enables the unlocked ones and parks the
 * sign on the current level. Init swaps material textures for loaded ones, caching the originals
 * that OnDisable puts back. If a newly unlocked map is pending, Init greys that node until
 * ShowAnim reveals it. OnClick works out a path of nodes, Move walks the sign along it one node at
 * a time, and LoadNextLv saves the level and loads its scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MapPageViewController : MonoBehaviour {
    public Transform container;
    public Transform animsContainer;
    public SpriteRenderer bg;
    public Transform roadLvs;

    public Sprite mapStatusGray;
    public Sprite mapStatusUnlocked;
    public Sprite mapStatusCurrent;
    public Sprite mapStatusClick;
    public Transform sign;

    /// <summary>
    /// Set only by Init, when sharedData carried an UnlockedMap entry. ShowAnim then plays the
    /// unlock reveal for m_CurrentUnlockMap, a 1-based level.
    /// </summary>
    bool m_HaveUnlockMap = false;
    int m_CurrentUnlockMap;

    int m_CurrentLv;
    int m_NextLv;

    public Material m_Actor1AnimationMat;
    public Material m_Actor2AnimationMat;
    public Material m_Actor3AnimationMat;
    public Material m_Actor4AnimationMat;
    public Material m_PoolAnimationMat;
    private Texture m_CachedActor1AnimationTex;
    private Texture m_CachedActor2AnimationTex;
    private Texture m_CachedActor3AnimationTex;
    private Texture m_CachedActor4AnimationTex;
    private Texture m_CachedPoolAnimationTex;

    /// <summary>
    /// Nodes start at zero scale so ShowAnim can pop them in. Only the first GetUnlockMapLevel
    /// nodes get the unlocked sprite and an enabled collider, so only those can be clicked.
    /// </summary>
    void Awake()
    {
        for(int i = 0; i < roadLvs.childCount; i++)
        {
            Transform road = roadLvs.GetChild(i);
            road.localScale = Vector3.zero;
        }

        int lv = UnlockManager.instance.GetUnlockMapLevel();

        for (int i = 0; i < lv; i++)
        {
            Transform item = roadLvs.GetChild(i);
            item.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            item.GetComponent<Collider2D>().enabled = true;
        }

        sign.localScale = Vector3.zero;

        m_CurrentLv = UnlockManager.currentLv;
        // currentLv is 1-based, so it must lie between 1 and the number of nodes.
        sign.position = roadLvs.GetChild(m_CurrentLv - 1).position;
    }

    private List<Transform> m_PathNodes = new List<Transform>();
    /// <summary>
    /// Caching each material's texture before replacing it lets OnDisable restore the material
    /// afterwards.
    /// </summary>
    public void Init()
    {
        m_CachedActor1AnimationTex = m_Actor1AnimationMat.mainTexture;
        m_Actor1AnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Actor1Animation.png"];
        m_CachedActor2AnimationTex = m_Actor2AnimationMat.mainTexture;
        m_Actor2AnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Actor2Animation.png"];
        m_CachedActor3AnimationTex = m_Actor3AnimationMat.mainTexture;
        m_Actor3AnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Actor3Animation.png"];
        m_CachedActor4AnimationTex = m_Actor4AnimationMat.mainTexture;
        m_Actor4AnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Actor4Animation.png"];
        m_CachedPoolAnimationTex = m_PoolAnimationMat.mainTexture;
        m_PoolAnimationMat.mainTexture = BasePageManager.loadedTexture2D["MapPage/Pool.png"];
        
        bg.sprite = BasePageManager.loadedSprite["MapPage/bg.jpg"];
        roadLvs.GetChild(UnlockManager.currentLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusCurrent;
        
        // The entry is removed once read, so a later visit to the page does not replay the unlock
        // reveal.
        if(BasePageManager.sharedData.ContainsKey("UnlockedMap"))
        {
            m_CurrentUnlockMap = (int)BasePageManager.sharedData["UnlockedMap"];
            BasePageManager.sharedData.Remove("UnlockedMap");
            
            m_HaveUnlockMap = true;
            
            Transform item = roadLvs.GetChild(m_CurrentUnlockMap - 1);
            item.GetComponent<SpriteRenderer>().sprite = mapStatusGray;
            item.GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Node pop-ins start 0.1 s apart and each lasts 0.5 s. With 10 nodes, the unlock reveal and
    /// the sign pop-in begin about 1 s after the start.
    /// </summary>
    public IEnumerator ShowAnim()
    {
        for(int i = 0; i < roadLvs.childCount; i++)
        {
            Transform road = roadLvs.GetChild(i);
            road.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.1f);
        }

        if(m_HaveUnlockMap)
        {
            Transform item = roadLvs.GetChild(m_CurrentUnlockMap - 1);
            item.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
            item.GetComponent<Collider2D>().enabled = true;

            MapPageManager.Instance.togetherParticle.transform.position = item.GetChild(0).position;
            MapPageManager.Instance.togetherParticle.Play();

            AudioManager.Instance.PlaySoundEffect(@"UI/shiny", 1f, 0f);
        }

        AudioManager.Instance.PlaySoundEffect(@"UI/show", 1f, 0f);
        sign.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Parses the level from the touched object's name by dropping the first character. A name of
    /// one prefix character followed by 7 gives level 7, and int.Parse throws if the rest is not a
    /// number.
    /// </summary>
    void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        BlockLayer.Show("BlockLayer2");

        AudioManager.Instance.PlaySoundEffect(@"UI/hd_fx_sys_itemplus", 1f, 0f);

        m_NextLv = int.Parse(evt.pointerOnObject.name.Substring(1));

        MapPageManager.Instance.togetherParticle.transform.position = evt.pointerOnObject.transform.GetChild(0).position;
        MapPageManager.Instance.togetherParticle.Play();

        Sequence xKill = DOTween.Sequence();
        Vector3 targetAreaSpr = new Vector3(1f, 1f, 1f);
        float offset = 0.13f;
        float stopTime = 0.5f;
        // The squash-and-stretch runs 1.13×0.87 for 0.125 s, then 0.87×1.13 for 0.125 s, then back
        // to 1×1 for about 0.167 s.
        xKill.Append(evt.pointerOnObject.transform.DOScale(new Vector3(targetAreaSpr.x + offset, targetAreaSpr.y - offset, 1f), stopTime / 4f));
        xKill.Append(evt.pointerOnObject.transform.DOScale(new Vector3(targetAreaSpr.x - offset, targetAreaSpr.y + offset, 1f), stopTime / 4f));
        xKill.Append(evt.pointerOnObject.transform.DOScale(new Vector3(targetAreaSpr.x, targetAreaSpr.y, 1f), stopTime / 3f));
        xKill.Play();
        

        // Clicking the current level skips walking and loads it straight away.
        if (m_NextLv == m_CurrentLv)
        {
            roadLvs.GetChild(m_NextLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusClick;
            LoadNextLv();
            return;
        }

        int minLv = Mathf.Min(m_CurrentLv, m_NextLv);
        int maxLv = Mathf.Max(m_CurrentLv, m_NextLv);

        m_PathNodes.Clear();
        // The path includes both end nodes. From level 5 to level 2, min is 2 and max is 5, so
        // children 1 to 4 are added and then reversed to 5, 4, 3, 2. The sign's first 0.5 s tween
        // therefore targets the node it is already standing on.
        for (int i = minLv - 1; i < maxLv; i++)
        {
            Transform item = roadLvs.GetChild(i);
            m_PathNodes.Add(item);
        }

        if (m_NextLv < m_CurrentLv)
        {
            m_PathNodes.Reverse();
        }

        roadLvs.GetChild(m_CurrentLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
        StartCoroutine(Move());
    }

    /// <summary>
    /// Handles one node per call. It waits for that node's tween to finish and then starts a fresh
    /// coroutine for the next node. When the list is empty, it commits m_NextLv as the current
    /// level and loads it.
    /// </summary>
    private IEnumerator Move()
    {
        if(m_PathNodes.Count > 0)
        {
            Transform node = m_PathNodes[0];
            m_PathNodes.RemoveAt(0);

            // Kills any tween still running on the sign, such as its pop-in, so it cannot fight
            // the move.
            sign.DOKill(false);
            yield return sign.DOMove(node.position, 0.5f).SetEase(Ease.Linear).WaitForCompletion();

            StartCoroutine(Move());
        }
        else
        {
            m_CurrentLv = m_NextLv;
            roadLvs.GetChild(m_NextLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusClick;
            LoadNextLv();
        }
    }

    void LoadNextLv()
    {
        // If m_NextLv exceeds the level name list, the first level's scene is loaded instead.
        string nextLvName = UnlockManager.LEVEL_NAME_LIST[0];
        if (m_NextLv <= UnlockManager.LEVEL_NAME_LIST.Length)
        {
            nextLvName = UnlockManager.LEVEL_NAME_LIST[m_NextLv - 1];
        }

        UnlockManager.currentLv = m_NextLv;
        UnlockManager.instance.SaveCurrentlv();

        container.DOScale(1.3f, 3f);

        Loading.Create(nextLvName, 1f);
    }

    /// <summary>
    /// Unity's object truth test skips a material whose cache is null, for example when Init never
    /// ran, or a material that has been destroyed.
    /// </summary>
    void OnDisable()
    {
        if (m_CachedActor1AnimationTex && m_Actor1AnimationMat)
            m_Actor1AnimationMat.mainTexture = m_CachedActor1AnimationTex;
        if (m_CachedActor2AnimationTex && m_Actor2AnimationMat)
            m_Actor2AnimationMat.mainTexture = m_CachedActor2AnimationTex;
        if (m_CachedActor3AnimationTex && m_Actor3AnimationMat)
            m_Actor3AnimationMat.mainTexture = m_CachedActor3AnimationTex;
        if (m_CachedActor4AnimationTex && m_Actor4AnimationMat)
            m_Actor4AnimationMat.mainTexture = m_CachedActor4AnimationTex;
        if (m_CachedPoolAnimationTex && m_PoolAnimationMat)
            m_PoolAnimationMat.mainTexture = m_CachedPoolAnimationTex;
    }
}
