/*
 * Animates a five-part star badge. The star flies from its slot to a center point while spinning
 * and scaling. It then reveals one new part per pass, each with a glow pulse, a particle burst and
 * a sound, until the stored progress reaches the target. Finally it flies back and asks the
 * evolve-stars controller to show unlocked stars. Steps are chained through iTween completion
 * callbacks and a timed wait, so the start transform and both progress values live in fields
 * between steps. Init sets the visible parts without animation.
 */
using System.Collections;
using UnityEngine;

public class StarAnimationController : MonoBehaviour
{
	public tk2dBaseSprite StarBackground;
	public tk2dBaseSprite Glow;
	public Vector3 starSlotPosition;
	
	/// <summary>
	/// Parts are revealed by index in order, so the array order is the fill order.
	/// </summary>
	public tk2dBaseSprite[] StarParts = new tk2dBaseSprite[5];

	private Vector3 CenterPosition = Vector3.zero;
	private Vector3 centerScale = Vector3.one;
	
	private Vector3 StartPosition;
	private Vector3 StartScale;
	
	private int StarProgress = 0;
	private int NewStarProgress;
	
	public EvolveStarsController evolveStarsController;
	public ParticleSystem particleSmall;

	public tk2dSpriteAnimator StarsParticleEffect;

	public void Init(int starProgress)
	{
		ForceShowStarProgress(starProgress);
	}
	
	void ForceShowStarProgress(int progress)
	{
		// Parts below the progress index are shown and the rest hidden. For example, progress 3
		// shows parts 0 to 2.
		StarProgress = progress;
		for(int i = 0 ; i < StarParts.Length ; i++)
		{
			if(i < progress)
			{
				StarParts[i].gameObject.SetActive(true);
			}
			else
			{
				StarParts[i].gameObject.SetActive(false);
			}
		}
		
	}
	
	/// <summary>
	/// Also called by name as the iTween update target in ShowStarOnAlpha.
	/// </summary>
	public void SetStarAlpha(float alphaValue)
	{
		for(int i = 0 ; i < StarParts.Length ; i++)
		{
			Color newColor = StarParts[i].color;
			newColor.a = alphaValue;
			StarParts[i].color = newColor;
		}
		Color newColor2 = StarBackground.color;
		newColor2.a = alphaValue;
		StarBackground.color = newColor2;
	}
	
	public void ShowStarOnAlpha()
	{
		SetStarAlpha(0);
		Hashtable hashValues = iTween.Hash("from", 0, "to", 1f, "time", 0.20f, "easetype", iTween.EaseType.linear.ToString() , "onupdatetarget", this.gameObject, "onupdate", "SetStarAlpha");
		iTween.ValueTo(this.gameObject, hashValues);
	}
	
	public void PlayStarAnimation(int newProgress)
	{
		Debug.LogWarning("PlayStarAnimation new progress " + newProgress);
		AudioManager.Instance.PlaySFX(SoundEffects.StarFlyIn);
		
		StartPosition = this.gameObject.transform.localPosition;
		StartScale = this.gameObject.transform.localScale;
		
		NewStarProgress = newProgress;
		// Negating the parent's local x offsets the star against its parent's horizontal position,
		// while y and z are fixed values.
		CenterPosition = new Vector3(-transform.parent.localPosition.x,-8.0f,-0.05f);
		Hashtable hashValues = iTween.Hash("islocal", true, "z", 718f, "easetype", iTween.EaseType.easeInCirc.ToString() , "time", 0.7f);
		iTween.RotateTo(this.gameObject, hashValues);
		
		// Only the scale tween reports completion. All three tweens last 0.7 seconds, so it fires
		// when the fly-in ends.
		Hashtable hashValuesScale = iTween.Hash("islocal", true, "scale", centerScale, "easetype", iTween.EaseType.easeInCirc.ToString() , "time", 0.7f, "oncomplete", "MoveCenterAnimationFinished", "oncompletetarget", this.gameObject);
		iTween.ScaleTo(this.gameObject, hashValuesScale);
		
		Hashtable hash = iTween.Hash("islocal", true, "position", CenterPosition, "easetype", iTween.EaseType.easeInCirc.ToString() , "time", 0.7f);
		iTween.MoveTo(this.gameObject, hash);
	}
	
	void MoveCenterAnimationFinished()
	{
		ShowParts();
	}
	
	void ShowParts()
	{
		Debug.LogWarning("StarProgress " + StarProgress + " newProgress " + NewStarProgress);
		// The glow's completion raises StarProgress about 0.25 seconds in, before the 0.6-second
		// wait re-checks. For example, going from 2 to 4 reveals parts 2 and 3, and the third
		// check flies back.
		if(StarProgress < NewStarProgress)
		{
			Debug.LogWarning("ShowStar and glow ");
			
			ShowGlow();

			StarsParticleEffect.gameObject.SetActive(true);
			StarsParticleEffect.Play();
			// Assigning the handler replaces any earlier one rather than adding another.
			StarsParticleEffect.AnimationCompleted = HideStarsParticleEffect;

			Utils.WaitForSecondsUtils(this, 0.6f, ()=>
			{
				ShowParts();
			});
		}
		else
		{
			BackToPreviousPosition();
		}
	}

