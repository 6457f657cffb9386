/*
 * Shows exactly one of two stadium effect objects, the first when value is true and the second
 * when false, and does nothing unless both are assigned.
 */
using UnityEngine;

public class StadiumController : MonoBehaviour
{
	public tk2dSprite BaseSprite;

	public GameObject stadiumEffectOne;

	public GameObject stadiumEffectTwo;

	public string AnimationClipName = "Stadium_1";

	public void ShowStadiumEffects(bool value)
	{
		if(stadiumEffectOne!=null && stadiumEffectTwo!=null)
		{
			stadiumEffectOne.SetActive(value);
			stadiumEffectTwo.SetActive(!value);	
		}	
	}
}
