/*
 * Shows a short text pop-up that keeps itself inside the screen width. It grows from zero, pulses
 * slightly, shrinks and destroys its own GameObject. Show starts a chain of iTween scale tweens
 * whose oncomplete names run Display, Hide and Remove in turn, taking about 0.5 s.
 */
using System;
using System.Collections;
using UnityEngine;

public class ComboMessageController : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Uses the current text's width, so SetText should come first. With a 200-wide screen and
	/// 40-wide text, x = -95 would reach -115, past the -100 edge, so x becomes -100 + 20.4 =
	/// -79.6.
	/// </summary>
	public void SetPosition(Vector3 _position)
	{
		Vector3 size = this.Text.GetEstimatedMeshBoundsForString(this.Text.text).size;
		if (_position.x - size.x * 0.5f < -CameraManager.Instance.ScreenSize.width * 0.5f)
		{
			_position.x = -CameraManager.Instance.ScreenSize.width * 0.5f + size.x * 0.51f;
		}
		if (_position.x + size.x * 0.5f > CameraManager.Instance.ScreenSize.width * 0.5f)
		{
			_position.x = CameraManager.Instance.ScreenSize.width * 0.5f - size.x * 0.51f;
		}
		base.transform.localPosition = new Vector3(_position.x, _position.y, _position.z);
	}

	public void Show()
	{
		base.gameObject.transform.localScale = Vector3.zero;
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			Vector3.one,
			"time",
			0.2f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"Display"
		});
		iTween.ScaleTo(base.gameObject, args);
	}

	private void Display()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			Vector3.one * 1.01f,
			"time",
			0.15f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"Hide"
		});
		iTween.ScaleTo(base.gameObject, args);
	}

	private void Hide()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			Vector3.zero,
			"time",
			0.15f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"Remove"
		});
		iTween.ScaleTo(base.gameObject, args);
	}

	private void Remove()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void SetText(string _text)
	{
		this.Text.text = _text;
	}

	public tk2dTextMesh Text;
}
