/*
 * Opens and closes a credits popup with a scrollable area. The content stays inactive while the
 * popup animates and is shown only in Show's completion callback, after which the optional caller
 * callback runs.
 */
using UnityEngine;

public class CreditsMenuManager : MonoBehaviour
{
	static CreditsMenuManager _instance;
	
	public static CreditsMenuManager Instance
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
	}
	
	public tk2dUIScrollableArea CreditsScrollableArea;
	public GameObject contentObject;
	
	public PopupController CreditsPopup;
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	private bool creditsEnabled;
	
	public float ScrollSpeed = 2f;
	
	public void ShowCreditsPopup(System.Action callback = null)
	{
		// Setting Value to 0 moves the scroll to the start of its range, so each opening begins at
		// the top of the credits.
		CreditsScrollableArea.Value = 0f;
		contentObject.SetActive(false);
		
		CreditsPopup.Show(()=>
		{
			contentObject.SetActive(true);
			creditsEnabled = true;
			
			if(callback != null) callback();
			
		});
	}
	
	public void ClosePopupButtonAction()
	{
		HideCreditsPopup();
	}
	
	public void HideCreditsPopup(System.Action callback = null)
	{
		creditsEnabled = false;
		contentObject.SetActive(false);	
		CreditsPopup.Hide(() =>
		{
			if(callback != null) callback();
		});
	}
}
