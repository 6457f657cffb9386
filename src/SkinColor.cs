/*
 * Holds a keyed sound clip with its volume, and the skin colour options. Female skin values start
 * at 100, so their numbers never collide with male ones.
 */
using UnityEngine;

[System.Serializable]
public struct SoundEffectEntry
{    
    public string Key;
    public AudioClip Clip;

    /// <summary>
    /// The Range attribute limits the inspector slider to values from 0 to 1.
    /// </summary>
    [Range(0, 1)]
    public float volume;
}

public enum SkinColor
{
    White_Male,
    Black_Male,
    Red_Male,
    Yellow_Male,
    Dark_Male,

    /// <summary>
    /// Setting 100 explicitly makes the female entries run from 100 to 104. Count is pinned at 5,
    /// so iterating from 0 to Count minus 1 reaches only the male values.
    /// </summary>
    White_Female = 100,
    Black_Female,
    Red_Female,
    Yellow_Female,
    Dark_Female,

    Count = 5
}
