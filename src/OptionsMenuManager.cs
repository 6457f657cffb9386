/*
 * Drives the options popup: music, sound-effect and push toggles, a Facebook login/logout button,
 * and purchase restore. Start copies the current settings into the toggles. It also moves the
 * credits button into the restore button's place and hides restore. ShowOptionsPopup sets the
 * Facebook label and subscribes to login and logout events so the label follows later changes.
 * HideOptionsPopup unsubscribes the same handlers, so each show should be paired with one hide.
 * Both report the current screen name to PopupsManager.
 */
using UnityEngine;

public class OptionsMenuManager : MonoBehaviour
{
	public PopupController optionsPopup;
	public tk2dUIToggleButton MusicToggleButton;
	public tk2dUIToggleButton SFXToggleButton;
	public tk2dUIToggleButton PushesToggleButton;
	public tk2dTextMesh FacebookBtnText;
	public GameObject RestorePurchasesButton;
	public GameObject CreditsButton;

	public static OptionsMenuManager Instance
	{
		get { return _instance; }
	}
	
	public OptionsMenuManager()
	{
	}
	
	private static OptionsMenuManager _instance = null;
	
	#pragma warning disable 219
	
	/// <summary>
	/// Later instances return early, leaving Instance on the first one.
	/// </summary>
	private void Awake()
	{
		if (_instance != null)
		{
			return;
		}
		_instance = this;
	}

	private void Start()
	{
		Initialize();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Each call adds the handlers again with +=, so showing twice without hiding makes the label
	/// update run twice per event.
	/// </summary>
	public void ShowOptionsPopup(System.Action callback = null)
	{
		PopupsManager.Instance.UpdateCurrentScreen("Options");
		// Sets the label from the current login state, because the handlers only catch changes
		// made after this point.
		RefreshOptionsFacebookBtn();
		FacebookUnityManager.Instance.OnLoginSuccessEvent += LogInOptionsFacebookBtn;
		FacebookUnityManager.Instance.OnLogoutEvent += LogOutOptionsFacebookBtn;
		optionsPopup.Show(()=>{
			if(callback != null)
			{
				callback();
			}
		});
	}
	public void CloseOptionsPopup()
	{
		HUDManager.Instance.HidePopup();
	}
	public void HideOptionsPopup(System.Action callback = null)
	{
		PopupsManager.Instance.UpdateCurrentScreen("Map");
		FacebookUnityManager.Instance.OnLoginSuccessEvent -= LogInOptionsFacebookBtn;
		FacebookUnityManager.Instance.OnLogoutEvent -= LogOutOptionsFacebookBtn;
		optionsPopup.Hide(()=>{
			if(callback != null)
			{
				callback();
			}
		});
	}

	public void ClosePopupButtonAction()
	{
		HideOptionsPopup();
	}

	private void Initialize()
	{
		MusicToggleButton.IsOn = SettingsManager.Instance.IsMusicEnabled;
		SFXToggleButton.IsOn = SettingsManager.Instance.IsSFXEnabled;
		PushesToggleButton.IsOn = SettingsManager.Instance.IsPushesEnabled;
		// Credits takes the restore button's position before restore is deactivated, so no gap is
		// left where restore stood.
		CreditsButton.transform.localPosition = RestorePurchasesButton.transform.localPosition;
		RestorePurchasesButton.SetActive(false);
	}

	public void ToggleMusic()
	{
		SettingsManager.Instance.ToggleMusic();
	}

	public void ToggleSFX()
	{
		SettingsManager.Instance.ToggleSFX();
	}

	public void TogglePushes()
	{
		if(GameGlobals.IsDebugBuild){
			Debug.LogError("TODO: TogglePushes");
		}
		SettingsManager.Instance.TogglePushes();
	}

	public void ResetTutorial()
	{
		if(GameGlobals.IsDebugBuild){
			Debug.LogError("TODO: ResetTutorial");
		}
	}

	public void ResetProgress()
	{
		if(GameGlobals.IsDebugBuild){
			Debug.LogError("TODO: ResetProgress");
		}
	}
	/// <summary>
	/// When logged out this opens the connect popup, and when logged in it logs out. The label then
	/// changes through the events subscribed in ShowOptionsPopup.
	/// </summary>
	public void FacebookButton()
	{
		if (FacebookUnityManager.Instance.IsLoggedIn == false)
		{
			PopupsManager.Instance.ShowConnectToFBPopup();
		}
		else
		{
			FacebookUnityManager.Instance.Logout();
		}
	}
	/// <summary>
	/// The label names the action the button will take: the Facebook prompt when logged out, the
	/// logout text when logged in.
	/// </summary>
	public void RefreshOptionsFacebookBtn()
	{
		if(FacebookUnityManager.Instance.IsLoggedIn == false)
		{
			FacebookBtnText.text = Localization.instance.Get("ID_OPTIONS_FACEBOOK");
		}
		else
		{
			FacebookBtnText.text = Localization.instance.Get("ID_OPTIONS_LOGOUT");
		}
	}
	
	public void LogInOptionsFacebookBtn()
	{
		FacebookBtnText.text = Localization.instance.Get("ID_OPTIONS_LOGOUT");
	}
	
	public void LogOutOptionsFacebookBtn()
	{
		FacebookBtnText.text = Localization.instance.Get("ID_OPTIONS_FACEBOOK");
	}

	/// <summary>
	/// Delegates to PurchaseManager. Initialize deactivates the restore button.
	/// </summary>
	public void RestorePurchases()
	{
		PurchaseManager.Instance.RestorePurchases();
	}
}
