/*
 * Flip-book animation for a SpriteRenderer. Frames come from the Inspector or, with
 * m_UseLoadFrame, are loaded from StreamingAssets paths, and playback waits until m_IsLoad is set.
 * While CanPlay is true, the frame advances after each FrameTime and loops back to the first.
 * SetSprite swaps in new paths, restarts loading and turns playback on.
 */
using UnityEngine;
using System.Collections;

public class SpriteFrameAnim : MonoBehaviour
{
    [Header("帧图片路径")]
    public string[] m_FramesPath;
    [Header("帧图片")]
    public Sprite[] m_Frames;
    [Header("每帧持续的时间")]
    public float FrameTime = 0.5f;
    public SpriteRenderer MainSprite;
    public bool m_UseLoadFrame = false;

    
    public bool CanPlay = false;
    private int CurrentFrameIndex = 0;
    private float PastTime = 0;
    private int index = 0;
    [HideInInspector]
    public bool m_IsLoad = false;

    void Start()
    {
        if (!MainSprite)
            MainSprite = GetComponent<SpriteRenderer>();

        if (m_UseLoadFrame)
        {
            m_IsLoad = false;
            StartCoroutine(LoadSprite());
        }
        else
        {
            //图片在Inspector里给好了，不用加载
            m_IsLoad = true;
        }
    }

    void Update()
    {
        //使用动态加载图片的 判断图片是否加载完成
        if (m_UseLoadFrame && !m_IsLoad)
            return;

        if (CanPlay && m_IsLoad)
        {
            PastTime += Time.deltaTime;
            // E.g. with 3 frames and FrameTime 0.5, the index goes 0, 1, 2, 0 about every half
            // second. Time beyond FrameTime is dropped when the counter resets.
            if (PastTime > FrameTime)
            {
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
        }
        else
        {
            // Stopping rewinds to frame 0 but leaves the current sprite shown.
            PastTime = 0;
            CurrentFrameIndex = 0;
        }
    }
    /// <summary>
    /// 加载图片
    /// </summary>
    public IEnumerator LoadSprite()
    {
        m_Frames = new Sprite[m_FramesPath.Length];

        int index = 0;

        for (int i = 0; i < m_FramesPath.Length; i++)
        {
            // Loads complete through callbacks, and each one, success or failure, bumps the shared
            // counter. m_IsLoad turns true once the counter reaches the path count, and successful
            // results fill slots in the order the callbacks arrive.
            ResManager.Instance.LoadTexture2DFromStreamingAsset(m_FramesPath[i], (t) =>
            {
                if (t)
                {
                    t.wrapMode = TextureWrapMode.Clamp;
                    m_Frames[index] = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100);
                    t.name = m_FramesPath[index];
                    index++;
                    if (index >= m_FramesPath.Length)
                    {
                        m_IsLoad = true;
                    }
                }
                else
                {
                    Debug.LogError("SpriteFrameAnim load sprite error!");
                    m_IsLoad = ++index >= m_FramesPath.Length;
                }
            }, false);
        }

        // The coroutine does not wait for the loads, so Update polls m_IsLoad instead.
        yield return new WaitForEndOfFrame();
    }

    public void SetSprite(string[] path)
    {
        m_FramesPath = path;
        m_IsLoad = false;
        CurrentFrameIndex = 0;
        StartCoroutine(LoadSprite());
        CanPlay = true;
    }
}
