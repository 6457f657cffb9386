/*
 * Holds one sprite behind an orb and passes tint and uniform-scale requests straight on to it.
 */
using UnityEngine;

public class OrbBackground : MonoBehaviour
{
	public tk2dSprite BackgroundSprite;
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
	}
	
	public void SetColor(Color _newColor)
	{
		BackgroundSprite.color = _newColor;
	}
	
	public void SetNewScale(float _newScale)
	{
		BackgroundSprite.scale = Vector3.one * _newScale;
	}
}
