/*
 * Draws one day slot of the daily reward row and runs its unlock animation. Setup sets the icon,
 * day number and amount. Past days get the "_color" icon and the won background; today and later
 * days hide the amount and use the inactive box. StartUnlockingSequence squashes the item to zero
 * width. iTween then calls UnlockItem by name, which swaps in the active look and grows the item
 * back. Then StartRewardsAnimation plays the glows and passes the reward to a
 * DailyRewardController on the same object.
 */
using UnityEngine;

public class DailyRewardUIItemController : MonoBehaviour
{

	public bool IsLocked;

	public tk2dTextMesh labelDay;
	public tk2dTextMesh labelAmount;
	public tk2dBaseSprite Icon;
	public tk2dBaseSprite Background;
    public tk2dSpriteAnimator StarsAnimation;
    public tk2dSpriteAnimator RoundGlowAnimation;

	/// <summary>
	/// This is fetched from the same GameObject in StartRewardsAnimation and is unset before that.
	/// </summary>
	private DailyRewardController rewardController;

	/// <summary>
	/// Holds the entity from the last Setup, which StartRewardsAnimation uses.
	/// </summary>
	private DailyRewardEntity myEntity;
    
    // Use this for initialization
	void Start ()
	{
        
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Setup(DailyRewardEntity entity, bool isLocked, bool isThisDay, int day)
	{
		myEntity = entity;

        labelAmount.text = entity.Param.ToString();

		labelDay.text = day.ToString();

		// Setting the plain name first stops suffixes from stacking on repeated Setup calls. For
		// example, "money" becomes "money_color", not "money_color_color".
		setupIcon(entity);

        HideStarsAnimation();
        HideRoundGlowAnimation();

		if(isLocked || isThisDay)
		{
			labelAmount.gameObject.SetActive(false);
			// The icon is centred while the amount is hidden; UnlockItem moves it down to y -0.3
			// once the amount shows.
			Icon.transform.localPosition= new Vector3(0.0f,0.0f,-0.1f);
			Background.SetSprite("not_active_box");
		}else{
			labelAmount.gameObject.SetActive(true);
			// The current name comes from setupIcon, so "clock" becomes "clock_color".
			Icon.SetSprite(Icon.GetCurrentSpriteDef().name + "_color");
			Background.SetSprite("won_box");
		}
	}

    public void StartUnlockingSequence()
    {
        labelAmount.gameObject.SetActive(false);
        Icon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
        Background.SetSprite("not_active_box");
        // After a 0.3 s delay the x scale drops to 0 over 0.3 s while y and z stay 1. iTween then
        // calls UnlockItem by name, so renaming that method breaks the sequence.
        iTween.ScaleTo(gameObject,
               iTween.Hash(
                   "scale", new Vector3(0.0f, 1.0f, 1.0f),
                   "delay", 0.3f,
                   "time", 0.3f,
                   "oncompletetarget", this.gameObject,
                   "oncomplete", "UnlockItem"
                   )
               );

    }

    private void setupIcon(DailyRewardEntity entity)
    {
        string iconName = string.Empty;
        switch (entity.Type)
        {
            case EnumRewards.Energy:
                iconName = "light";
                break;
            case EnumRewards.Coins:
                iconName = "money";
                break;
            case EnumRewards.Boost1:
                iconName = "Untitled-9";
                break;
            case EnumRewards.Boost2:
                iconName = "clock";
                break;
            case EnumRewards.Boost3:
                iconName = "round";
                break;
            case EnumRewards.Boost4:
                iconName = "whistle";
                break;
            case EnumRewards.Boost5:
                iconName = "plaster";
                break;
            case EnumRewards.Diamonds:
                iconName = "diamond";
                break;
            case EnumRewards.ScoutingBronze:
                iconName = "sc_br";
                break;
            case EnumRewards.ScoutingGold:
                iconName = "sc_gold";
                break;
            case EnumRewards.ScoutingSilver:
                iconName = "sc_silver";
                break;
        }
        Icon.SetSprite(iconName);
    }

    private void UnlockItem()
    {
        labelAmount.gameObject.SetActive(true);
        Background.SetSprite("active_box");
        Icon.transform.localPosition = new Vector3(0.0f, -0.3f, -0.1f);
        // This expects the plain name that Setup leaves for a locked day or for today, which is
        // the item ClaimReward unlocks.
        Icon.SetSprite(Icon.GetCurrentSpriteDef().name + "_color");
        // The item grows back to full width over 0.3 s, and then StartRewardsAnimation is called
        // by name.
        iTween.ScaleTo(gameObject,
               iTween.Hash(
                   "scale", new Vector3(1.0f, 1.0f, 1.0f),
                   "time", 0.3f,
                   "oncompletetarget", this.gameObject,
                   "oncomplete", "StartRewardsAnimation"
                   )
               );
    }

    private void StartRewardsAnimation()
    {
        StarsAnimation.gameObject.SetActive(true);
        StarsAnimation.AnimationCompleted += HideStarsAnimation;
        StarsAnimation.Play();

        RoundGlowAnimation.gameObject.SetActive(true);
        RoundGlowAnimation.AnimationCompleted += HideRoundGlowAnimation;
        RoundGlowAnimation.Play();

        // This needs a DailyRewardController component on this GameObject.
        rewardController = gameObject.GetComponent<DailyRewardController>();
        rewardController.SetReward(myEntity.Param, myEntity.Type);
        // Only these five types start the controller's animation. Any other type gets only the
        // glows.
        if (rewardController.rewardType == EnumRewards.Coins || rewardController.rewardType == EnumRewards.Diamonds 
            || rewardController.rewardType == EnumRewards.PvpTicket || rewardController.rewardType == EnumRewards.Energy
            || rewardController.rewardType == EnumRewards.Experience)
        {
            rewardController.StartAnimation();
        }
        
    }

    private void HideRoundGlowAnimation()
    {
        // The same null-guard pattern as in the popup; the two-argument overload serves as the
        // completion handler.
        if (RoundGlowAnimation == null)
            return;

        HideRoundGlowAnimation(null, null);
    }

    private void HideRoundGlowAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip animationClip)
    {
        RoundGlowAnimation.gameObject.SetActive(false);
    }

    private void HideStarsAnimation()
    {
        if (StarsAnimation == null)
            return;

        HideStarsAnimation(null, null);
    }

    private void HideStarsAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip animationClip)
    {
        StarsAnimation.gameObject.SetActive(false);
    }

}
