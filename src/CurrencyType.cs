/*
 * Currency kinds, with explicit values: hard 0, soft 1, realMoney 2.
 */
using UnityEngine;

public enum CurrencyType
{
    hard = 0,
    soft = 1,
    realMoney = 2
}
