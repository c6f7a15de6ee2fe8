/*
 * Plays or stops every ParticleSystem under this object. They are looked up on each call, so
 * children added later are included.
 */
using UnityEngine;

/// <summary>
/// UGUI 中显示的粒子特效：控制其下的 ParticleSystem 播放/停止
/// </summary>
public class Particle2DUGUI : MonoBehaviour
{
    bool m_IsPlaying;

    public void Play()
    {
        m_IsPlaying = true;
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].Play();
        }
    }

    public void Stop()
    {
        // The flag only guards Stop; Play always calls Play again.
        if (!m_IsPlaying)
        {
            return;
        }
        m_IsPlaying = false;
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].Stop();
        }
    }
}
