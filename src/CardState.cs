/*
 * The display states of a card. Count equals 4, the number of states.
 */
using UnityEngine;

public enum CardState
{
	AlreadyClaimed,
	ComingSoon,
	Locked,
	Available,
	
	Count
}
