/*
 * Shows a message by writing the text into both the label and its outline, scaling the label and
 * playing ShowAnimation; Hide collapses the object to zero scale at once.
 */
using UnityEngine;

public class GameMessageController : MonoBehaviour 
{
	public ShowHideByScale ShowAnimation;
	public tk2dTextMesh Text;
	public tk2dTextMesh Outline;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void ShowMessage (string _text , System.Action callback = null , bool hide = true , float time = 0.5f , float size = 1.65f)
	{
		// Only the main label is scaled; the outline keeps its own scale.
		Text.scale = Vector3.one * size;

		Text.text = _text;
		Outline.text = _text;

		ShowAnimation.Play(callback , hide , time);
	}

	public void Hide ()
	{
		gameObject.transform.localScale = Vector3.zero;
	}
}
