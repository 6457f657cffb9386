using UnityEngine;


namespace ChartboostSDK
{
	/// <summary>
	/// No explicit values, so Ignore is zero and also the default.
	/// </summary>
	public enum CBStatusBarBehavior
	{
		/// <summary> 
		/// Status bar will be visible while an ad is displayed
		/// </summary>
		Ignore,

		/// <summary>
		/// Status bar will respond on taps (and be visible, if activated in OS) while an ad is displayed
		/// </summary>
		RespectButtons,
		/// <summary>
		/// Status bar will be visible (if activated in OS) while an ad is displayed, but will not be tappable
		/// </summary>
		Respect
	}

}
