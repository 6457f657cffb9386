/*
 * Shows a popup holding an external web view that loads a fixed page and then slides open. Show
 * opens the popup and, once it is shown, creates the web view on first use, loads the page, makes
 * it visible and starts a half-second margin tween. Hide turns the view invisible and closes the
 * popup. On a first launch it also opens and closes the hard-currency shop once. The singleton
 * keeps whichever instance wakes first.
 */
using System.Collections;
using UnityEngine;

public class NewsManager : MonoBehaviour
{
	public PopupController Popup;
	private WebViewObject webView;
	private string url = "http://www.news-portal.example";
	public GameObject LeftBottomCorner;
	public GameObject RightTopCorner;

	public static NewsManager Instance
	{
		get { return _instance; }
	}
	
	public NewsManager()
	{
	}

	private static NewsManager _instance = null;

	#pragma warning disable 219

	/// <summary>
	/// A later instance returns early, so Instance keeps pointing at the first one.
	/// </summary>
	private void Awake()
	{
		if (_instance != null)
		{
			return;
		}
		_instance = this;
	}

	private void Init()
	{
		Vector3 topLeftCorner = CameraManager.Instance.MainCamera.camera.WorldToScreenPoint(LeftBottomCorner.transform.position);
		int LEFT = (int)topLeftCorner.x;
		int TOP = (int)topLeftCorner.y;
		if(webView == null)
		{
			// Created once and reused, so later calls only reload the URL. Top and bottom margins
			// start at half the screen height, which squeezes the view to a strip until
			// ResizeWebView widens it.
			webView = new GameObject().AddComponent<WebViewObject>();
			webView.Init(null);
			webView.SetMargins(LEFT, (Screen.currentResolution.height / 2), LEFT, Screen.currentResolution.height / 2);
			webView.SetVisibility(false);
		}
		webView.LoadURL(url);
	}

	public void Show()
	{	
		Popup.Show(()=>
		{
			Init();
			webView.SetVisibility(true);
			ResizeWebView();
		});
	}

	public void ResizeWebView()
	{
		Vector3 topLeftCorner = CameraManager.Instance.MainCamera.camera.WorldToScreenPoint(LeftBottomCorner.transform.position);
		int LEFT = (int)topLeftCorner.x;
		int TOP = (int)topLeftCorner.y;
		// 0.5f seconds to resize the external UIWebView:
		Hashtable hashtable = iTween.Hash("from", new Vector2(LEFT, Screen.currentResolution.height / 2), "to", new Vector2(LEFT, TOP),"time", 0.5f, "onupdate", "SetMargin", "easetype",  iTween.EaseType.linear.ToString());
		iTween.ValueTo(this.gameObject, hashtable);

	}
	/// <summary>
	/// iTween calls this by name through onupdate on every tween step. x sets the left and right
	/// margins and y sets the top and bottom. On a 1080-pixel-high screen, y starts at 540 and
	/// moves linearly to the corner's screen y.
	/// </summary>
	private void SetMargin(Vector2 newValue)
	{
		webView.SetMargins((int)newValue.x, (int)newValue.y, (int)newValue.x, (int)newValue.y);
	}
	public void Hide()
	{
		webView.SetVisibility(false);
		Popup.Hide(()=>{
			webView.SetVisibility(false);
			if(GameGlobals.IsDebugBuild){
				Debug.LogError("TODO: BRONZE FIX ALERT, JUST FOR DELIVERY!");
			}
			// The flag is cleared here, so the shop open-and-close runs only on the first hide
			// after a first launch.
			if(MapMenuManager._isFirstLaunch)
			{
				HUDManager.Instance.HardCurrencyShopClick();
				HUDManager.Instance.CloseShopPopup();
				MapMenuManager._isFirstLaunch = false;
			}
		});
	}

	public void BackButton()
	{
		Hide();
	}
}
