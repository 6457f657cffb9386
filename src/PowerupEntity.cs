/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class PowerupEntity : MonoBehaviour {

	void Start () 
	{
	}
	
	void Update () 
	{
	
	}
}
