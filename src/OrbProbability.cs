/*
 * Holds one orb color paired with a float probability value.
 */
using UnityEngine;

public struct OrbProbability {
	public OrbColor Color;
	public float Probability;

	public OrbProbability (OrbColor Color, float Probability) {
		this.Color = Color;
		this.Probability = Probability;
	}
}
