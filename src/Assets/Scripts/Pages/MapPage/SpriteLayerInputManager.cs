/*
 * Polls the mouse button each frame. On press it records the object under the pointer and sends
 * OnDown. On release it sends OnUp with both the pressed and the current object, then OnClick if
 * they are the same non-null object. The messages go only to components on this GameObject.
 */
using UnityEngine;

/// <summary>
/// 精灵层的点击输入：找到指针下的2D碰撞体，
/// 以 OnDown / OnUp / OnClick 消息把 TouchEvent 发给本物体上的脚本
/// </summary>
public class SpriteLayerInputManager : MonoBehaviour {
    public class TouchEvent
    {
        /// <summary>
        /// 按下时指针下的物体
        /// </summary>
        public GameObject pressObject;
        /// <summary>
        /// 当前指针下的物体
        /// </summary>
        public GameObject pointerOnObject;
    }

    GameObject m_PressObject;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Null when nothing is under the pointer; OnDown is still sent.
            m_PressObject = GetPointerOnObject();

            TouchEvent evt = new TouchEvent();
            evt.pressObject = m_PressObject;
            evt.pointerOnObject = m_PressObject;
            SendMessage("OnDown", evt, SendMessageOptions.DontRequireReceiver);
        }

        if (Input.GetMouseButtonUp(0))
        {
            TouchEvent evt = new TouchEvent();
            evt.pressObject = m_PressObject;
            evt.pointerOnObject = GetPointerOnObject();
            // Cleared so the next release without a press carries no stale object.
            m_PressObject = null;
            SendMessage("OnUp", evt, SendMessageOptions.DontRequireReceiver);

            //按下和抬起在同一个物体上才算点击
            if (evt.pressObject != null && evt.pressObject == evt.pointerOnObject)
            {
                // Example: press on A and release over B sends OnUp with A and B and no OnClick;
                // releasing over empty space gives B null.
                SendMessage("OnClick", evt, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// 指针下最前面的碰撞体所在的物体
    /// </summary>
    GameObject GetPointerOnObject()
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D[] cols = Physics2D.OverlapPointAll(pos);
        if (cols.Length > 0)
        {
            // Takes the first collider returned.
            return cols[0].gameObject;
        }
        return null;
    }
}
