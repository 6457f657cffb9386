/*
 * The usable power-ups. Count equals 5, the number of power-ups.
 */
using UnityEngine;

public enum PowerUpType
{
	Shuffle,
	ExtraTime,
	MagicSkill,
	Whistle,
	RedCard,

	Count
}
