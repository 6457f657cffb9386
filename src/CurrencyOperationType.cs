/*
 * Records whether a currency change was earned (0) or bought (1).
 */
using UnityEngine;

public enum CurrencyOperationType
{
	earned = 0,
	bought = 1
}
