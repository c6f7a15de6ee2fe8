using UnityEngine;

public class SynaLinePostion : MonoBehaviour
{
    public Transform m_Link;
    public Transform m_Target;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
}
