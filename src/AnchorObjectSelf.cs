/*
 * Moves this object once, at start, by half of its own sliced sprite's size toward the chosen
 * anchor side, adding that offset to its current local position. The offset is scaled by the
 * per-axis percentages, by the main camera's size factor at distance one, and by the sprite's
 * scale. Nothing moves when no sliced sprite is attached.
 */
using UnityEngine;

public class AnchorObjectSelf : MonoBehaviour
{
    tk2dSlicedSprite ReferencedObject;

    public tk2dBaseSprite.Anchor Anchor;

    public float AnchorLeftRightPercent = 1;

    public float AnchorTopBottomPercent = 1;

    void Start()
    {
        ReferencedObject = GetComponent<tk2dSlicedSprite>();
        if (ReferencedObject != null)
        {
            float width = ReferencedObject.dimensions.x;
            float height = ReferencedObject.dimensions.y;

            var offsetX = 0f;
            var offsetY = 0f;

            var onePxSizeAtFrustrum = CameraManager.Instance.MainCamera.GetSizeAtDistance(1f);
            // A center anchor gives zero on its axis; MiddleCenter and any other unlisted anchor
            // leave both offsets at zero.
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
            // Example: UpperLeft, width 100, height 40, percents 1, size factor 0.01 and scale 1
            // give offsets of -0.5 and 0.2.
            offsetX = offsetX * 0.5f * AnchorLeftRightPercent * onePxSizeAtFrustrum * ReferencedObject.scale.x;
            offsetY = offsetY * 0.5f * AnchorTopBottomPercent * onePxSizeAtFrustrum * ReferencedObject.scale.y;

            // Because the offset is added to the current position, each run of Start shifts the
            // object again.
            transform.localPosition = new Vector3(transform.localPosition.x + offsetX, transform.localPosition.y + offsetY, transform.localPosition.z);
        }
    }
    void Update()
    {
    }
}
