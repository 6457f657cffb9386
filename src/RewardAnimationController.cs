/*
 * Moves or scales this game object to a world-space target with iTween, using a quart ease-in-out
 * over 0.45 seconds. A finished move calls OnAnimationFinished, which destroys the object, so each
 * DoAnimation call ends this object's life. The scale tween has no completion handler and leaves
 * the object in place.
 */
using UnityEngine;
using System.Collections;

public class RewardAnimationController : MonoBehaviour
{
    public tk2dBaseSprite sprite;

    void Start()
    {
    }

    public void DoAnimation(Vector3 targetPosition)
    {
        // "islocal" false makes targetPosition a world position rather than one relative to the
        // parent.
        Hashtable moveTweenArgs = iTween.Hash("islocal", false,
                                              "position", targetPosition,
                                              "easetype", iTween.EaseType.easeInOutQuart.ToString(),
                                              "time", 0.45f,
                                              "oncomplete", "OnAnimationFinished");

        iTween.MoveTo(gameObject, moveTweenArgs);
    }

    public void DoScaleAnimation(Vector3 targetScale)
    {
        Hashtable scaleTweenArgs = iTween.Hash("islocal", false,
                                              "scale", targetScale,
                                              "easetype", iTween.EaseType.easeInOutQuart.ToString(),
                                              "time", 0.45f);

        iTween.ScaleTo(gameObject, scaleTweenArgs);
    }

    /// <summary>
    /// Called by name through the move tween's "oncomplete" message, so renaming this method stops
    /// the object from being destroyed.
    /// </summary>
    void OnAnimationFinished()
    {
        GameObject.Destroy(gameObject);
    }


    void Update()
    {
    }
}
