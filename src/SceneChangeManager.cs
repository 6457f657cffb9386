using System;
using System.Collections;
using UnityEngine; 

/// <summary>
/// Scene transitions fade to an overlay, pass through EmptyScene so sprite collections can be
/// unloaded, then load the target scene and fade back in.
/// </summary>
public class SceneChangeManager : MonoBehaviour {
	public GraphicQualityManager graphicQualityManager;

	public tk2dSprite Overlay;
	public SpriteAlphaAnimator OverlayBG;
	private static bool transitionStarted = false;
	
	public HUDManager HUDReference;
	public QAAndDebugManager QAAndDebugManager;
	
	public Action MiddleCallback, OnFinishCallback;
	
	private SpriteAlphaAnimator overlayAnimator;
	
	private static SceneChangeManager _instance = null;
	public static SceneChangeManager Instance { get { return _instance; } }
	
	/// <summary>
	/// Action executor will call this method, instead of destroying the scene
	/// </summary>
	public Action OnLeavingPageStarted;
	
	private float _exitTime = 0.5f;
	private float _enterTime = 0.5f;

	/// <summary>
	/// Static so the target scene survives the stop in EmptyScene, where UnloadingFinished reads
	/// it.
	/// </summary>
	private static string _SceneName;
	void Awake() {
		if (_instance != null) return;
		
		_instance = this;	
		
		_instance.overlayAnimator = _instance.GetComponent<SpriteAlphaAnimator>();
	}

	public static bool IsWhileTransition {
		get {
			return transitionStarted;
		}
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
	
	/// <summary>
	/// Loads level.
	/// </summary>
	/// <param name="SceneName">Scene name to be loaded.</param>
	public static void LoadLevel(string SceneName, Action onFinishCallback) {
		LoadLevel(SceneName, false, false, null, onFinishCallback);
	}
	
	/// <summary>
	/// Loads level.
	/// </summary>
	/// <param name="sceneName">Scene name to be loaded.</param>
    /// <param name="instant">Instant change or with transitions.</param>
    /// <param name="force">Force.</param>
	public static void LoadLevel(string sceneName, bool instant = false, bool force = false, Action middleCallback = null, Action onFinishCallback = null) {
		// Restores normal time first, because the fade waits use scaled WaitForSeconds and would
		// stall at a time scale of 0.
		Time.timeScale = 1;
		
		// Ignored while a transition is running or when the target is already loaded, unless
		// forced. A rejected request leaves the running transition's target as it is.
		if ((transitionStarted || Application.loadedLevelName == sceneName) && !force) return;
		
		_SceneName = sceneName;
		
		Instance.OnFinishCallback = onFinishCallback;
		Instance.MiddleCallback = middleCallback;
		
		transitionStarted = true;
		
		
		if (Instance.OnLeavingPageStarted != null) {
			Instance.OnLeavingPageStarted();
		}
		// The leaving handler is one-shot and must be registered again for each page.
		Instance.OnLeavingPageStarted = null;
		
		Instance.ChangeSceneAsync(sceneName, instant);
	}
	
	/// <summary>
	/// This method shows and hides the transition overlay.
	/// </summary>
	/// <param name="sceneName">Scene name to be loaded, second scene onLevelWasLoaded.</param>
	/// <param name="instant">Instant change or with transitions.</param>
	void ChangeSceneAsync(string sceneName, bool instant = false) {
		StartCoroutine(SwapScene(sceneName, instant));
	}
	


	IEnumerator SwapScene(string sceneName, bool instant = false) {
		if (!instant) {
			overlayAnimator.ChangeAlpha(Overlay, 1, _exitTime);
			// Waits 10% longer than the fade so the overlay is fully opaque before the scene is
			// torn down.
			yield return new WaitForSeconds(_exitTime * 1.1f);
		}
		
		if (MiddleCallback != null) {
			MiddleCallback();
		}
		
		// The target scene is not loaded here; UnloadingFinished loads it once unloading is done.
		Application.LoadLevel("EmptyScene");
	}

	public void OnLevelWasLoaded(int scene)
	{
		// Reset back button
		BackButtonManager.Instance.OnBackButton = null;
		
		// Other scenes, and EmptyScene as the target, take the fade-in path; EmptyScene on the way only triggers unloading.
		if (Application.loadedLevelName == "EmptyScene" && _SceneName != "EmptyScene") {
			HUDReference.gameObject.SetActive(false);
			EmptySceneLoaded();
		} else {
			StartCoroutine("SceneSwaped");
		}
	}
	
	private void EmptySceneLoaded() {
		if (_SceneName == "MapScene") {
			StartCoroutine( graphicQualityManager.UnloadGameplaySpriteCollections() );
		} else if (_SceneName == "GameplayScene") {
			StartCoroutine( graphicQualityManager.UnloadMapSpriteCollections() );
		} else {
			// Other scenes unload nothing, so their load goes on at once.
			UnloadingFinished();
		}
	}

	public void UnloadingFinished() {
		// Acts only during a transition while in EmptyScene, so stray calls do nothing.
		if (transitionStarted && Application.loadedLevelName == "EmptyScene") {
			Application.LoadLevel(_SceneName);
		}
	}

	private IEnumerator SceneSwaped()
	{
        HandleHUDVisibility();
        HandleQAAndDebugVisibility();

		overlayAnimator.ChangeAlpha(Overlay, 0, _enterTime);
		
		yield return new WaitForSeconds(_enterTime * 1.1f);
		
		// The transition is cleared only after the fade-in, so new LoadLevel calls are rejected
		// until then.
		transitionStarted = false;
		
		if (OnFinishCallback != null) {
			OnFinishCallback();
		}
	}
	
	private void HandleHUDVisibility() {
		if (Application.loadedLevelName == "SplashScreenScene")
		{
            HUDReference.gameObject.SetActive(false);
        }
        else 
        {
            HUDReference.gameObject.SetActive(true);
        }
        if (Application.loadedLevelName == "GameplayScene" || Application.loadedLevelName == "ResultScreenScene" || Application.loadedLevelName == "MatchIntroScene")
        {
            HUDReference.ShowHUDTopContainer(false);
        }
        else
        {
            HUDReference.ShowHUDTopContainer(true);
        }
    }
    
    private void HandleQAAndDebugVisibility() {
        if (!QAAndDebugManager.gameObject.activeSelf) {
            QAAndDebugManager.gameObject.SetActive(true);
        }
    }
    
    
}