	void HideStarsParticleEffect(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		StarsParticleEffect.gameObject.SetActive(false);
	}

	void ShowGlow()
	{
		GlowOnAlphaChange(0.3f);
		Hashtable hashValues = iTween.Hash("from", 0.3, "to", 1f, "time", 0.2f, "delay", 0.05f , "easetype", iTween.EaseType.linear.ToString() , "onupdatetarget", this.gameObject, "onupdate", "GlowOnAlphaChange", "oncompletetarget", this.gameObject, "oncomplete", "HideGlow");
		iTween.ValueTo(this.gameObject, hashValues);
	}
	
	void HideGlow()
	{
		//play star sound
		if(StarProgress < 5)
		{
			// The sound and the part both use the current progress as their index, then progress
			// advances by one.
			AudioManager.Instance.PlaySFX(SoundEffects.StarSegment[StarProgress]);
			
			StarParts[StarProgress].gameObject.SetActive(true);
			StarProgress++;
		}
		
		GlowOnAlphaChange(1f);
		Hashtable hashValues = iTween.Hash("from", 1, "to", 0.3f, "time", 0.2f, "easetype", iTween.EaseType.linear.ToString() , "onupdatetarget", this.gameObject, "onupdate", "GlowOnAlphaChange");
		iTween.ValueTo(this.gameObject, hashValues);
	}
	
	void ShowGlowNewPlayer()
	{
		GlowOnAlphaChange(0.3f);
		Hashtable hashValues = iTween.Hash("from", 0.3, "to", 1f, "time", 0.2f, "delay", 0.05f , "easetype", iTween.EaseType.linear.ToString() , "onupdatetarget", this.gameObject, "onupdate", "GlowOnAlphaChange", "oncompletetarget", this.gameObject, "oncomplete", "HideGlowNewPlayer");
		iTween.ValueTo(this.gameObject, hashValues);
	}
	
	void HideGlowNewPlayer()
	{
		GlowOnAlphaChange(1f);
		Hashtable hashValues = iTween.Hash("from", 1, "to", 0.3f, "time", 0.2f, "easetype", iTween.EaseType.linear.ToString() , "onupdatetarget", this.gameObject, "onupdate", "GlowOnAlphaChange");
		iTween.ValueTo(this.gameObject, hashValues);
	}
	
	void GlowOnAlphaChange(float value)
	{
		Color newColor = Glow.color;
		newColor.a = value;
		Glow.color = newColor;
	}
	
	void BackToPreviousPosition()
	{
		Debug.LogWarning("BackToPreviousPosition ");
		AudioManager.Instance.PlaySFX(SoundEffects.StarFlyIn);
		
		// All three return tweens wait 0.35 seconds and last 1 second. Only the scale tween's
		// completion triggers the finish step.
		Hashtable hashValues = iTween.Hash("delay", 0.35f , "islocal", true, "position", StartPosition, "easetype", iTween.EaseType.easeInCirc.ToString(), "time", 1f);
		iTween.MoveTo(this.gameObject, hashValues);
		
		Hashtable hashValues2 = iTween.Hash("delay", 0.35f , "islocal", true, "z", -360f, "easetype", iTween.EaseType.easeInCirc.ToString(), "time", 1f);
		iTween.RotateTo(this.gameObject, hashValues2);
		
		Hashtable hashValuesScale = iTween.Hash("delay", 0.35f , "islocal", true, "scale", StartScale, "easetype", iTween.EaseType.easeInCirc.ToString() , "time", 1f, "oncomplete", "BackToPreviousPositionFinished", "oncompletetarget", this.gameObject);
		iTween.ScaleTo(this.gameObject, hashValuesScale);
	}
	
	/// <summary>
	/// ShowGlowNewPlayer pulses the glow without revealing a part, so progress stays as shown.
	/// </summary>
	void BackToPreviousPositionFinished()
	{
		ShowGlowNewPlayer();

		StarsParticleEffect.gameObject.SetActive(true);
		StarsParticleEffect.Play();
		StarsParticleEffect.AnimationCompleted = HideStarsParticleEffect;

		// This runs only after the star is back at its stored start position and scale.
		evolveStarsController.ShowUnlockedStars();
	}
	
	public void ShowNewPlayerStar()
	{
		// Pulses the glow and plays the small particles without moving the star or changing its
		// progress.
		ShowGlowNewPlayer();
		particleSmall.Play();
	}
}
