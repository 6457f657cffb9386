using UnityEngine;

/// <summary>
/// The world map of the new-player reveal: the plane flies across the map, then the map
/// (MapAnimation) slides to the player's continent. Each move ends by telling the reveal sequence
/// above it, StepFinished(1) and StepFinished(2), which starts its next stage. Both moves are
/// iTweens, so the sequence's iTween.Stop on these objects cancels them.
/// </summary>
public class MapAirplaneAnimationController : MonoBehaviour
{
	public Transform MapAnimation;

	public Vector3 PlaneStartPosition = new Vector3(-20f, -6f, 0f);
	public Vector3 PlaneEndPosition = new Vector3(20f, 6f, 0f);
	public float MapAnimationTime = 2f;

	/// <summary>
	/// Where the map is moved to put each continent in view, in Continent order (Europe,
	/// NorthAmerica, SouthAmerica, Asia, Africa).
	/// </summary>
	public Vector3[] ContinentPositions = new Vector3[]
	{
		new Vector3(-4f, -8f, 0f),
		new Vector3(18f, -6f, 0f),
		new Vector3(12f, 10f, 0f),
		new Vector3(-20f, -4f, 0f),
		new Vector3(-4f, 4f, 0f)
	};
	public float ContinentAnimationTime = 1.5f;

	public void PlayMapAnimation()
	{
		MapAnimation.localPosition = Vector3.zero;
		transform.localPosition = PlaneStartPosition;
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true,
		                                      "position", PlaneEndPosition,
		                                      "time", MapAnimationTime,
		                                      "easetype", iTween.EaseType.linear.ToString(),
		                                      "oncompletetarget", SequenceObject(),
		                                      "oncomplete", "StepFinished",
		                                      "oncompleteparams", 1));
	}

	public void PlayContinentAnimation(Continent continent)
	{
		iTween.MoveTo(MapAnimation.gameObject, iTween.Hash("islocal", true,
		                                                   "position", ContinentPositions[(int)continent],
		                                                   "time", ContinentAnimationTime,
		                                                   "easetype", iTween.EaseType.easeInOutQuad.ToString(),
		                                                   "oncompletetarget", SequenceObject(),
		                                                   "oncomplete", "StepFinished",
		                                                   "oncompleteparams", 2));
	}

	/// <summary>
	/// The object of the NewPlayersAnimationController this map belongs to (this one or a parent).
	/// </summary>
	private GameObject SequenceObject()
	{
		Transform t = transform;
		while (t != null && t.GetComponent<NewPlayersAnimationController>() == null)
		{
			t = t.parent;
		}
		return t != null ? t.gameObject : gameObject;
	}
}
