/*
 * Records the object's starting x scale, ignores clicks on it, and offers a coroutine that only
 * waits 1.5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class LogoController : MonoBehaviour,IPointerClickHandler {

	private float m_sc;
	// Use this for initialization
	void Start () {
		m_sc = transform.localScale.x;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}

    public IEnumerator WaitClickFinish()
    {
        yield return new WaitForSeconds(1.5f);
    } 
}
