using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ball on the map's dotted path: it sits on the dot of the last unlocked stadium and, when a
/// new stadium unlocks, travels along the path dots to the new stadium's dot in MoveTime seconds.
/// </summary>
public class MapPathController : MonoBehaviour
{
	private static MapPathController _instance = null;
	public static MapPathController Instance { get { return _instance; } }

	public GameObject Ball;
	public float MoveTime = 2f;

	private int _stadiumIndex = -1;

	void Awake()
	{
		if (_instance != null) return;

		_instance = this;
	}

	/// <summary>
	/// Puts the ball on the stadium's dot at once; with no such stadium (e.g. -1, none unlocked)
	/// the ball is hidden.
	/// </summary>
	public void ForcePutBallOnStadiumDot(int stadiumIndex)
	{
		StopAllCoroutines();
		_stadiumIndex = stadiumIndex;

		if (stadiumIndex < 0 || stadiumIndex >= MapMenuManager.Instance.MapStadiums.Count)
		{
			Ball.SetActive(false);
			return;
		}

		Ball.SetActive(true);
		PutBall(DotPosition(stadiumIndex));
	}

	public void MoveTo(int mapIndex, Action onArrived)
	{
		List<Vector3> points = PathPoints(_stadiumIndex, mapIndex);
		_stadiumIndex = mapIndex;

		Ball.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(MoveAlong(points, onArrived));
	}

	private Vector3 DotPosition(int stadiumIndex)
	{
		return MapMenuManager.Instance.MapStadiums[stadiumIndex].DotSprite.transform.position;
	}

	/// <summary>
	/// From the ball, through the path dots between the two stadiums' dots (DotOnPathIndex), to the
	/// target stadium's dot. Without path dots the ball goes straight.
	/// </summary>
	private List<Vector3> PathPoints(int fromIndex, int toIndex)
	{
		List<Vector3> points = new List<Vector3>();
		points.Add(Ball.transform.position);

		MapStadiumController target = MapMenuManager.Instance.MapStadiums[toIndex];
		if (fromIndex >= 0 && target.dotPathEditTool != null)
		{
			List<GameObject> dots = target.dotPathEditTool.DotList;
			int from = MapMenuManager.Instance.MapStadiums[fromIndex].DotOnPathIndex;
			int to = target.DotOnPathIndex;
			int step = to >= from ? 1 : -1;
			for (int i = from; i != to + step; i += step)
			{
				if (i >= 0 && i < dots.Count && dots[i] != null)
				{
					points.Add(dots[i].transform.position);
				}
			}
		}

		points.Add(DotPosition(toIndex));
		return points;
	}

	private IEnumerator MoveAlong(List<Vector3> points, Action onArrived)
	{
		float length = 0f;
		for (int i = 1; i < points.Count; i++)
		{
			length += Vector3.Distance(points[i - 1], points[i]);
		}

		float elapsed = 0f;
		while (elapsed < MoveTime)
		{
			PutBall(PointAt(points, length * elapsed / MoveTime));
			yield return null;
			elapsed += Time.deltaTime;
		}
		PutBall(points[points.Count - 1]);

		if (onArrived != null)
		{
			onArrived();
		}
	}

	private Vector3 PointAt(List<Vector3> points, float distance)
	{
		for (int i = 1; i < points.Count; i++)
		{
			float segment = Vector3.Distance(points[i - 1], points[i]);
			if (distance <= segment && segment > 0f)
			{
				return Vector3.Lerp(points[i - 1], points[i], distance / segment);
			}
			distance -= segment;
		}
		return points[points.Count - 1];
	}

	/// <summary>
	/// Only x and y follow the path; the ball keeps its own z so it stays drawn above the map.
	/// </summary>
	private void PutBall(Vector3 position)
	{
		Ball.transform.position = new Vector3(position.x, position.y, Ball.transform.position.z);
	}
}
