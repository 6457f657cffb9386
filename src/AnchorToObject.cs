/*
 * Places this object at half of a referenced sliced sprite's size toward the chosen anchor, using
 * the same scaling as AnchorObjectSelf. Unlike that class, it replaces the local x and y instead
 * of adding to them, and keeps only z. Setting rebuild reruns the placement on the next frame.
 */
using UnityEngine;

public class AnchorToObject : MonoBehaviour
{
    public tk2dSlicedSprite ReferencedObject;

    public tk2dBaseSprite.Anchor Anchor;

    public bool rebuild;

    public float AnchorLeftRightPercent = 1;

    public float AnchorTopBottomPercent = 1;

	void Start () {
        // Without a referenced sprite, the object stays where it is.
        if (ReferencedObject != null)
        {
            float width = ReferencedObject.dimensions.x;
            float height = ReferencedObject.dimensions.y;

            var offsetX = 0f;
            var offsetY = 0f;

            // Size factor of the main camera at distance one, which converts sprite dimensions
            // into the offset's units.
            var onePxSizeAtFrustrum = CameraManager.Instance.MainCamera.GetSizeAtDistance(1f);
            switch (Anchor)
            {
                case tk2dBaseSprite.Anchor.LowerCenter:
                    offsetX = 0;
                    offsetY = -height;
                    break;
                case tk2dBaseSprite.Anchor.LowerLeft:
                    offsetX = -width;
                    offsetY = -height;
                    break;
                case tk2dBaseSprite.Anchor.LowerRight:
                    offsetX = width;
                    offsetY = -height;
                    break;
                case tk2dBaseSprite.Anchor.MiddleLeft:
                    offsetX = -width;
                    break;
                case tk2dBaseSprite.Anchor.MiddleRight:
                    offsetX = width;
                    break;
                case tk2dBaseSprite.Anchor.UpperCenter:
                    offsetY = height;
                    break;
                case tk2dBaseSprite.Anchor.UpperLeft:
                    offsetX = -width;
                    offsetY = height;
                    break;
                case tk2dBaseSprite.Anchor.UpperRight:
                    offsetX = width;
                    offsetY = height;
                    break;
                default:
                    break;
            }
            offsetX = offsetX * 0.5f * AnchorLeftRightPercent * onePxSizeAtFrustrum * ReferencedObject.scale.x;
            offsetY = offsetY * 0.5f * AnchorTopBottomPercent * onePxSizeAtFrustrum * ReferencedObject.scale.y;

            // Because x and y are overwritten, repeated rebuilds give the same position while the
            // sprite data is unchanged.
            transform.localPosition = new Vector3(offsetX, offsetY, transform.localPosition.z);
        }
	}
	
	void Update () {
        if (rebuild)
        {
            // Cleared first so that each request triggers exactly one placement.
            rebuild = false;
            Start();
        }
	}
}
