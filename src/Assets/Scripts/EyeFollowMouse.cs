/*
 * Eases the object's local position toward a cursor-driven offset while the left button is held,
 * within a box set at Start, and back to the start otherwise.
 */
using UnityEngine;

public class EyeFollowMouse : MonoBehaviour {
	public float radiusX = 1;
	public float radiusY = 1;

	public float followDamp = 2;
	public float backDamp = 10;

	Vector3 m_Pos;

	float m_MinX;
	float m_MinY;
	float m_MaxX;
	float m_MaxY;

	/// <summary>
	/// The clamp box spans radiusX and radiusY on either side of the starting local position.
	/// </summary>
	void Start () {
		m_Pos = transform.localPosition;
		m_MaxX = m_Pos.x + radiusX;
		m_MaxY = m_Pos.y + radiusY;
		m_MinX = m_Pos.x - radiusX;
		m_MinY = m_Pos.y - radiusY;
	}
	
	void Update () {
		if(Input.GetMouseButton(0)) {
			Vector3 m_MousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
			m_MousePos = m_MousePos.normalized;
			// Rotates the unit direction a quarter turn: a cursor straight right, (1,0), becomes
			// (0,1) and pushes the object upward.
			m_MousePos = new Vector3( -m_MousePos.y, m_MousePos.x, m_MousePos.z);
			Vector3 pos = (transform.localPosition + m_MousePos);
			pos.x = Mathf.Clamp(pos.x, m_MinX, m_MaxX);
			pos.y = Mathf.Clamp(pos.y, m_MinY, m_MaxY);
			pos.z = transform.localPosition.z;
			transform.localPosition = Vector3.Lerp(transform.localPosition, pos,  followDamp * Time.deltaTime);
		} else {
			transform.localPosition = Vector3.Lerp(transform.localPosition, m_Pos, backDamp * Time.deltaTime);
		}
	}
}
