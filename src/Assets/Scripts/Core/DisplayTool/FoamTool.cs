/*
 * Scatters foam copies over a fixed set of grid points while a tool is dragged across them, and
 * takes them away again near a given position. Start loads the points from checkData and creates
 * the map of covered points, so it must run before any AddFoam or RemoveFoam call. Each drag event
 * passes the tool's trigger position to AddFoam, which gives each point at most one foam, keyed by
 * its coordinates. Once the share of covered points reaches addFoamCompleteRate, onAddComplete
 * fires once, until ClearFoamData lets it fire again. ResetStatus stops the tool's sounds and,
 * unless keepStatus is set, shrinks every foam and clears the map.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FoamTool : BaseTool
{
    [Space]
    [Header("Foam Tool Setting")]
    public ScribbleCheckData checkData;
    public Transform foamPrefab;
    public Transform foamAddContainer;

    [Header("Sound Effect")]
    public AudioClip addFoamSound;
    public AudioClip removeFoamSound;
    public string addFoamSoundPath;
    public string removeFoamSoundPath;
    /// <summary>
    /// Ids returned by AudioManager.PlayMusic, kept so that later foams replay the same source
    /// instead of starting a new one for every foam.
    /// </summary>
    string m_CurrentAddFoamSoundID;
    string m_CurrentRemoveFoamSoundID;
    
    List<Vector2> foamZonePoints;
    /// <summary>
    /// Keys are "x-y" strings built from a point's coordinates; a point counts as covered exactly
    /// while its key is present.
    /// </summary>
    Dictionary<string, Transform> foamsDictionary;
    public UnityEvent onAddComplete;
    /// <summary>
    /// Stops onAddComplete from firing more than once per fill; only ClearFoamData resets it.
    /// </summary>
    bool m_isComplete = false;
    /// <summary>
    /// Fraction of checkPoints that must be covered; with 20 points and 0.95, the 19th foam (19/20
    /// = 0.95) triggers completion.
    /// </summary>
    public float addFoamCompleteRate = 0.95f;

    [Header("Random Offset/Scale")]
    public float randomOffset = 0.25f;
    /// <summary>
    /// Added to the prefab's x scale to give each foam's uniform target scale; with a prefab scale
    /// of 1 this gives 0.5 to 1.5.
    /// </summary>
    public float randomScale = 0.5f;

    public int foamCount {
        get { return foamsDictionary.Count; }
    }

	// Use this for initialization
	protected override void Start () {
        base.Start();
        foamZonePoints = checkData.checkPoints;
        foamsDictionary = new Dictionary<string, Transform>();
	}

    /// <summary>
    /// Swaps in a new point set and then resets; with keepStatus true the existing foams and their
    /// keys stay in place.
    /// </summary>
    public void ResetCheckData(ScribbleCheckData data) {
        checkData = data;
        foamZonePoints = checkData.checkPoints;

        ResetStatus();
    }

    #region define implemented methods
    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        AddFoam(drag.triggerPos.position);
    }
    #endregion

    /// <summary>
    /// Static, so it can be called without a reference; it acts only when the active tool is a
    /// FoamTool, and it leaves that tool's foams in place.
    /// </summary>
    public static void DisableCurrentFoamTool() {
        if (BaseTool.currentTool != null && BaseTool.currentTool is FoamTool)
        {
            BaseTool.currentTool.ResetAnim();

            FoamTool tool = BaseTool.currentTool as FoamTool;
            BaseTool.currentTool = null;
            if (tool.tool_used_sprite != null)
            {
                tool.tool_default_Image.sprite = tool.m_tool_default_sprite;
            }
        }
    }

    //FoamTool-------------------------------------------------------
    #region implemented methods
    public override void ResetStatus() {
        ResetAnim();
        // Drag sounds are stopped both by path and by id, because either kind may have been
        // started.
        if (!string.IsNullOrEmpty(dragingToolSoundPath)) {
            AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
        }
        if (dragingToolSound && !string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
        }
        if (!string.IsNullOrEmpty(m_hoverSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_hoverSoundId);
            m_hoverSoundId = null;
        }
        if (tool_default_Image)
            tool_default_Image.sprite = m_tool_default_sprite;

        // With keepStatus set, the placed foams and the completion state survive a reset.
        if (!keepStatus)
        {
            // RemoveFoarmAnim only starts a 0.25 s shrink and destroys the object when it ends, so
            // childCount stays the same during this loop and every child gets visited, including
            // any that are not in the map.
            for (int i = 0; i < foamAddContainer.childCount; ++i)
            {
                RemoveFoarmAnim(foamAddContainer.GetChild(i));
            }
            if (BaseTool.currentTool != null && BaseTool.currentTool is FoamTool)
            {
                BaseTool.currentTool = null;
            }

            // Without this the keys would stay present, no point could be filled again and
            // completion could not fire again.
            ClearFoamData();
        }
    }

    public override void InitStatus() {}
    #endregion

    public void AddFoam(Vector3 worldPos) {
        // Converts to container space so the distance can be compared with checkPoints; z is
        // dropped.
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);
        for(int i = 0; i < foamZonePoints.Count; ++i)
        {
            Vector2 foamPoint = foamZonePoints[i];
            // For example the point (1.5, -2) gives the key "1.5--2".
            string key = foamPoint.x + "-" + foamPoint.y;
            if (!foamsDictionary.ContainsKey(key))
            {
                float dis = Vector2.Distance(localPos, foamPoint);
                // Strict test, so a point exactly at the radius is not caught.
                if (dis < checkData.gridSize.x * 0.01f)
                {
                    Transform foam = Instantiate(foamPrefab);
                    foam.parent = foamAddContainer;
                    // Starts at zero so the DOScale below grows the foam in over 0.3 s.
                    foam.localScale = Vector3.zero;
                    foam.localPosition = new Vector3(foamPoint.x + Random.Range(-randomOffset,randomOffset), foamPoint.y + Random.Range(-randomOffset, randomOffset), 0);
                    foam.DOScale(foamPrefab.localScale.x + Random.Range(-randomScale, randomScale), 0.3f);
                    foamsDictionary[key] = foam;
                    // A clip takes precedence over a path. With no id a new sound starts, a
                    // missing source is replaced, and a stopped source is replayed; a sound that
                    // is still playing is left alone.
                    if (addFoamSound) {
                        if (string.IsNullOrEmpty(m_CurrentAddFoamSoundID))
                        {
                            m_CurrentAddFoamSoundID = AudioManager.Instance.PlayMusic(addFoamSound, 1.0f, false, true);
                        }
                        else {
                            AudioSource addFoam_as = AudioManager.Instance.GetMusicByGUID(m_CurrentAddFoamSoundID);
                            if (addFoam_as == null)
                            {
                                m_CurrentAddFoamSoundID = AudioManager.Instance.PlayMusic(addFoamSound, 1.0f, false, true);
                            }
                            else {
                                if (!addFoam_as.isPlaying)
                                    addFoam_as.Play();
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(addFoamSoundPath)) {
                        if (string.IsNullOrEmpty(m_CurrentAddFoamSoundID))
                        {
                            m_CurrentAddFoamSoundID = AudioManager.Instance.PlayMusic(addFoamSoundPath, 1.0f, false, true);
                        }
                        else {
                            AudioSource addFoam_as = AudioManager.Instance.GetMusicByGUID(m_CurrentAddFoamSoundID);
                            if (addFoam_as == null)
                            {
                                m_CurrentAddFoamSoundID = AudioManager.Instance.PlayMusic(addFoamSoundPath, 1.0f, false, true);
                            }
                            else
                            {
                                if (!addFoam_as.isPlaying)
                                    addFoam_as.Play();
                            }
                        }
                    }
                    // The cast to float avoids integer division, which would give 0 until every
                    // point is covered.
                    float addCloudRate = foamsDictionary.Count / (float)checkData.checkPoints.Count;
                    if (!m_isComplete && addCloudRate >= addFoamCompleteRate)
                    {
                        m_isComplete = true;
                        onAddComplete.Invoke();
                        // The scan ends here, so any further points in range are filled on the
                        // next drag event.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes every covered point closer than radius. The key is dropped at once, so AddFoam can
    /// fill that point again while the old foam is still shrinking. m_isComplete is not reset.
    /// </summary>
    public void RemoveFoam(Vector3 worldPos, float radius) {
        Vector2 localPos = foamAddContainer.InverseTransformPoint(worldPos);
        for(int i = 0; i < foamZonePoints.Count; ++i)
        {
            Vector2 foamPoint = foamZonePoints[i];
            string key = foamPoint.x + "-" + foamPoint.y;
            if (foamsDictionary.ContainsKey(key))
            {
                float dis = Vector2.Distance(localPos, foamPoint);
                if (dis < radius)
                {
                    RemoveFoarmAnim(foamsDictionary[key]);
                    foamsDictionary.Remove(key);
                }
            }
        }

    }

    /// <summary>
    /// Plays the remove sound using the same reuse logic as the add sound, then shrinks the foam to
    /// zero over 0.25 s and destroys it when the tween ends.
    /// </summary>
    void RemoveFoarmAnim(Transform foam) {
        if (removeFoamSound) {
            if (string.IsNullOrEmpty(m_CurrentRemoveFoamSoundID))
            {
                m_CurrentRemoveFoamSoundID = AudioManager.Instance.PlayMusic(removeFoamSound, 1.0f, false, true);
            }
            else {
                AudioSource removeFoam_as = AudioManager.Instance.GetMusicByGUID(m_CurrentRemoveFoamSoundID);
                if (removeFoam_as == null)
                {
                    m_CurrentRemoveFoamSoundID = AudioManager.Instance.PlayMusic(removeFoamSound, 1.0f, false, true);
                }
                else {
                    if (!removeFoam_as.isPlaying)
                        removeFoam_as.Play();
                }
            }
        
        }
        else if (!string.IsNullOrEmpty(removeFoamSoundPath)) {
            if (string.IsNullOrEmpty(m_CurrentRemoveFoamSoundID))
            {
                m_CurrentRemoveFoamSoundID = AudioManager.Instance.PlayMusic(removeFoamSoundPath, 1.0f, false, true);
            }
            else {
                AudioSource removeFoam_as = AudioManager.Instance.GetMusicByGUID(m_CurrentRemoveFoamSoundID);
                if (removeFoam_as == null)
                {
                    m_CurrentRemoveFoamSoundID = AudioManager.Instance.PlayMusic(removeFoamSoundPath, 1.0f, false, true);
                }
                else {
                    if (!removeFoam_as.isPlaying)
                        removeFoam_as.Play();
                }
            }
        }

        foam.DOScale(0, 0.25f).OnComplete(()=>{
            Destroy(foam.gameObject);
        });
    }

    /// <summary>
    /// Resets only the bookkeeping; foam objects already in the scene are not touched.
    /// </summary>
    public void ClearFoamData() {
        foamsDictionary.Clear();
        m_isComplete = false;
    }

    void OnDisable()
    {
        // Ends a drag that is still in progress when the object is disabled, passing null event
        // data, so the base tool's end-of-drag handling still runs.
        if (m_drag && m_drag.isDragging)
            OnDragToolEnd(m_drag, null);
    }
}
