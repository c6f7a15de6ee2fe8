/*
 * Component that only stores a Transform reference to another object.
 */
using UnityEngine;

public class ColliderLink : MonoBehaviour
{
    //参照另一个对象
    public Transform m_LinkObject;
}
