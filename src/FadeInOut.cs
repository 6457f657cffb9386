/*
 * Fades tk2d sprites and text meshes from StartAlpha to DestinationAlpha over Time seconds. Init,
 * which Start runs, gives each target an alpha animator component and sets its alpha to
 * StartAlpha. Play hands every target to its animator but passes the finished callback to exactly
 * one of them, so it runs once for the whole fade.
 */
using System;
using UnityEngine;

public class FadeInOut : MonoBehaviour {
    public tk2dBaseSprite[] SpritesToFade;
    public tk2dTextMesh[] TextsToFade;
    public float StartAlpha;
    public float DestinationAlpha;
    public float Time;

    private Action _finishedCallback;

    // Use this for initialization
    private void Start() {
        Init();
    }

    // Update is called once per frame
    private void Update() {
    }

    public void Init() {
        for (int i = 0; i < SpritesToFade.Length; i++) {
            if (SpritesToFade[i].gameObject.GetComponent<SpriteAlphaAnimator>() == null) {
                SpritesToFade[i].gameObject.AddComponent<SpriteAlphaAnimator>();
            }
            // Only alpha is replaced; the sprite's RGB is kept.
            SpritesToFade[i].color = new Color(SpritesToFade[i].color.r, SpritesToFade[i].color.g, SpritesToFade[i].color.b, StartAlpha);
        }

        for (int i = 0; i < TextsToFade.Length; i++) {
            if (TextsToFade[i].gameObject.GetComponent<TextMeshAlphaAnimator>() == null) {
                TextsToFade[i].gameObject.AddComponent<TextMeshAlphaAnimator>();
            }
            TextsToFade[i].color = new Color(TextsToFade[i].color.r, TextsToFade[i].color.g, TextsToFade[i].color.b, StartAlpha);
        }
    }

    public void Play(Action callback = null) {
        // Marks that the callback has been handed out, so the text loop does not pass it again
        // when sprites exist.
        bool calledCallback = false;

        _finishedCallback = callback;

        for (int i = 0; i < SpritesToFade.Length; i++) {
            // Play called before Init finds no animator, so the target is reset to StartAlpha here
            // before fading.
            if (SpritesToFade[i].gameObject.GetComponent<SpriteAlphaAnimator>() == null) {
                SpritesToFade[i].color = new Color(SpritesToFade[i].color.r, SpritesToFade[i].color.g, SpritesToFade[i].color.b, StartAlpha);
                SpritesToFade[i].gameObject.AddComponent<SpriteAlphaAnimator>();
            }

            // The first sprite gets the callback. With 2 sprites and 3 texts, only sprite 0
            // reports completion. With no sprites, text 0 gets it instead, and with both arrays
            // empty it is never called.
            SpritesToFade[i].gameObject.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(SpritesToFade[i], DestinationAlpha, Time, 
                                                                                         (i == 0 && !calledCallback) ? _finishedCallback : null);
            if (i == 0 && !calledCallback) {
                calledCallback = true;
            }
        }

        for (int i = 0; i < TextsToFade.Length; i++) {
            if (TextsToFade[i].gameObject.GetComponent<TextMeshAlphaAnimator>() == null) {
                TextsToFade[i].color = new Color(TextsToFade[i].color.r, TextsToFade[i].color.g, TextsToFade[i].color.b, StartAlpha);
                TextsToFade[i].gameObject.AddComponent<TextMeshAlphaAnimator>();
            }

            TextsToFade[i].gameObject.GetComponent<TextMeshAlphaAnimator>().ChangeAlpha(TextsToFade[i], DestinationAlpha, Time, 
                                                                                         (i == 0 && !calledCallback) ? _finishedCallback : null);
            if (i == 0 && !calledCallback) {
                calledCallback = true;
            }
        }
    }
}
