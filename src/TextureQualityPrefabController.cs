/*
 * Only stores a public, serialized array of MaterialTexturePair entries.
 */
using UnityEngine;

public class TextureQualityPrefabController : MonoBehaviour
{
	public MaterialTexturePair[] HighQualityTex;
}
