/*
 * Holds an inspector-assigned array of tk2d sprite collections and has no behavior.
 */
using UnityEngine;

public class SpriteCollectionsPrefabController : MonoBehaviour
{
    public tk2dSpriteCollectionData[] SpriteCollections;

}
