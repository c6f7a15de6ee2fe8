/*
 * Keeps one static list of parameterless callbacks per event name. AddListener appends to the
 * list, creating it on first use and allowing duplicates. RemoveListener drops one matching entry.
 * DispatchEvent calls a name's listeners in registration order, and does nothing for a name never
 * registered.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 全局消息：按事件名注册/移除/派发监听
/// </summary>
public static class Messenger
{
    static Dictionary<string, List<Action>> m_Listeners = new Dictionary<string, List<Action>>();

    public static void AddListener(string eventName, Action listener)
    {
        List<Action> list;
        if (!m_Listeners.TryGetValue(eventName, out list))
        {
            list = new List<Action>();
            m_Listeners.Add(eventName, list);
        }
        list.Add(listener);
    }

    public static void RemoveListener(string eventName, Action listener)
    {
        List<Action> list;
        if (m_Listeners.TryGetValue(eventName, out list))
        {
            list.Remove(listener);
        }
    }

    public static void DispatchEvent(string eventName)
    {
        List<Action> list;
        if (!m_Listeners.TryGetValue(eventName, out list))
        {
            return;
        }
        // 派发过程中监听可能被移除，按快照逐个调用，已移除的跳过
        Action[] snapshot = list.ToArray();
        for (int i = 0; i < snapshot.Length; i++)
        {
            // Listeners added during a dispatch wait for the next one, and a listener registered
            // twice runs twice.
            if (list.Contains(snapshot[i]))
            {
                snapshot[i]();
            }
        }
    }
}
