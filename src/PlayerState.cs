/*
 * The two movement states of a player: idle (0) or running (1).
 */
using UnityEngine;

public enum PlayerState
{
	Iddle,
	Run
}
