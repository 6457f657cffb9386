/*
 * Moves a pointer back and forth between positionIn and positionOut with chained 0.6 s iTween
 * legs, and can fade its sprite out. Each finished leg calls MoveStepFinished, which starts the
 * reverse leg while DoMove is true. StopMove therefore halts only after the current leg, while
 * StopItween halts at once. iTween calls MoveStepFinished, OnAlphaValueUpdate and FadeOutFinished
 * by name, so renaming them breaks the loop or fade.
 */
using UnityEngine;

public class FingerPointer : MonoBehaviour 
{
	public Vector3 positionIn;
	public Vector3 positionOut;
	public tk2dBaseSprite sprite;

	private bool DoMove;

	private bool MoveIn;

	private System.Action OnFadeFinishedCallback;

	// Use this for initialization
	void Start () 
	{
	
	}

	public void StartMove()
	{
		DoMove = true;
		MoveIn = true;
		DoMoveAnimation();
	}

	public void StopMove()
	{
		DoMove = false;
	}



	private void DoMoveAnimation ()
	{
		// The first leg after StartMove snaps to positionIn and heads to positionOut; the flip
		// below makes the next leg run in reverse.
		Vector3 startPosition = MoveIn ? positionIn : positionOut;
		Vector3 endPosition = MoveIn ? positionOut : positionIn;
		MoveIn = !MoveIn;

		transform.localPosition = startPosition;
		
		var hash = iTween.Hash(
		"islocal", true,
		"position", endPosition,
		"time", 0.6f,
		"easetype", iTween.EaseType.linear,
		"oncompletetarget", gameObject, "oncomplete", "MoveStepFinished"
		);       
		
		iTween.MoveTo(gameObject, hash);

	}

	private void MoveStepFinished()
    {
		if (DoMove)
		{
	    	DoMoveAnimation();
		}
    }


	public void StopItween()
	{
		
		iTween.Stop(gameObject);

	}

	public void FadeOut(System.Action OnFinishedCallback)
	{
		OnFadeFinishedCallback = OnFinishedCallback;
		
		var hash = iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"time", 0.8f,
			"easetype", iTween.EaseType.linear,
			"onupdatetarget", gameObject, "onupdate", "OnAlphaValueUpdate",
			"oncompletetarget", gameObject, "oncomplete", "FadeOutFinished"
		); 
		
		iTween.ValueTo(gameObject, hash);
	}
	
	public void OnAlphaValueUpdate(float value)
	{
		Color newColor = sprite.color;
		newColor.a = value;
		sprite.color = newColor;
	}
	
	void FadeOutFinished()
	{
		if (OnFadeFinishedCallback != null)
		{
			OnFadeFinishedCallback();
		}
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
