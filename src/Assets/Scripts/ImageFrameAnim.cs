/*
 * Cycles a UI Image through a sprite array at a fixed interval and resizes the Image to each
 * sprite's native size. Frames are either assigned directly or, when m_UseLoadFrame is set, built
 * at Start from textures requested by path through ResManager. In that case Update stays idle
 * until every path has produced a sprite and m_IsLoad turns true. Clearing CanPlay rewinds
 * playback to the first frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ImageFrameAnim : MonoBehaviour
{
    public Image MainSprite; 

    public bool m_UseLoadFrame;

    [Header("帧图片路径")]
    public string[] m_FramesPath;

    [Header("帧图片")]
    public Sprite[] m_Frames;
    public bool CanPlay;
    //每帧持续的时间
    [Header("每帧持续的时间")]
    public float FrameTime = 0.5f;

    [HideInInspector]
    public bool m_IsLoad;

    private int CurrentFrameIndex;

    private float PastTime;

    private int index;

    // Use this for initialization
    void Start()
    {
        if (!MainSprite)
        {
            MainSprite = GetComponent<Image>();
        }
        //如果使用加载动画
        if (m_UseLoadFrame)
        {
            m_IsLoad = false;
            StartCoroutine(LoadSprite());
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (m_UseLoadFrame && !m_IsLoad)
        {
            return;
        }
        if (CanPlay)
        {
            PastTime += Time.deltaTime;
            if (PastTime > FrameTime)
            {
                // Wraps to frame 0 after the last, so with 3 frames the index runs 0, 1, 2, 0.
                // PastTime is set to zero rather than reduced, so time left over past FrameTime is
                // dropped.
                if (CurrentFrameIndex >= m_Frames.Length - 1)
                {
                    CurrentFrameIndex = 0;
                }
                else
                {
                    CurrentFrameIndex++;
                }
                PastTime = 0;
            }
            MainSprite.sprite = m_Frames[CurrentFrameIndex];
            MainSprite.SetNativeSize();
        }
        else
        {
            PastTime = 0;
            CurrentFrameIndex = 0;
        }
    }

    public IEnumerator LoadSprite()
    {
        m_Frames = new Sprite[m_FramesPath.Length];

        // Each callback fills the next free slot through this shared counter, so sprites land in
        // the order the loads complete. m_IsLoad turns true only when the count reaches the number
        // of paths.
        int index = 0;
        for (int i = 0; i < m_FramesPath.Length; i++)
        {
            ResManager.Instance.LoadTexture2DFromStreamingAsset(m_FramesPath[i], (t) =>
            {
                if (t)
                {
                    t.wrapMode = TextureWrapMode.Clamp;
                    m_Frames[index] = Sprite.Create(t, new Rect(0, 0, t.width, t.height),
                        Vector2.one * 0.5f, 100f);
                    t.name = m_FramesPath[index];
                    index++;
                    m_IsLoad = index >= m_FramesPath.Length;
                }
                else
                {
                    Debug.LogError("SpriteFrameAnim load sprite error!");
                }
            });

        }
        // The coroutine waits for one frame end only, not for the loads.
        yield return new WaitForEndOfFrame();
    }
}
