/*
 * Character gender, with Unknown (value 2) as the last option.
 */
using UnityEngine;

public enum GenderType
{
    Male,
    Female,
    Unknown,
}
