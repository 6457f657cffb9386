/*
 * Shows the player's star row for an evolution and animates the stars gained, one at a time. Init
 * resets and lays out the row, works out which star indexes change, and stores them along with the
 * final partial progress. ShowUnlockedStars then uses up that list one entry per call and runs
 * OnFinish once it is empty. Progress per star runs from 0 to 5, and 5 is treated as a full star.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvolveStarsController: MonoBehaviour
{
	public StarAnimationController[] Stars = new StarAnimationController[6];
	public Transform StarsContainer;
	public tk2dSlicedSprite StarsBackground;
	
	private List<int> StarsIndexToUnlock = new List<int>();
	private Action OnFinish;
	private int lastStarProgress;

	public void Init(PlayerEntity playerBefore, PlayerEntity playerAfter, Action OnFinishCallback)
	{
		OnFinish = OnFinishCallback;
		StarsContainer.gameObject.SetActive(true);
		StarsBackground.gameObject.SetActive(true);
	    ResetAllStars();
		
		int playerBeforeMaxStars = playerBefore.MaxEvolutionLevel;
		int playerBeforeStars = playerBefore.CurrentStars;
		int playerBeforeLastStar = playerBefore.CurrentStarParts;
	    int playerAfterStars = playerAfter.CurrentStars;
        int playerAfterLastStar = playerAfter.CurrentStarParts;

	    // When the after player reaches the before player's maximum, the last star is drawn full
	    // whatever its parts count.
	    if (playerAfterStars == playerBeforeMaxStars)
	    {
            playerAfterLastStar = 5;
	    }

		ShowStars(playerBeforeStars, playerBeforeLastStar, playerAfterStars, playerAfterLastStar, playerBeforeMaxStars);
	}

	public void HideAll()
	{
		StarsContainer.gameObject.SetActive(false);
		StarsBackground.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clamps to 2..6 for layout only. Stars sit 3 units apart, so shifting the container by
	/// (max-1)*-1.5 centres the row: with 5 stars it shifts by -6, placing them from -6 to 6. The
	/// background is 100 per star wide.
	/// </summary>
	private void SetMaxStars(int maxStars)
	{
		if (maxStars > 6)
		{
			maxStars = 6;
		}

		if (maxStars < 2)
		{
			maxStars = 2;
		}
		float startPos = (maxStars - 1f) * -1.5f;
		StarsContainer.transform.localPosition = new Vector3(startPos,19.5f,0);
		StarsBackground.dimensions = new Vector3(maxStars * 100, 90);
	}

	private void ResetAllStars()
	{
		for (int i = 0; i < Stars.Length; i++)
		{
			Stars[i].gameObject.SetActive(false);
			Stars[i].transform.localPosition = new Vector3(i * 3, 0, -.05f);
            Stars[i].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        }
	}

	/// <summary>
	/// Worked case: before has 2 stars with 3 parts, after has 3 stars with 2 parts, max is 5.
	/// Indexes 0 and 1 show full. Index 2 starts at 3 and is queued, index 3 (&lt;= starsAfter)
	/// starts at 0 and is queued, and index 4 starts at 0. The list [2, 3] then fills star 2 to 5
	/// and star 3 to 2.
	/// </summary>
	private void ShowStars(int starsBefore, int lastStarProgressBefore,int starsAfter, int lastStarProgressAfter, int maxStars)
	{
		SetMaxStars(maxStars);

	    int starsBeforeIndex = starsBefore - 1;
		int maxStarIndex = maxStars - 1;
		int starsAfterIndex = starsAfter - 1;
		
		List<int> starsToUnlock = new List<int>();
		
	    for (int i = 0; i < maxStars; i++)
        {
	        Stars[i].gameObject.SetActive(true);
	        Stars[i].SetStarAlpha(0f);
            int lastStarProgressValue = 5;
	        if (i < starsBefore)
	        {
                //cela zvjezdica
                lastStarProgressValue = 5;
	            
	        } else if(i == starsBefore){
                //dio zvjezdice
                lastStarProgressValue = lastStarProgressBefore;
	            starsToUnlock.Add(i);
	            
            } else {
                if (i <= starsAfter)
                {
                    starsToUnlock.Add(i);
                    
                }
	            lastStarProgressValue = 0;
            }					
            Stars[i].Init(lastStarProgressValue);
            Stars[i].ShowStarOnAlpha();
        }

        StarsBackgroundAlphaIn();
        StarsIndexToUnlock = starsToUnlock;
        lastStarProgress = lastStarProgressAfter;
        
        ShowUnlockedStars();
   }
    
	private void StarsBackgroundAlphaIn()
	{
		StarsBackgroundAlphaOnChange(0);
		

		Hashtable param = iTween.Hash(
			"from", 0,
			"to", 1f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear.ToString(),
			"onupdatetarget", gameObject,
			"onupdate", "StarsBackgroundAlphaOnChange"
		);
		iTween.ValueTo(gameObject, param);
	}

	private void StarsBackgroundAlphaOnChange(float value)
	{
		Color c = StarsBackground.color;
		c.a = value;
		StarsBackground.color = c;
	}

	/// <summary>
	/// Every entry but the last fills to 5. The last fills to lastStarProgress; when that is 0 it
	/// is dropped with an immediate recursive call, which ends in OnFinish. Each animating call
	/// removes one entry, and the method is public so a later call can play the next one.
	/// </summary>
	public void ShowUnlockedStars()
	{
		if (StarsIndexToUnlock.Count == 0)
		{
			Debug.LogError("All stars unlocked");
			if (OnFinish != null)
			{
				OnFinish();
			}
		}
		else if(StarsIndexToUnlock.Count == 1)
		{
			//animate last star, do it only if it was changed
			if (lastStarProgress != 0)
			{
				Stars[StarsIndexToUnlock[0]].PlayStarAnimation(lastStarProgress);
				StarsIndexToUnlock.RemoveAt(0);
			}
			else
			{
				StarsIndexToUnlock.RemoveAt(0);
				ShowUnlockedStars();
			}
			
		} else {
			//animate full star
			Stars[StarsIndexToUnlock[0]].PlayStarAnimation(5);
			StarsIndexToUnlock.RemoveAt(0);
		}
	}
	
}
