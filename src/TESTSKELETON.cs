using UnityEngine;

/// <summary>
/// Holds a skeleton reference only and has no behaviour of its own.
/// </summary>
public class TESTSKELETON : MonoBehaviour
{
	public PlayerSkeletonController Skeleton;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
