/*
 * Lets the player drag a tool over a zone to spawn foam on a set of grid points, and later serves
 * as the store that a cleaning tool empties. Init takes the points from a ScribbleCheckData and
 * clears foamsDictionary, which maps each covered point to its foam object. AddFoam fills that
 * dictionary during drags and RemoveFoam empties it. Once the covered share reaches
 * addFoamCompleteRate, adding stops, dragging is disabled and the tool is sent back, and
 * onComplete fires from the tween-back callback. Progress is reported through onProgress both
 * while adding and while removing.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SpriteFoamTool : MonoBehaviour
{
    public Sprite used;
    public Transform foamPrefab;
    public Transform foamAddContainer;
    public ScribbleCheckData checkData;
    public System.Action onComplete;
    public System.Action<float> onProgress;
    public float randomOffset = 0.25f;
    public float randomScale = 0.5f;
    [Range(0f, 1f)]
    public float addFoamCompleteRate = 0.9f;
    public GameObject tip;
    public GameObject draggingTip;

    [Header("Sound Effect")]
    public string addFoamSoundPath;
    public string removeFoamSoundPath;
    public string startDragSoundPath;
    public string dragingToolSoundPath;
    public string startDragSoundTipPath;

    /// <summary>
    /// Local positions in foamAddContainer space, taken from the check data in Init; both AddFoam
    /// and RemoveFoam walk this list.
    /// </summary>
    private List<Vector2> foamZonePoints;
    /// <summary>
    /// Keyed by the point's coordinates as text, so a point holds at most one foam, and points with
    /// identical coordinates share one entry.
    /// </summary>
    private Dictionary<string, Transform> foamsDictionary;
    private bool m_isOver = false;
    private ScribbleCheckData m_checkData;
    private SpriteDrag m_Drager;
    private Sprite m_default;
    private SpriteRenderer m_render;
    private void Start()
    {
        m_Drager = GetComponent<SpriteDrag>();
        m_Drager.OnBeginDragAction += OnBeginDragAction;
        m_Drager.OnDragAction += OnDragAction;
        m_Drager.OnEndDragAction += OnEndDragAction;
        m_Drager.OnTweenBackAction += OnTweenBackAction;
        if (m_Drager.dragTarget)
        {
            m_render = m_Drager.dragTarget.GetComponent<SpriteRenderer>();
        }
        else
        {
            m_render = transform.GetComponent<SpriteRenderer>();
        }
        m_default = m_render.sprite;

        // Without checkData set in the inspector, another caller must run Init before the first
        // drag, or AddFoam has no point list to walk.
        if (checkData)
        {
            Init(checkData);
        }
    }

    private void OnTweenBackAction(SpriteDrag obj)
    {
        if (m_isOver)
        {
            if (onComplete != null)
                onComplete();
        }
        m_render.sprite = m_default;
    }

    public void Init(ScribbleCheckData data)
    {
        m_checkData = data;
        foamZonePoints = m_checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
        m_isOver = false;
        // Re-enables dragging, so calling Init again restarts the adding phase with an empty
        // dictionary.
        m_Drager.canDrag = true;
    }

    private void OnBeginDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            // Looping drag sound; it is stopped on drag end and when the coverage threshold is
            // reached.
            AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1,true, true);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath,1,false,false);
        }

        if (used)
        {
            m_render.sprite = used;
        }
        if (tip)
        {
            tip.SetActive(false);
        }
        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }
    }

    private void OnDragAction(SpriteDrag obj)
    {
        if (!m_isOver)
        {
            Transform trans = obj.triggerPos ? obj.triggerPos : obj.dragTarget;
            AddFoam(trans.position);
        }
    }

    private void OnEndDragAction(SpriteDrag obj)
    {
        if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }

        m_render.sprite = m_default;
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
    }

    private void AddFoam(Vector3 worldPos)
    {
        if (foamAddContainer == null)
        {
            return;
        }

        // Points are stored in container space, so the tool position is converted before any
        // distance check.
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);

        if (m_isOver == false)
        {
            for (int i = 0; i < foamZonePoints.Count; i++)
            {
                Vector2 point = foamZonePoints[i];
                string key = point.x + "-" + point.y;
                if (foamsDictionary.ContainsKey(key))
                {
                    continue;
                }
                // The pick-up radius is gridSize.x times 0.01, so a grid width of 50 gives 0.5
                // local units; every uncovered point within it gets foam in the same call.
                if (Vector2.Distance(localPos, point) < m_checkData.gridSize.x * 0.01f)
                {
                    Transform foam = Instantiate<Transform>(foamPrefab);
                    foam.parent = foamAddContainer;
                    foam.localScale = Vector3.zero;
                    // Offset by up to randomOffset on x and y. z is the container's child count
                    // (this foam included) times -0.01, so with 3 children it sits at -0.03, and
                    // each newer foam gets a lower z than the earlier ones.
                    foam.localPosition = new Vector3(point.x + Random.Range(-randomOffset, randomOffset), point.y + Random.Range(-randomOffset, randomOffset), -foamAddContainer.childCount * 0.01f);
                    // Grows from zero over 0.3 s to the prefab's x scale plus up to randomScale
                    // either way, applied evenly on all axes.
                    foam.DOScale(foamPrefab.localScale.x + Random.Range(-randomScale, randomScale), 0.3f);
                    foamsDictionary[key] = foam;

                    if (!string.IsNullOrEmpty(addFoamSoundPath))
                    {
                        AudioManager.Instance.PlaySoundEffect(addFoamSoundPath);
                    }


                    // Coverage over all check points; for example, 36 of 40 gives 0.9, which meets
                    // the default rate.
                    float progress = (float)foamsDictionary.Count / (float)m_checkData.checkPoints.Count;
                    if (progress >= addFoamCompleteRate)
                    {
                        if (!string.IsNullOrEmpty(dragingToolSoundPath))
                        {
                            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
                        }

                        m_Drager.canDrag = false;
                        m_Drager.transform.localScale = Vector3.one;
                        m_isOver = true;

                        m_render.sprite = m_default;
                        if (draggingTip)
                        {
                            draggingTip.SetActive(false);
                        }
                        m_Drager.BackPosition();
                        // Returning here skips the remaining points and the onProgress call below,
                        // so this phase's last report is the one from the previous call.
                        return;
                    }
                }
            }
        }
        if (onProgress != null)
        {
            // Shifted up by the unreached share so the bar reads 1 at the threshold: with rate 0.9
            // and 18 of 40 points covered, it reports 0.45 + 0.1 = 0.55.
            onProgress((float)foamsDictionary.Count / (float)m_checkData.checkPoints.Count + (1 - addFoamCompleteRate));
        }
    }

    public void RemoveFoam(Vector3 worldPos, float radius)
    {
        // Every covered point closer than radius to the given world position loses its foam;
        // uncovered points are skipped.
        var localPos = foamAddContainer.InverseTransformPoint(worldPos);

        for (int i = 0; i < foamZonePoints.Count; i++)
        {
            var point = foamZonePoints[i];
            var key = point.x + "-" + point.y;
            if (foamsDictionary.ContainsKey(key))
            {
                if (Vector2.Distance(localPos, point) < radius)
                {
                    RemoveFoarmAnim(foamsDictionary[key]);
                    // The entry is removed at once while the foam object lives until its shrink
                    // tween ends, so IsCleanOver can turn true while foams are still shrinking.
                    foamsDictionary.Remove(key);
                }
            }
        }
        if (onProgress != null)
        {
            // Cleaning progress is the cleared share, so 10 foams left out of 40 points reports
            // 0.75; unlike AddFoam, no threshold offset is added.
            onProgress(1f - (float)foamsDictionary.Count / (float)foamZonePoints.Count);
        }
    }

    private void RemoveFoarmAnim(Transform foam)
    {
        if (!string.IsNullOrEmpty(removeFoamSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(removeFoamSoundPath);
        }

        // Shrinks over 0.25 s, then destroys the object in the tween's completion callback.
        foam.DOScale(0, 0.25f).OnComplete(() => { Destroy(foam.gameObject); });
    }

    public bool IsCleanOver()
    {
        // Also true right after Init, before any foam has been added.
        return foamsDictionary.Count == 0;
    }
}
