/*
 * Debug shortcut loader: OnGUI compares every GUI event with each configured key combination and,
 * unless SceneChangeManager reports a transition in progress, loads the matching entry's scene.
 */
using UnityEngine;
using System;

[Serializable]
public class KeyEvent
{
	public KeyCode key;
	public bool shift;
	public bool ctrl;
	public bool alt;
	public bool win;
	
	public string KeyboradEvent
	{
		get
		{
			// Builds Unity's key-string form: & for alt, ^ for control, % for command or Windows,
			// # for shift, then the key name.
			return (alt ? "&" : string.Empty) +
				(ctrl ? "^" : string.Empty) + 
					(win ? "%" : string.Empty) + 
						(shift ? "#" : string.Empty) +
							key.ToString();
		}
	}
}

[Serializable]
class SceneLoadInfo
{
	public string sceneName = string.Empty;
	public KeyEvent keyEvent = new KeyEvent();
}
public class DebugSceneLoad : MonoBehaviour {

	[SerializeField]
	private SceneLoadInfo[] scenes = new SceneLoadInfo[0];

	void OnGUI()
	{
		if(!SceneChangeManager.IsWhileTransition)
		{
			foreach(SceneLoadInfo s in scenes)
			{
				if(Event.current.Equals(Event.KeyboardEvent(s.keyEvent.KeyboradEvent)))
				{
					SceneChangeManager.LoadLevel(s.sceneName, null);
				}
			}
		}
	}
}
