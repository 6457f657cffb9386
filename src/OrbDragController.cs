using System;
using UnityEngine;

/// <summary>
/// Moves one board orb: drops it onto its slot (Orb.CurrentPosition), swaps it with a dragged orb
/// and sends a released orb back to its slot. Moves take MoveTime seconds of scaled game time
/// whatever the distance, so orbs started together land together. Only x and y move; z is kept.
/// </summary>
public class OrbDragController : MonoBehaviour
{
	public float MoveTime = 0.3f;

	private Orb _orb;
	private bool _isMoving = false;
	private bool _isSwapMove = false;
	private Vector3 _from;
	private float _elapsed;
	private bool _bounce;
	private Action _onPlaced;

	public bool IsWhileSwapAnimation
	{
		get { return _isMoving && _isSwapMove; }
	}

	private Orb Orb
	{
		get
		{
			if (_orb == null)
			{
				// The controller sits on the orb or on a child of it.
				Transform t = transform;
				while (t != null && _orb == null)
				{
					_orb = t.GetComponent<Orb>();
					t = t.parent;
				}
			}
			return _orb;
		}
	}

	/// <summary>
	/// Moves the orb onto its slot, falling (with a bounce at the end) when isFalling is set, then
	/// calls back. Without animation it is put there at once.
	/// </summary>
	public void SetOrbOnPlace(Action callback, bool isFalling, bool withAnimation)
	{
		StartMove(callback, isFalling, withAnimation, false);
	}

	/// <summary>
	/// The dragged orb has moved onto this one: the two exchange slots on the board and this orb
	/// moves into the slot the dragged orb left. The dragged orb stays under the finger.
	/// </summary>
	public void Swap(Orb draggedOrb)
	{
		Orb orb = this.Orb;
		int row = orb.CurrentRow;
		int column = orb.CurrentColumn;
		Vector3 position = orb.CurrentPosition;

		orb.CurrentRow = draggedOrb.CurrentRow;
		orb.CurrentColumn = draggedOrb.CurrentColumn;
		orb.CurrentPosition = draggedOrb.CurrentPosition;
		OrbsManager.Instance.Board[orb.CurrentRow, orb.CurrentColumn] = orb;

		draggedOrb.CurrentRow = row;
		draggedOrb.CurrentColumn = column;
		draggedOrb.CurrentPosition = position;
		OrbsManager.Instance.Board[row, column] = draggedOrb;

		StartMove(null, false, true, true);
	}

	/// <summary>
	/// The finger let go of this orb (or its time ran out): it is no longer dragged and goes back
	/// to its slot.
	/// </summary>
	public void ButtonRelease()
	{
		Orb.IsCurrentlySelected = false;
		StartMove(null, false, true, false);
	}

	private void StartMove(Action callback, bool bounce, bool withAnimation, bool isSwap)
	{
		// A move that replaces an unfinished one keeps its callback, so every caller still hears
		// when the orb has settled.
		_onPlaced = _isMoving ? _onPlaced + callback : callback;
		_bounce = bounce;
		_isSwapMove = isSwap;
		_from = Orb.transform.localPosition;
		_elapsed = 0f;
		_isMoving = true;

		if (!withAnimation)
		{
			Step(MoveTime);
		}
	}

	void Update()
	{
		if (_isMoving)
		{
			Step(Time.deltaTime);
		}
	}

	private void Step(float deltaTime)
	{
		_elapsed += deltaTime;
		float t = MoveTime > 0f ? Mathf.Clamp01(_elapsed / MoveTime) : 1f;
		float eased = _bounce ? BounceOut(t) : t;

		Transform orbTransform = Orb.transform;
		Vector3 target = Orb.CurrentPosition;
		orbTransform.localPosition = new Vector3(Mathf.Lerp(_from.x, target.x, eased),
			Mathf.Lerp(_from.y, target.y, eased), orbTransform.localPosition.z);

		if (t >= 1f)
		{
			Action callback = _onPlaced;
			_isMoving = false;
			_onPlaced = null;
			if (callback != null)
			{
				callback();
			}
		}
	}

	/// <summary>
	/// Ease that lands at 1 with two small rebounds.
	/// </summary>
	private static float BounceOut(float t)
	{
		if (t < 0.7f)
		{
			return (t / 0.7f) * (t / 0.7f);
		}
		if (t < 0.9f)
		{
			float u = (t - 0.8f) / 0.1f;
			return 1f - 0.06f * (1f - u * u);
		}
		float v = (t - 0.95f) / 0.05f;
		return 1f - 0.015f * (1f - v * v);
	}
}
