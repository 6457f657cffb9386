using UnityEngine;

/// <summary>
/// Forwards the free-gems buttons to the shop manager; the button handlers are found by name.
/// </summary>
public class FreeGemsController : MonoBehaviour {
	
	public ShopMoneyManager Manager; 

	public tk2dTextMesh DescriptionLabel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void LogInFacebookButtonAction()
	{
		Manager.LogInFacebook();
	}

	void FollowOnFacebookButtonAction()
	{
		Manager.FollowOnFacebook();
	}

	void WatchAdsButtonAction()
	{
		Manager.WatchAds();
	}

	void CheckPartnersButtonAction()
	{
		Manager.CheckPartners();
	}

}
