/*
 * Stretches sprites horizontally to a fraction of the screen width, once at Start; later screen
 * changes are not picked up.
 */
using UnityEngine;

public class RescaleToWidth : MonoBehaviour 
{
    public tk2dBaseSprite BaseSprite;
    public tk2dSlicedSprite SlicedSprite;
    public float Percent = 1.0f;
    
    void Start ()
    {
        if (BaseSprite != null)
        {
            // E.g. a screen width of 20 and an untrimmed sprite width of 10 give a factor of 2;
            // with Percent 0.5 the x scale stays unchanged.
            float factor = CameraManager.Instance.ScreenSize.width / BaseSprite.GetUntrimmedBounds().size.x;
            BaseSprite.scale = new Vector3(BaseSprite.scale.x * factor * Percent,
                                           BaseSprite.scale.y,
                                           BaseSprite.scale.z);
        }

        if (SlicedSprite != null)
        {
            // Dividing by scale.x means the scaled width equals DeviceScreen.x times Percent.
            float width = CameraManager.Instance.DeviceScreen.x / SlicedSprite.scale.x;
            SlicedSprite.dimensions = new Vector2(width * Percent, 
                                                  SlicedSprite.dimensions.y);
        }
    }
    
	void Update ()
    {
	
	}
}
