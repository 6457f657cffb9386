/*
 * The four possible outcomes of a duel, numbered 0 to 3.
 */
using UnityEngine;

public enum DuelResult
{
	Win,
	Lose,
	DecreaseLife,
	Spare,
}
