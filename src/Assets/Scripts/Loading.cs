/*
 * Shows a loading object that survives the scene change. Create builds a DontDestroyOnLoad
 * GameObject, stores it in the static current and starts a coroutine. The coroutine waits the
 * given delay, plus nextDelay for a launch loading, then loads the scene. The object stays until
 * Remove raises OnRemoved and destroys it; Remove and OnDestroy clear current only while it still
 * points here.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 切换场景时的加载遮罩：跨场景保留，直到新页面预加载完成后调用 Remove()
/// </summary>
public class Loading : MonoBehaviour
{
    public static Loading current;

    /// <summary>
    /// 启动页的加载（加载前多停留 nextDelay 秒）
    /// </summary>
    public bool isLaunchLoading;
    public float nextDelay;

    public event Action<Loading> OnRemoved;

    public static Loading Create(string scene, float delay = 0)
    {
        GameObject go = new GameObject("Loading");
        DontDestroyOnLoad(go);
        Loading loading = go.AddComponent<Loading>();
        current = loading;
        Debug.Log("[loading] show " + scene);
        loading.StartCoroutine(loading.LoadScene(scene, delay));
        return loading;
    }

    IEnumerator LoadScene(string scene, float delay)
    {
        yield return new WaitForSeconds(delay);
        // This is read after the first wait, so isLaunchLoading and nextDelay set on the object
        // Create returns still count.
        if (isLaunchLoading && nextDelay > 0)
        {
            yield return new WaitForSeconds(nextDelay);
        }
        SceneManager.LoadScene(scene);
    }

    public void Remove()
    {
        Debug.Log("[loading] removed");
        if (current == this)
        {
            current = null;
        }
        if (OnRemoved != null)
        {
            OnRemoved(this);
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }
}
