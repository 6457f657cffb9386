/*
 * Scrolls two sky sprites sideways while playing and leapfrogs them so one always follows the
 * other. When stopped, it snaps them back to a fixed side-by-side layout. Play and Stop only
 * toggle a flag, and Stop also resets positions; Update does the movement each frame.
 */
using UnityEngine;

public class AnimationBackgroundController : MonoBehaviour {

	public tk2dSprite SkyBackground;
	public tk2dSprite SkyBackground2;
    public float BackgroundSpeed;

	private float _height;

	private float _timer = 0.0f;

	private int _amountOfAnimationGreenBars = 0;

	private bool _isPlaying = false;

    public const float GlobalBackgroundSpeed = 1.5f;

    public tk2dSprite GreenPrefab;
	
	void Start () {
	}

	void Update () { 
        if (_isPlaying) 
        {
            // A positive BackgroundSpeed moves both sprites left and a negative one moves them
            // right, in units per second.
            SkyBackground.transform.localPosition = new Vector3(SkyBackground.transform.localPosition.x - Time.deltaTime * BackgroundSpeed, SkyBackground.transform.localPosition.y, SkyBackground.transform.localPosition.z);
            SkyBackground2.transform.localPosition = new Vector3(SkyBackground2.transform.localPosition.x - Time.deltaTime * BackgroundSpeed, SkyBackground2.transform.localPosition.y, SkyBackground2.transform.localPosition.z);
            // Each sprite is checked against the other; the second check sees any jump the first
            // one made.
            CheckScroll(SkyBackground, SkyBackground2);
            CheckScroll(SkyBackground2, SkyBackground);
        }
    }

    void CheckScroll(tk2dSprite sprite, tk2dSprite another)
    {
        // The wrap threshold is the screen width plus a third of this sprite's width. For example,
        // a screen of 10 and a sprite of 15 give 15, so a left-moving sprite jumps once its x
        // drops below -15.
        var width = CameraManager.Instance.ScreenSize.width + sprite.GetUntrimmedBounds().size.x / 3;

        if (sprite.transform.localPosition.x < -width && BackgroundSpeed > 0)
        {
            // The sprite is placed one partner-width to the right of its partner, so the two stay
            // edge to edge.
            sprite.transform.localPosition = new Vector3(another.transform.localPosition.x + another.GetUntrimmedBounds().size.x, sprite.transform.localPosition.y, sprite.transform.localPosition.z);
        }
        else
        {
            if (sprite.transform.localPosition.x > width && BackgroundSpeed < 0)
            {
                sprite.transform.localPosition = new Vector3(another.transform.localPosition.x - another.GetUntrimmedBounds().size.x, sprite.transform.localPosition.y, sprite.transform.localPosition.z);
            }
        }
    }

	public float GetWidth() 
	{
        return CameraManager.Instance.ScreenSize.width;
	}

	public float GetHeight() 
	{
		return GameManager.Instance.Background.GetHeight();
	}

	public void Play() 
	{
		_isPlaying = true;
	}

	public void Stop() 
	{
		_isPlaying = false;
        SkyBackground.transform.localPosition = new Vector3(0, SkyBackground.transform.localPosition.y, SkyBackground.transform.localPosition.z);
        // The second sprite is placed directly to the right of the first, one sprite width from x
        // 0.
        SkyBackground2.transform.localPosition = new Vector3(SkyBackground.transform.localPosition.x + SkyBackground.GetUntrimmedBounds().size.x, SkyBackground.transform.localPosition.y, SkyBackground.transform.localPosition.z);
	}
}
