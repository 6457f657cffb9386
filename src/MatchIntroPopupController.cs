/*
 * Button handlers for the match intro popup: connect opens the login prompt only when not logged
 * in, and invite friends is passed to `FacebookUnityManager`.
 */
using UnityEngine;

public class MatchIntroPopupController : MonoBehaviour
{
	public GameObject[] Tutorial_ElementsToLockOnKickOffStep;

	void Start ()
	{
	}
	
	void Update ()
	{
	
	}

	public void ConnectBtnClicked()
	{
		if(!FacebookUnityManager.Instance.IsLoggedIn)
		{
			PopupsManager.Instance.ShowConnectToFBPopup();
			return;
		}
	}

	public void InviteFriendsBtnClick()
	{
		FacebookUnityManager.Instance.InviteFiends();
	}
}
