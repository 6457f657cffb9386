/*
 * Moves an orb-coloured particle along a curved path to a world point, then bursts and destroys
 * itself. Call SetOrbType before Start: it tints both systems and sets the colour that shapes the
 * path. When the half-second move ends, iTween calls ParticleMoveFinished by name. That method
 * stops the trail, plays the explosion, runs the callback and destroys the object half a second
 * later.
 */
using System;
using UnityEngine;

public class OrbParticleController : MonoBehaviour
{
    public ParticleSystem Particle;
    public ParticleSystem ExplosionEmiter;

    Action particleFinishedCallback;

    OrbColor _particleColor;

	// Use this for initialization
	void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetOrbType(OrbColor color)
    {
        Particle.startColor = GameGlobals.ColorForParticles(color);

        ExplosionEmiter.startColor = Particle.startColor;

        _particleColor = color;
    }

    /// <summary>
    /// This overload takes parameters, so it is separate from Unity's parameterless Start and must
    /// be called explicitly.
    /// </summary>
    public void Start(Vector3 _destination, float _delay = 0.0f, Action callback = null)
    {
        particleFinishedCallback = callback;  
        
        var moveToDestination = new Action(() => 
        {
            var path = new Vector3[3];
            // The path rises above the start point first: y 2 becomes 2.5 to 3.5. The midpoint's x
            // is halfway to the target, and its y is 3.25 to 3.75 times the destination's y, or a
            // quarter of that for white orbs.
            path[0] = new Vector3(transform.position.x, transform.position.y + Math.Abs(transform.position.y * UnityEngine.Random.Range(0.25f, 0.75f)), _destination.z);
            path[1] = new Vector3((transform.position.x + _destination.x) * 0.5f,  _destination.y * (UnityEngine.Random.Range(3.25f, 3.75f) * (_particleColor != OrbColor.White ? 1.0f : 0.25f)), _destination.z); 
            path[2] = _destination;

            var hash = iTween.Hash("islocal", false,
                                        "path", path,
                                        "time", 0.5f,
                                        "oncompletetarget", gameObject,
                                        "oncomplete", "ParticleMoveFinished",
                                        "easetype", iTween.EaseType.linear.ToString());
            iTween.MoveTo(gameObject, hash);
        });

        if (_delay > 0.0f)
        {
            Utils.WaitForSecondsUtils(this, _delay, () => 
            {
                moveToDestination();
            });
        }
        else
        {
            moveToDestination();
        }
    }

    public void ParticleMoveFinished()
    {
        Particle.Stop();

        ExplosionEmiter.Play();

        if (particleFinishedCallback != null)
        {
            particleFinishedCallback();
        }

        Utils.WaitForSecondsUtils(this, 0.5f, () =>
        {
            Destroy(gameObject);
        });
    }
}
