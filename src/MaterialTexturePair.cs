/*
 * Pairs a material with a texture. Being Serializable lets Unity store and edit it inside
 * components.
 */
using UnityEngine;

[System.Serializable]
public struct MaterialTexturePair
{
    public Material material;
    public Texture  texture;
}
