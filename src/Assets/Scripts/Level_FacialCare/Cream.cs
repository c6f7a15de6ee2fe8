/*
 * Removes a layer of cream as the player rubs it. A press that starts on this collider and keeps
 * moving adds frame time to a hover timer, and each second of that timer advances one of three
 * visible stages while the current stage's sprite fades. Start hides all stages and shows the
 * first. At the third second SetCreamStep hides everything, plays a burst effect and marks the
 * cream removed, after which Update and SetCreamStep do nothing.
 */
using UnityEngine;

public class Cream : MonoBehaviour
{

    /// <summary>
    /// Total rubbing time; each stage lasts a third of it, so 1 second with the default of 3.
    /// </summary>
    private float m_HoverTotalTime = 3f;

    /// <summary>
    /// -1 0 1 2 over
    /// </summary>
    private int m_Step = -1;

    public LayerMask layerMask;
    private Collider2D m_Collider;
    private Vector3 m_LastPoint;
    private bool m_PressOnMe;
    private float m_HoverTime;

    private Transform[] m_StepT;

    void Start()
    {
        m_Collider = GetComponent<Collider2D>();
        m_StepT = new Transform[3];
        m_StepT[0] = transform.Find("Step1");
        m_StepT[1] = transform.Find("Step2");
        m_StepT[2] = transform.Find("Step3");
        m_StepT[0].gameObject.SetActive(false);
        m_StepT[1].gameObject.SetActive(false);
        m_StepT[2].gameObject.SetActive(false);
        SetCreamStep(0);
    }

    void Update()
    {
        if (m_Collider == null || !m_Collider.enabled || m_IsRemoved)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && !InputUtil.CheckMouseOnUI())
        {
            // The press is claimed only when this collider is the first one found under the
            // pointer on the given layers.
            Collider2D[] cts = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), layerMask);
            if (!m_PressOnMe && cts != null && cts.Length > 0 && cts[0] == m_Collider)
            {
                m_PressOnMe = true;
                m_LastPoint = Input.mousePosition;
            }
        }

        if (m_PressOnMe && Input.GetMouseButtonUp(0))
        {
            m_PressOnMe = false;
            m_LastPoint = Vector3.zero;
			AudioManager.Instance.StopMusicByPath("Level_FacialCare/shampoo_use");	

        }

        if (m_PressOnMe)
        {
            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                // Time counts only on frames where the pointer moved, so holding still does not
                // rub the cream away; for example, 1.4 seconds of movement gives step (int)(1.4 /
                // 1) = 1.
                if (m_LastPoint != Input.mousePosition)
                {
                    m_HoverTime += Time.deltaTime;
                    m_LastPoint = Input.mousePosition;

                    int step = (int)(m_HoverTime / (m_HoverTotalTime / 3f));
					AudioManager.Instance.PlayMusic("Level_FacialCare/shampoo_use", 1f, true, false);
                    SetCreamStep(step);
                }

            }
        }

        if (m_CurrentRanderer)
        {
            // Alpha falls linearly across all stages, from 1 with no rubbing to 0 at 3 seconds; at
            // 1.5 seconds it is 0.5.
            m_CurrentRanderer.color = new Color(1, 1, 1, (m_HoverTotalTime - m_HoverTime) / m_HoverTotalTime);
        }

    }

    private SpriteRenderer m_CurrentRanderer;

    private bool m_IsRemoved;

    public void SetCreamStep(int step)
    {
        // Repeated calls with the same step are ignored, so the stage objects are not switched
        // every frame; m_Step starts at -1 so the first call from Start goes through.
        if (m_Step == step || m_IsRemoved)
        {
            return;
        }
        switch (step)
        {
            case 0:
                m_StepT[0].gameObject.SetActive(true);
                m_StepT[1].gameObject.SetActive(false);
                m_CurrentRanderer = m_StepT[0].GetComponent<SpriteRenderer>();
                break;
            case 1:
                m_StepT[0].gameObject.SetActive(false);
                m_StepT[1].gameObject.SetActive(true);
                m_CurrentRanderer = m_StepT[1].GetComponent<SpriteRenderer>();
                break;
            case 2:
                m_StepT[1].gameObject.SetActive(false);
                m_StepT[2].gameObject.SetActive(true);
                m_CurrentRanderer = m_StepT[2].GetComponent<SpriteRenderer>();
                break;
            case 3: // over
                m_StepT[0].gameObject.SetActive(false);
                m_StepT[1].gameObject.SetActive(false);
                m_StepT[2].gameObject.SetActive(false);
                FacialCarePageManager.Instance.quanpingsmallParticle.transform.position = transform.position;
                FacialCarePageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
                m_IsRemoved = true;
                m_PressOnMe = false;
			AudioManager.Instance.StopMusicByPath ("Level_FacialCare/shampoo_use");			
                break;
        }
        m_Step = step;
    }

}
