/*
 * Supplies one lazily created shared instance, built on the first read of Instance, plus string
 * constants that name events.
 */
using UnityEngine;

public class GameManager {
	private static GameManager m_Instance;

	public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
	public const string EVENT_UNLOCK_LEVEL = "event_unlock_level";
	public const string EVENT_POPUP = "event_popup";
	/// <summary>
	/// Unlike the others, this value is upper case and equals its name.
	/// </summary>
	public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";

	public static GameManager Instance {
		get {
			if( m_Instance == null ) {
				m_Instance = new GameManager( );
			}
			return m_Instance;
		}
	}
}
