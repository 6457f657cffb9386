/*
 * Play stores the optional callback and invokes it at once, without using the orb, value or power
 * index. Pressing V calls Play with a random orb index from 0 to 5, value 3 and a power index from
 * 0 to 2.
 */
using System;
using UnityEngine;

public class OpponentMoveAnimationController : MonoBehaviour
{
    private Action callback;
	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Input.GetKeyDown(KeyCode.V))
        {
            Play(((OrbColor)UnityEngine.Random.Range(0, 6)), 3, UnityEngine.Random.Range(0, 3));
        }
	}

    public void Play(OrbColor orb, int value, int opponentPowerIndex, Action callback = null)
    {
        this.callback = callback;
        CallCallback();
    }

    private void CallCallback()
    {
        if (this.callback != null)
        {
            this.callback();
        }
    }
}
