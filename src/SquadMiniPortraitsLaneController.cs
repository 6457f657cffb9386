/*
 * Holds one lane's three portrait containers and empties them.
 */
using UnityEngine;

public class SquadMiniPortraitsLaneController : MonoBehaviour
{
	public GameObject ContainerMain;
	public GameObject ContainerSecondary;
	public GameObject ContainerCenter;
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the children still exist until then.
	/// </summary>
	public void Clear()
	{
		foreach(Transform t in ContainerCenter.transform)
		{
			GameObject.Destroy(t.gameObject);
		}
		
		foreach(Transform t in ContainerMain.transform)
		{
			GameObject.Destroy(t.gameObject);
		}
		
		foreach(Transform t in ContainerSecondary.transform)
		{
			GameObject.Destroy(t.gameObject);
		}
	}
}
