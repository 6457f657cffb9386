/*
 * Scene controller whose button handlers pass login, logout, posting, inviting and popup requests
 * to FacebookUnityManager and HUDManager, and whose login button label follows the login state.
 */
using UnityEngine;

public class FacebookSceneManager : MonoBehaviour {

    public tk2dTextMesh FBLoginButtonTextMesh;
	
	void Start () 
	{
		SetFBButtonStatus();
	}

    #region Singleton

    private static FacebookSceneManager _instance = null;

    public static FacebookSceneManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // Keeps the first instance; later ones leave Instance unchanged.
        if (_instance != null)
            return;
        else
            _instance = this;
    }

    #endregion

	public void SetFBButtonStatus()
	{
		if (FacebookUnityManager.Instance.IsLoggedIn)
			FBLoginButtonTextMesh.text = "FB_Logout";	
		else
			FBLoginButtonTextMesh.text = "FB_Login";	
	}

    /// <summary>
    /// Login and logout do not update the label; it changes only when SetFBButtonStatus runs again.
    /// </summary>
    public void FBLogin()
    {
        if (!FacebookUnityManager.Instance.IsLoggedIn)  
            FacebookUnityManager.Instance.Login();
        else
            FacebookUnityManager.Instance.Logout();
    }

    public void FBPostMessage()
    {
        FacebookUnityManager.Instance.PostMessage("a"+Time.deltaTime,FBPictureType.charactersColor, "Puzzle Soccer", false);
    }

    public void FBInviteFriend()
    {
        FacebookUnityManager.Instance.InviteFiends();
    }

    public void BackToOptions()
    {
        SceneChangeManager.LoadLevel("MapScene", false, false, null, null);
    }

    public void ShowEnergyPopup()
    {
        FacebookUnityManager.Instance.ShowSendEnergyPopup();
    }

    public void ShowDuelPopup()
    {
        HUDManager.Instance.FacebookDuelPopup();
    }

    // Update is called once per frame
    void Update () {
	
	}
}
