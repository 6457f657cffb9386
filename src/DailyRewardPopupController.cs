/*
 * Shows the daily reward popup for a given day and runs its claim sequence. Show stores an exit
 * action and calls Init, which fills the row of day items and the ribbon for that day's reward,
 * then fades and scales the ribbon in and chains to ShowBottomBar. ClaimReward runs once per Init:
 * it plays the ribbon glows, starts today's item unlock sequence and notifies VaultManager. After
 * four seconds OnAnimationFinished grants the reward and asks PopupsManager to hide the popup.
 * HidePopup runs its argument and then the stored exit action once.
 */
using System.Collections;
using UnityEngine;

public class DailyRewardPopupController : MonoBehaviour
{
	public DailyRewardUIItemController[] DailyRewards;
	public PopupController Popup;
	public System.Action callback;

	/// <summary>
	/// Set in Init and read by the ribbon text and by OnAnimationFinished when the reward is
	/// granted.
	/// </summary>
	DailyRewardEntity rewardToClaim;

	public tk2dTextMesh Title;

	/// <summary>
	/// The day number is 1-based, so Day - 1 indexes both DailyRewards and
	/// SettingsData.DailyRewards.
	/// </summary>
	int Day;

	public tk2dTextMesh RibbonTitlePart1;
	public tk2dBaseSprite RibbonIcon;
	public tk2dSpriteAnimator StarsAnimation;
	public tk2dSpriteAnimator RoundGlowAnimation;

	public GameObject Ribbon;
	public GameObject BottomBar;
	public tk2dTextMesh BottomTitle;
	public tk2dTextMesh BottomTitleOutline;

    /// <summary>
    /// Reset in Init, so a second press on the claim button before the popup closes does nothing.
    /// </summary>
    bool claimBtnClicked;
    /// <summary>
    /// Set by Show and cleared by HidePopup after it runs, so it fires at most once per Show.
    /// </summary>
    private System.Action OnExitCallback;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	private void Init(int day)
	{
        claimBtnClicked = false;
        //Remove glows
        HideStarsAnimation();
        HideRoundGlowAnimation();


		// Setting up the top title
		Title.text = string.Format(Localization.instance.Get("ID_DAILY_REWARD_POPUP_TITLE"), day);
		// Setting up daily rewards
		for (int i = 0; i < DailyRewards.Length; ++i)
		{
			// For day 3, items 1 and 2 are neither locked nor today and show as won, item 3 is
			// today, and items 4 and up are locked. SettingsData.DailyRewards needs at least as
			// many entries as DailyRewards.
			DailyRewards[i].Setup(SettingsData.DailyRewards[i], (i+1 > day), i+1 == day, i+1);
		}

		// day must run from 1 to the number of entries; day 0 would index -1.
		rewardToClaim = SettingsData.DailyRewards[day-1];

		Day = day;

		RibbonTitlePart1.text = string.Format(Localization.instance.Get("ID_DAILY_REWARD_POPUP_RIBBON"),rewardToClaim.Param.ToString());

		setupRibbonIcon(rewardToClaim);

		//Set to 0 alpha and trigger the opening animation
		ChangeAllRibbonAlpha(0);

		// iTween calls ChangeAllRibbonAlpha by name on every step, with values from 0 to 1 over
		// 0.6 s, and then calls ShowBottomBar. Renaming either method breaks this chain without a
		// compile error.
		Hashtable alphaAnim = iTween.Hash(
			"from", 0,
			"to", 1.0f,
			"time", 0.6f,
			"easetype", iTween.EaseType.linear.ToString(),
			"onupdatetarget", gameObject,
			"onupdate", "ChangeAllRibbonAlpha",
			"oncompletetarget",gameObject,
			"oncomplete","ShowBottomBar"
			);

		iTween.ValueTo(gameObject, alphaAnim);

		Hashtable scaleAnim = iTween.Hash(
			"scale", new Vector3(3.0f, 3.0f, 3.0f),
			"time", 0.6f,
			"easetype", iTween.EaseType.linear.ToString()
			);

		// The ribbon starts at 3x scale and shrinks back to its own scale, over the same 0.6 s as
		// the fade.
		iTween.ScaleFrom(Ribbon, scaleAnim);
	}

	private void AdjustIconPosition()
	{
		// This is half the estimated text width plus 1.5. For text 6 units wide the icon sits 4.5
		// units right of the label's x, just past the end of centred text.
		float newX =  RibbonTitlePart1.GetEstimatedMeshBoundsForString(RibbonTitlePart1.text).size.x / 2.0f + 1.5f;
		
		RibbonIcon.transform.localPosition = new Vector3(
			RibbonTitlePart1.transform.localPosition.x + newX,
			RibbonIcon.transform.localPosition.y,
			RibbonIcon.transform.localPosition.z
			);
	}

	private void ShowBottomBar()
	{
		ChangeBottomBarAlpha(0);

		// The bar waits 2 s after the ribbon fade ends and then fades in over 0.6 s.
		Hashtable alphaAnim = iTween.Hash(
			"delay",2.0f,
			"from", 0,
			"to", 1.0f,
			"time", 0.6f,
			"easetype", iTween.EaseType.linear.ToString(),
			"onupdatetarget", gameObject,
			"onupdate", "ChangeBottomBarAlpha"
			);
		
		iTween.ValueTo(gameObject, alphaAnim);
	}

