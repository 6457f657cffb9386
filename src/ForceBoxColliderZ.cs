/*
 * Sets the attached BoxCollider's depth to Z at start, keeping its x and y size.
 */
using UnityEngine;

public class ForceBoxColliderZ : MonoBehaviour {
	public float Z = 5.0f;

	// Use this for initialization
	void Start () {
		GetComponent<BoxCollider>().size = new Vector3(GetComponent<BoxCollider>().size.x, GetComponent<BoxCollider>().size.y, Z);
	}
}
