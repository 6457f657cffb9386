/*
 * Turns the Escape key, which Unity also reports for the Android back button, into a single back
 * action. A registered OnBackButton handler runs first, and only when none is set does MapScene
 * show the quit popup.
 */
using UnityEngine;

public class BackButtonManager : MonoBehaviour {
	
	static BackButtonManager _instance = null;
	
	public System.Action OnBackButtonHolder;

	public static BackButtonManager Instance
	{
		get
		{
			return _instance;	
		}
	}
	
	void Awake()
	{
		if(_instance != null)
			return;
        
		_instance = this;
		_instance.OnBackButton = null;
	}
	
	System.Action _onBackButton;
	public System.Action OnBackButton
	{
		get
		{
			return _onBackButton;
		}
		
		set
		{
			_onBackButton = value;
		}
	}
	
    void Update()
    {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			HandleBackButton();
		}
    }
	
    void HandleBackButton()
    {
        if(SceneChangeManager.IsWhileTransition)
            return;
        
		// The handler is not cleared after it runs, so whoever set OnBackButton must reset it.
		if (OnBackButton != null)
		{
			// Close something
			OnBackButton();
			return;
		}
		else if(Application.loadedLevelName == "MapScene")
		{
            PopupsManager.Instance.ShowQuitGamePopup();
        }
    }
}
