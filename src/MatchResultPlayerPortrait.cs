/*
 * Shows a player portrait by setting up the skeleton matching the entity's gender from that entity
 * and hiding the other skeleton.
 */
using UnityEngine;

public class MatchResultPlayerPortrait : MonoBehaviour
{
	public PlayerSkeletonController SkeletonMale;
	public PlayerSkeletonController SkeletonFemale;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void InitializePortrait(PlayerEntity entity, bool shouldLoadClothesCollectionData = true, bool AllowReposition = false)
	{
		if (entity.Gender == GenderType.Male)
		{			
			SkeletonMale.SetupFromEntity(entity, shouldLoadClothesCollectionData);
			SkeletonMale.gameObject.SetActive(true);
			SkeletonFemale.gameObject.SetActive(false);
		}
		else
		{			
			SkeletonFemale.SetupFromEntity(entity, shouldLoadClothesCollectionData);
			SkeletonFemale.gameObject.SetActive(true);
			SkeletonMale.gameObject.SetActive(false);
			
			// Only female defending midfielders of variants 5 or 6 are moved, and only when
			// repositioning is allowed. Otherwise the skeleton's position is left as it was.
			if(AllowReposition)
			{
				if(entity.PlayerType == PitchPosition.MidFieldDefending)
				{
					if(entity.Variant == 5 || entity.Variant == 6)
					{
						SkeletonFemale.transform.localPosition = new Vector3(0, -4.24f, 0);
					}
				}
			}
		}		
	}
}
