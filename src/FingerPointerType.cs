/*
 * The side a pointing finger indicator points toward, numbered 0 to 3.
 */
using UnityEngine;

public enum FingerPointerType
{
    top,
    bottom,
    left,
    right
}
