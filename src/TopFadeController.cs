/*
 * Fades the arrow sprite in as the scrollable area moves past its start, and keeps it hidden while
 * the area has no content.
 */
using UnityEngine;

public class TopFadeController : MonoBehaviour
{
	public tk2dUIScrollableArea ScrollableArea;	
	public tk2dBaseSprite ArrowSprite;
	
	private float LastScrollValue = 0f;
	
	// Use this for initialization
	void Start ()
	{
		SetAlpha( 0f );
	}

	private void SetAlpha( float alphaValue)
	{
		Color c = ArrowSprite.color;
		c.a = alphaValue;
		ArrowSprite.color = c;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (ScrollableArea.ContentLength <= 0f)
		{
			// -1 marks the empty state, so the alpha is reset once rather than every frame.
			if (LastScrollValue != -1f)
			{
				SetAlpha(0f);
				LastScrollValue = -1f;
			}
		}
		else if (LastScrollValue != ScrollableArea.Value)
		{
			LastScrollValue = ScrollableArea.Value; 
			
			if (LastScrollValue < 0.02f )
			{
				SetAlpha (0f);
			}
			else
			{
				// Alpha rises linearly from 0 at value 0.02 to 1 at 0.12; for example, 0.07 gives
				// 0.5.
				SetAlpha( (LastScrollValue-0.02f) * 10f );
			}
		}
	}
}
