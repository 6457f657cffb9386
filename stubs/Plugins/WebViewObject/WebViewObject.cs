// Stand-in for the unity-webview plugin's WebViewObject: there is no native web view; the page
// asked for, the margins and the visibility are kept on the component, and every URL loaded is
// recorded in StandInLoadedUrls. Nothing is fetched, so the page never calls back.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public static readonly List<string> StandInLoadedUrls = new List<string>();

	public string StandInUrl;
	public bool StandInVisible;
	public int StandInLeft, StandInTop, StandInRight, StandInBottom;

	public void Init(Action<string> cb)
	{
		// The page's messages would come through cb; with no page there are none.
	}

	public void LoadURL(string url)
	{
		StandInUrl = url;
		StandInLoadedUrls.Add(url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		StandInLeft = left;
		StandInTop = top;
		StandInRight = right;
		StandInBottom = bottom;
	}

	public void SetVisibility(bool v)
	{
		StandInVisible = v;
	}
}
