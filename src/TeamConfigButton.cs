/*
 * Shows a tab button in one of three states, each with its own sprite. The label is hidden only
 * when disabled. The active tab is raised to local y 0.5, while the others sit at 0.
 */
using UnityEngine;

public class TeamConfigButton : MonoBehaviour
{
	public TeamConfigButtonState State;
	public tk2dBaseSprite Sprite;
	public tk2dTextMesh Text; 
		
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void SetState(TeamConfigButtonState state)
	{
		this.State = state;
		
		// Any other state value updates State but leaves the sprite, label and position unchanged.
		switch (state)
		{
		case TeamConfigButtonState.Active:
			Sprite.SetSprite("tab_on");
			Text.gameObject.SetActive(true);
			transform.localPosition = new Vector3(transform.localPosition.x, 0.5f, transform.localPosition.z);
			break;
		case TeamConfigButtonState.Inactive:
			Sprite.SetSprite("tab_off");
			Text.gameObject.SetActive(true);
			transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);
			break;
		case TeamConfigButtonState.Disabled:
			Sprite.SetSprite("tab_locked");
			Text.gameObject.SetActive(false);
			transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);
			break;
		}
	}

	/// <summary>
	/// Raises the tab without changing State, the sprite or the label.
	/// </summary>
	public void SetTabAsActive()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, 0.5f, transform.localPosition.z);
	}
}
