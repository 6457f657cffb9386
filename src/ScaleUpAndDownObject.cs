using UnityEngine;

/// <summary>
/// Pulses this object's scale up and down around the scale it had when the component was added,
/// until the component is removed.
/// </summary>
public class ScaleUpAndDownObject : MonoBehaviour
{
	public float Amount = 0.15f;
	public float Period = 0.6f;

	private float _time;
	private Vector3 _baseScale;

	void Awake()
	{
		_baseScale = transform.localScale;
	}

	void Update()
	{
		_time += Time.deltaTime;
		transform.localScale = _baseScale * (1f + Amount * Mathf.Sin(_time / Period * 2f * Mathf.PI));
	}
}
