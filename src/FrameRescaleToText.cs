/*
 * Widens a sliced dialog frame to fit a text mesh. The estimated text width times 40 is clamped to
 * MinX..MaxX and becomes the frame's x dimension, with y unchanged. It runs at start and whenever
 * resize is set.
 */
using UnityEngine;

public class FrameRescaleToText : MonoBehaviour {
	public tk2dTextMesh ReferencedText;
	public tk2dSlicedSprite DialogFrame;
	public float ModifierX;
	public float MinX = 100.0f;
	public float MaxX = 2000.0f;
	public bool resize;

	public Vector2 BaseDialogSize;

	// Use this for initialization
	void Start () {
		Resize();
	}
	
	// Update is called once per frame
	void Update () {
		if (resize) {
			resize = false;
			Resize();
		}
	}

	public void Resize() {
		_Resize();
		// The resize runs again after a 0.01 second wait, not only immediately.
		Utils.WaitForSecondsUtils(this, 0.01f, () => {
			_Resize();
		});
	}

	private void _Resize() {
		Vector3 bounds = ReferencedText.GetEstimatedMeshBoundsForString(ReferencedText.text).size;
		var calculatedSize = BaseDialogSize;
		// A text 3 units wide gives 120, kept as is; 1 unit gives 40, which is raised to MinX 100.
		var heightSize = bounds.x * 40;
		
		DialogFrame.dimensions = new Vector2(Mathf.Clamp(heightSize, MinX, MaxX),
		                                     DialogFrame.dimensions.y);
	}
}
