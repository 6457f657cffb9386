using UnityEngine;

/// <summary>
/// Wobbles this object left and right around its z axis from Play on, while the component is
/// enabled.
/// </summary>
public class RotateLeftAndRightObject : MonoBehaviour
{
	public float Angle = 15f;
	public float Period = 1f;

	private bool _isPlaying = false;
	private float _time;
	private Vector3 _baseRotation;

	void Awake()
	{
		_baseRotation = transform.localEulerAngles;
	}

	public void Play()
	{
		_time = 0f;
		_isPlaying = true;
	}

	void Update()
	{
		if (!_isPlaying)
		{
			return;
		}

		_time += Time.deltaTime;
		float z = Angle * Mathf.Sin(_time / Period * 2f * Mathf.PI);
		transform.localEulerAngles = new Vector3(_baseRotation.x, _baseRotation.y, _baseRotation.z + z);
	}
}
