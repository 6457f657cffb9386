/*
 * Fills a selection card from a PlayerEntity; a click sends social currency to that player's
 * external ID and registers them as selected.
 */
using UnityEngine;

public class HelperSelectionItemController : MonoBehaviour {
	public tk2dTextMesh Name;
	public tk2dTextMesh Rarity;
	public tk2dTextMesh Type;
	public PitchPosition PlayerType;
	public tk2dTextMesh[] CardStats;
	public tk2dSpriteFromTexture avatar;

	PlayerEntity Entity;
	public void Init(PlayerEntity entity){
		this.Entity = entity;
		Name.text = entity.Name;
		Rarity.text = entity.Rarity.ToString();
		Type.text = entity.PlayerType.ToString();
		FillStatsFromEntity();
	}
	
	void FillStatsFromEntity(){
		// Stat slots map to PlayerStats by casting the index 0 to 5; slots past the array's end
		// are skipped, and entries beyond six stay untouched.
		for(int i=0;i<6;i++)
		{
			if(i < CardStats.Length)
			{
				CardStats[i].text = Entity.Stats[(PlayerStats)i].ToString();
			}
		}
	}
	
	public void Click(){
		// The ID is set first, since the send call takes no argument naming the recipient.
		NetworkManagerUnity.Instance.ExternalPlayerID = this.Entity.ExternalID;
		NetworkManagerUnity.Instance.SendSocialCurrencyToExternalUser();
		HelperSelectionController.Instance.RegisterSelectedPlayer(this.Entity);
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
