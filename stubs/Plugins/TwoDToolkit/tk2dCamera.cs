// Stand-in for 2D Toolkit's camera (tk2dCamera, tk2dCameraSettings): a pixel-perfect orthographic
// camera described by its native resolution, pixels per meter and zoom; renders nothing. With no
// real screen, the screen is taken to be the native resolution.
using UnityEngine;

[System.Serializable]
public class tk2dCameraSettings
{
	// The game's collections are laid out at 32 pixels per unit (FacebookDuelPopupController).
	public const float DefaultPixelsPerMeter = 32f;

	public float orthographicPixelsPerMeter = DefaultPixelsPerMeter;
}

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 640;
	public int nativeResolutionHeight = 960;
	public tk2dCameraSettings cameraSettings = new tk2dCameraSettings();

	[SerializeField] float zoomFactor = 1f;
	static tk2dCamera _instance;

	public static tk2dCamera Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (tk2dCamera)FindObjectOfType(typeof(tk2dCamera));
			}
			return _instance;
		}
	}

	protected void Awake()
	{
		_instance = this;
		if (GetComponent<Camera>() == null)
		{
			gameObject.AddComponent<Camera>();
		}
	}

	public tk2dCameraSettings CameraSettings
	{
		get { return cameraSettings; }
	}

	public Vector2 NativeResolution
	{
		get { return new Vector2(nativeResolutionWidth, nativeResolutionHeight); }
	}

	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; }
	}

	/// <summary>The visible area in world units, centred on the camera.</summary>
	public Rect ScreenExtents
	{
		get
		{
			float unitsPerPixel = GetSizeAtDistance(1f);
			float width = nativeResolutionWidth * unitsPerPixel;
			float height = nativeResolutionHeight * unitsPerPixel;
			return new Rect(-width * 0.5f, -height * 0.5f, width, height);
		}
	}

	/// <summary>World size of one screen pixel (orthographic, so the distance does not matter).</summary>
	public float GetSizeAtDistance(float distance)
	{
		return 1f / (cameraSettings.orthographicPixelsPerMeter * zoomFactor);
	}
}
