/*
 * The side on which a stadium is placed on the map, numbered 0 to 3.
 */
using UnityEngine;

public enum MapStadiumPositionType
{
    top,
    bottom,
    left,
    right
}
