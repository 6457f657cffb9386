/*
 * Toggles a button between active and dimmed: active enables the collider and sets alpha 1, dimmed
 * disables it and sets alpha 0.3 on every non-null sprite and text mesh, keeping RGB.
 */
using UnityEngine;

public class HalfiVisibleButtonController : MonoBehaviour {
	public tk2dBaseSprite[] sprites;
	public tk2dTextMesh[] textMeshes;
	public BoxCollider collider;

	public void ShowButton(bool isFullVisible){
		collider.enabled = isFullVisible;
		
		float newAlpha = isFullVisible ? 1.0f : 0.3f;
		
		for (int i=0; i<sprites.Length; i++){
			if(sprites[i] != null)
				sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, newAlpha); 
		}
		
		for (int i=0; i<textMeshes.Length; i++){
			if(textMeshes[i] != null)
				textMeshes[i].color = new Color(textMeshes[i].color.r, textMeshes[i].color.g, textMeshes[i].color.b, newAlpha); 
		}
	}
}
