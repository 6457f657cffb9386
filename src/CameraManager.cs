/*
 * Sets the tk2d camera zoom from the screen-extents height at Start and exposes the extents and
 * the native resolution divided by that zoom.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public tk2dCamera MainCamera;

	static CameraManager _instance = null;
	
	void Awake()
	{
		if(_instance != null)
			return;
        
		_instance = this;
	}
	
	// Use this for initialization
	void Start()
	{
		// For example, a height of 126.22222 gives a zoom factor of 2.
		float scale = (ScreenSize.height) / 63.11111f;
		
		MainCamera.ZoomFactor = scale;
	}
	
    // Update is called once per frame
    void Update ()
	{

	}
	
	public Rect ScreenSize
	{
		get
		{
			return MainCamera.ScreenExtents;
		}
	}
	
	public Vector2 DeviceScreen
	{
		get
		{
			return new Vector2(MainCamera.NativeResolution.x / MainCamera.ZoomFactor, MainCamera.NativeResolution.y / MainCamera.ZoomFactor);
		}
	}
	
	public static CameraManager Instance
	{
		get
		{
			return _instance;	
		}
	}
}
