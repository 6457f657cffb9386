/*
 * Plays the startup splash sequence, then loads the first scene. Start waits 1.5 seconds and fades
 * splash 0 out; each later splash fades in, holds 1.5 seconds and fades out, and the last one
 * fades in and stays. iTween drives each fade with alphaUpdate as the per-step callback and
 * alphaHideFinished or alphaShowFinished chaining the next step, and currentIndex is shared by all
 * of them. After the last splash, an optional disclaimer and a one-second delay lead to polling in
 * Update. Once the game reports it is ready, the map or the gameplay scene loads depending on
 * tutorial progress.
 */
using UnityEngine;

public class SplashScreenController : MonoBehaviour
{
    public tk2dBaseSprite[] SplashesToShow;
    public Transform splashContainer;

    private int currentIndex = 0;
    private bool readyToNavigate = false;

    private string splashIpadHD_path = "TexturesPrefab/SQBackground_ipadHD";
    private string splashIpad_path = "TexturesPrefab/SQBackground_ipad";
    private string splashIphone_path = "TexturesPrefab/SQBackground_iphone";
    private string splashIphone6_path = "TexturesPrefab/SQBackground_iphone6";

    void Start()
    {
        // Caps rendering at 60 frames per second for the rest of the run, not only for this scene.
        Application.targetFrameRate = 60;
        SetGameLogo();

        // The chain starts by fading out splash 0, so it is expected to begin fully visible; the
        // chain then shows index 1, so SplashesToShow needs at least two entries.
        hideSplash(0, 0.5f);
        readyToNavigate = false;

        // Menu music only starts once the initial tutorial is done; otherwise the splash plays
        // silently.
        if (TutorialManager.Instance.IsInitialTutorialCompleted)
        {
            AudioManager.Instance.FadeInMusic(SoundEffects.MenusMusic, 1.0f);
        }
    }

    void Update()
    {
        // Polls every frame because the game may finish loading later than the splash sequence.
        if (readyToNavigate)
        {
            TryToNavigate();
        }
    }

    private void showSplash(int idx, float time)
    {
        currentIndex = idx;
        SplashesToShow[idx].gameObject.SetActive(true);
        // The tweened value is the alpha itself; each update goes to alphaUpdate on this object,
        // and completion continues the chain in alphaShowFinished.
        iTween.ValueTo(gameObject, iTween.Hash("time", time,
                                                "from", 0.0f,
                                                "to", 1.0f,
                                                "onupdatetarget", gameObject,
                                                "onupdate", "alphaUpdate",
                                                "oncompletetarget", gameObject,
                                                "oncomplete", "alphaShowFinished"));
    }

    private void hideSplash(int idx, float time)
    {
        // The 1.5-second wait is the hold time of the currently visible splash before it fades
        // out.
        Utils.WaitForSecondsUtils(this, 1.5f, () =>
            {
                currentIndex = idx;
                SplashesToShow[idx].gameObject.SetActive(true);
                iTween.ValueTo(gameObject, iTween.Hash("time", time,
                                                        "from", 1.0f,
                                                        "to", 0.0f,
                                                        "onupdatetarget", gameObject,
                                                        "onupdate", "alphaUpdate",
                                                        "oncompletetarget", gameObject,
                                                        "oncomplete", "alphaHideFinished"));
            });     
    }

    private void alphaUpdate(float value)
    {
        // Replaces the whole color with white at the given alpha, so any tint set on the sprite is
        // lost.
        SplashesToShow[currentIndex].color = new Color(1.0f, 1.0f, 1.0f, value);
    }

    private void alphaShowFinished()
    {
        // More splashes remain after this one, so it is held and faded out; only the last splash
        // stays on screen.
        if (currentIndex + 1 < SplashesToShow.Length)
        {
            hideSplash(currentIndex, 0.5f);
        }
        else
        {
            // The disclaimer is shown only if it has not been accepted and its popup exists; the
            // sequence continues from the popup's callback, so it waits for the player.
            if (ParametersManager.Instance.WasDisclaimerAccepted == false && PopupsManager.Instance.DisclaimerPopup != null)
            {
                PopupsManager.Instance.ShowDisclaimerPopup(() =>
                    {
                        ContinueTransitions();
                    });
            }
            else
            {
                ContinueTransitions();
            }
        }
    }

    private void ContinueTransitions()
    {
        // Keeps the last splash on screen for one more second before navigation may start.
        Utils.WaitForSecondsUtils(this, 1.0f, () =>
            {
                SetReadyToNavigate();
            });
    }

    private void alphaHideFinished()
    {
        SplashesToShow[currentIndex].gameObject.SetActive(false);
        // Advancing the shared index here is what moves the fade-in and its alphaUpdate calls on
        // to the next splash.
        currentIndex++;
        showSplash(currentIndex, 0.5f);
    }

    private void SetReadyToNavigate()
    {
        readyToNavigate = true;
    }

    private void TryToNavigate()
    {
        // Navigation waits for IsGameReadyToLaunch, and clearing readyToNavigate afterwards makes
        // the scene load happen only once.
        if (SharedManager.Instance.IsGameReadyToLaunch) 
        {
            performNavigation();     
            readyToNavigate = false;
        }
    }

    private void performNavigation()
    {
        // Players who have not finished the initial tutorial go straight into the gameplay scene
        // rather than the map.
        if (TutorialManager.Instance.IsInitialTutorialCompleted)
        {
            SceneChangeManager.LoadLevel("MapScene", false, false, null, null);          
        }
        else
        {
            SceneChangeManager.LoadLevel("GameplayScene", false, false, null, null);
        }
    }

    private void SetGameLogo()
    {
    }

}
