/*
 * Plays game audio through one lazily created singleton that survives scene loads. Short effects
 * share one AudioSource through PlayOneShot, optionally delayed by a coroutine. Each music request
 * gets its own new AudioSource, registered under a fresh GUID string that the caller keeps so it
 * can fetch or stop that track later. Background music uses a second shared source, which is not
 * restarted when the same clip is already playing. Clips loaded from Resources are cached by path,
 * and Update unregisters and destroys finished music sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理：音效（PlayOneShot）、音乐（每个一个 AudioSource，按 GUID 管理）、背景音乐
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager m_Instance;

    public static AudioManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<AudioManager>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 常用的界面音效，启动时预加载
    /// </summary>
    static readonly string[] COMM_SOUNDS = new string[] {
        "UI/button_common",
        "UI/button_close",
        "UI/pop_up_open",
        "UI/pop_up_close",
        "UI/Click",
        "UI/Error",
        "UI/KeyUnlock",
        "UI/magic",
        "UI/shiny"
    };

    /// <summary>
    /// One registered music track. path is null when the track was started from an AudioClip.
    /// </summary>
    class MusicData
    {
        public AudioSource source;
        public string path;
        /// <summary>
        /// 播放结束后保留 AudioSource（可按 GUID 取回再播）
        /// </summary>
        public bool keep;
    }

    /// <summary>
    /// A null load result is cached as well, but GetClip retries it because it checks for clip ==
    /// null.
    /// </summary>
    Dictionary<string, AudioClip> m_ClipCache = new Dictionary<string, AudioClip>();
    Dictionary<string, MusicData> m_Musics = new Dictionary<string, MusicData>();
    /// <summary>
    /// This scratch list is reused every frame, so Update can remove entries from m_Musics after it
    /// has finished enumerating them.
    /// </summary>
    List<string> m_EndedMusics = new List<string>();

    AudioSource m_EffectSource;
    AudioSource m_BgSource;
    float m_BgMusicVolume = 1f;

    AudioSource effectSource
    {
        get
        {
            // A destroyed component tests false through Unity's bool conversion, so the source is
            // recreated in that case too.
            if (!m_EffectSource)
            {
                m_EffectSource = gameObject.AddComponent<AudioSource>();
                m_EffectSource.loop = false;
                m_EffectSource.playOnAwake = false;
            }
            return m_EffectSource;
        }
    }

    AudioSource bgSource
    {
        get
        {
            if (!m_BgSource)
            {
                m_BgSource = gameObject.AddComponent<AudioSource>();
                m_BgSource.playOnAwake = false;
                // The new source picks up the last volume set through bgMusicVolume, even if that
                // was set before the source existed.
                m_BgSource.volume = m_BgMusicVolume;
            }
            return m_BgSource;
        }
    }

    /// <summary>
    /// This setter is write-only. The value is always stored for later, and it is applied now only
    /// if the background source already exists.
    /// </summary>
    public float bgMusicVolume
    {
        set
        {
            m_BgMusicVolume = value;
            if (m_BgSource)
            {
                m_BgSource.volume = value;
            }
        }
    }

    /// <summary>
    /// Warms the cache: each path costs one Resources.Load now instead of on its first play.
    /// </summary>
    public void LoadCommSound()
    {
        for (int i = 0; i < COMM_SOUNDS.Length; i++)
        {
            GetClip(COMM_SOUNDS[i]);
        }
    }

    AudioClip GetClip(string path)
    {
        AudioClip clip;
        // Reloads when the path is absent or its cached clip is null, so a path that fails to load
        // is tried again on every call.
        if (!m_ClipCache.TryGetValue(path, out clip) || clip == null)
        {
            clip = Resources.Load<AudioClip>(path);
            m_ClipCache[path] = clip;
        }
        return clip;
    }

    #region 音效

    public void PlaySoundEffect(string path, float volume = 1f, float soundDelayTime = 0f)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        AudioClip clip = GetClip(path);
        // The clip is resolved now, not when the delay ends.
        if (soundDelayTime > 0)
        {
            StartCoroutine(PlayDelayed(clip, volume, soundDelayTime));
        }
        else
        {
            // PlayOneShot lets several effects overlap on the single effect source.
            effectSource.PlayOneShot(clip, volume);
        }
    }

    public void PlaySoundEffect(AudioClip clip)
    {
        if (clip)
        {
            effectSource.PlayOneShot(clip, 1f);
        }
    }

    IEnumerator PlayDelayed(AudioClip clip, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        effectSource.PlayOneShot(clip, volume);
    }

    #endregion

    #region 音乐

    public string PlayMusic(string path, float volume = 1f, bool loop = false, bool keep = false)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return StartMusic(GetClip(path), path, volume, loop, keep);
    }

    public string PlayMusic(AudioClip clip, float volume = 1f, bool loop = false, bool keep = false)
    {
        if (!clip)
        {
            return null;
        }
        // With a null path, StopMusicByPath(null) matches tracks started this way.
        return StartMusic(clip, null, volume, loop, keep);
    }

    string StartMusic(AudioClip clip, string path, float volume, bool loop, bool keep)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();

        // Each call makes a fresh GUID, so playing the same clip twice creates two independent
        // entries.
        string guid = Guid.NewGuid().ToString();
        MusicData data = new MusicData();
        data.source = source;
        data.path = path;
        data.keep = keep;
        m_Musics.Add(guid, data);
        return guid;
    }

    public AudioSource GetMusicByGUID(string guid)
    {
        MusicData data;
        // Returns null for an empty or unknown GUID, and for an entry whose source has been
        // destroyed.
        if (!string.IsNullOrEmpty(guid) && m_Musics.TryGetValue(guid, out data) && data.source)
        {
            return data.source;
        }
        return null;
    }

    public void StopMusicByGUID(string guid)
    {
        MusicData data;
        if (!string.IsNullOrEmpty(guid) && m_Musics.TryGetValue(guid, out data))
        {
            StopMusic(data);
            m_Musics.Remove(guid);
        }
    }

    public void StopMusicByPath(string path)
    {
        // GUIDs are collected first, because StopMusicByGUID removes entries from m_Musics, and
        // the dictionary can't change while it is being enumerated.
        List<string> guids = new List<string>();
        foreach (KeyValuePair<string, MusicData> pair in m_Musics)
        {
            if (pair.Value.path == path)
            {
                guids.Add(pair.Key);
            }
        }
        for (int i = 0; i < guids.Count; i++)
        {
            StopMusicByGUID(guids[i]);
        }
    }

    public void StopAllMusic()
    {
        foreach (MusicData data in m_Musics.Values)
        {
            StopMusic(data);
        }
        m_Musics.Clear();
    }

    void StopMusic(MusicData data)
    {
        if (data.source)
        {
            data.source.Stop();
            // Destroy removes only the AudioSource component, not the AudioManager GameObject.
            Destroy(data.source);
        }
    }

    void Update()
    {
        // 播放结束且不保留的音乐，回收 AudioSource
        m_EndedMusics.Clear();
        foreach (KeyValuePair<string, MusicData> pair in m_Musics)
        {
            // A kept track stays registered after it finishes, so GetMusicByGUID can return it for
            // a replay. A looping track stays registered because it keeps playing.
            if (!pair.Value.source || (!pair.Value.keep && !pair.Value.source.isPlaying))
            {
                m_EndedMusics.Add(pair.Key);
            }
        }
        for (int i = 0; i < m_EndedMusics.Count; i++)
        {
            StopMusicByGUID(m_EndedMusics[i]);
        }
    }

    #endregion

    #region 背景音乐

    public void PlayBgMusic(AudioClip clip, bool loop = true)
    {
        if (!clip)
        {
            return;
        }
        // 同一首背景音乐正在播放时不重新开始
        if (bgSource.clip == clip && bgSource.isPlaying)
        {
            // Clips are compared by reference, and the loop flag is still updated when the same
            // clip keeps playing.
            bgSource.loop = loop;
            return;
        }
        bgSource.Stop();
        bgSource.clip = clip;
        bgSource.loop = loop;
        bgSource.volume = m_BgMusicVolume;
        bgSource.Play();
    }

    public void PlayBgMusic(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        // This overload always loops, because it takes the other overload's default loop = true.
        PlayBgMusic(GetClip(path));
    }

    public void StopBgMusic()
    {
        if (m_BgSource)
        {
            // The clip stays assigned, so a later PlayBgMusic with the same clip restarts it:
            // isPlaying is false by then.
            m_BgSource.Stop();
        }
    }

    #endregion
}