	public void PlayRibbonIconAnimations()
	{
		StarsAnimation.gameObject.SetActive(true);
		// += picks the two-argument overload, which deactivates the object when the clip ends.
		StarsAnimation.AnimationCompleted += HideStarsAnimation;
		StarsAnimation.Play();

		RoundGlowAnimation.gameObject.SetActive(true);
		RoundGlowAnimation.AnimationCompleted += HideRoundGlowAnimation;
		RoundGlowAnimation.Play();
	}

	// Show the popup
	public void Show(int day, System.Action _onExitAction)
	{
        OnExitCallback = _onExitAction;
        this.Init(day);
		Popup.Show(null, false);
		// Runs after 0.2 s, measuring the ribbon text that Init set.
		Utils.WaitForSecondsUtils(this, 0.2f, AdjustIconPosition);
	}
	
	// Hide the popup
	public void HidePopup(System.Action callback)
	{

		// The argument runs first and then the stored exit action, which is then cleared so that a
		// later hide does not repeat it.
		Popup.Hide(() =>
		{
			if(callback != null) callback();
            if (OnExitCallback!=null)
            {
                OnExitCallback();
                OnExitCallback = null;
            }
        }, false);
	}

	public void ClaimReward(){
        if (!claimBtnClicked)
        {
            claimBtnClicked = true;
            PlayRibbonIconAnimations();
            // This is the item that Init marked as today.
            DailyRewards[Day - 1].StartUnlockingSequence();

            // The 4 s wait spans the item's 0.3 s delay, its 0.3 s shrink and 0.3 s grow, and its
            // glows, before the reward is granted.
            Utils.WaitForSecondsUtils(this, 4.0f, OnAnimationFinished);

            // The day is sent as "D" plus the number, so day 3 gives "D3".
            VaultManager.Instance.ClaimReward("D" + Day.ToString());
        }
	}

	public void OnAnimationFinished()
	{
        // The third argument is true only for Energy rewards.
        GameGlobals.AddReward(
			rewardToClaim.Type,
			rewardToClaim.Param,
            rewardToClaim.Type == EnumRewards.Energy ? true : false
			);
		PopupsManager.Instance.HideDailyRewardPopup();
	}

	private void setupRibbonIcon(DailyRewardEntity entity)
	{
		string iconName = string.Empty;
		// Each case uses the "_color" variant of the sprite name that the day item's setupIcon
		// uses.
		switch(entity.Type)
		{
		case EnumRewards.Energy:
			iconName = "light_color";
			break;
		case EnumRewards.Coins:
			iconName = "money_color";
			break;
		case EnumRewards.Boost1:
			iconName = "Untitled-9_color";
			break;
		case EnumRewards.Boost2:
			iconName = "clock_color";
			break;
		case EnumRewards.Boost3:
			iconName = "round_color";
			break;
		case EnumRewards.Boost4:
			iconName = "whistle_color";
			break;
		case EnumRewards.Boost5:
			iconName = "plaster_color";
			break;
		case EnumRewards.Diamonds:
			iconName = "diamond_color";
			break;
		case EnumRewards.ScoutingBronze:
			iconName = "sc_br_color";
			break;
		case EnumRewards.ScoutingGold:
			iconName = "sc_gold_color";
			break;
		case EnumRewards.ScoutingSilver:
			iconName = "sc_silver_color";
			break;
		}
		RibbonIcon.SetSprite(iconName);
	}

	private void ChangeAllRibbonAlpha(float value)
	{
		// Every sprite and text under Ribbon is found again on each call. Only alpha is replaced
		// and the RGB is kept.
		tk2dBaseSprite[] sprites = Ribbon.GetComponentsInChildren<tk2dBaseSprite>();
		
		foreach(tk2dBaseSprite sprite in sprites)
		{
			Color color = sprite.color;
			sprite.color = new Color(color.r,color.g,color.b,value);
		}
		
		tk2dTextMesh[] texts = Ribbon.GetComponentsInChildren<tk2dTextMesh>();
		
		foreach(tk2dTextMesh text in texts)
		{
			Color color = text.color;
			text.color = new Color(color.r,color.g,color.b,value);
		}
	}

	private void ChangeBottomBarAlpha(float value)
	{
		// BottomBar must carry a tk2dBaseSprite. Only the alpha changes.
		Color color = BottomBar.GetComponent<tk2dBaseSprite>().color;
		BottomBar.GetComponent<tk2dBaseSprite>().color = new Color(color.r,color.g,color.b,value);
		color = BottomTitle.color;
		BottomTitle.color = new Color(color.r,color.g,color.b,value);
		color = BottomTitleOutline.color;
		BottomTitleOutline.color = new Color(color.r,color.g,color.b,value);
	}

	private void HideRoundGlowAnimation()
	{
		// The null check lets Init run when no animator is assigned. The two-argument overload is
		// the AnimationCompleted handler and ignores its arguments.
		if(RoundGlowAnimation == null)
			return;
		
		HideRoundGlowAnimation(null,null);
	}
	
	private void HideRoundGlowAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip animationClip)
	{
		RoundGlowAnimation.gameObject.SetActive(false);
	}

	private void HideStarsAnimation()
	{
		if(StarsAnimation == null)
			return;

		HideStarsAnimation(null,null);
	}

	private void HideStarsAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip animationClip)
	{
		StarsAnimation.gameObject.SetActive(false);
	}

}
