using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player which is consider to be evolved. Can conumse another players by adding then to fusedPlayersList
/// </summary>
public class PlayerToEvolve
{
	/// <summary>
	/// The player entity. This player will be evolved 
	/// </summary>
	public PlayerEntity playerEntity;
	
	/// <summary>
	/// The fused players list. Players in this list will be consumed to evolve playerEntity 
	/// </summary>
	public List<PlayerEntity> fusedPlayersList;
	
	/// <summary>
	/// Holds copy of playerEntity before evolve
	/// </summary>
	public PlayerEntity playerBeforeEvolve;

    public PlayerToEvolve(PlayerEntity entity)
    {
        playerEntity = entity;
        fusedPlayersList = new List<PlayerEntity>();
    }
	
	/// <summary>
	/// Gets the amount of xp granted by consuming players in fusedPlayersList.
	/// </summary>
	public int XpGranted
	{
		get
		{
			int sum = 0;
			
			for(int i = 0; i < fusedPlayersList.Count; i ++)
			{
				sum += EvolveManager.XPGrantedFromFusedPlayer(playerEntity, fusedPlayersList[i]);
			}
			
			return sum;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether evolve reached max level.
	/// </summary>
	public bool MaxLevelAfetrEvolveReached
	{
		get
		{
			return LevelAfterEvolve == playerEntity.MaxEvolutionLevel;
		}
	}
	
	/// <summary>
	/// Gets the cost of evolve.
	/// </summary>
	public int EvolvePrice
	{
		get
		{
			float cost = 0;
			
			
			int levelAfterEvolve = LevelAfterEvolve;
			float xpGranted = XpGranted;
			
			// Staying on the same star charges a share of the full-level cost: cost 300, need 30,
			// 10 XP gives 100 before the multiplier.
			if(LevelAfterEvolve == playerEntity.CurrentStars)
			{				
				cost = (float)EvolveManager.CostForFullLevelEvolve(playerEntity.CurrentStars) / (float)EvolveManager.XpNeededForReachNextLevel(playerEntity.CurrentStars) * xpGranted;
			}
			else
			{
				// Otherwise pay first to finish the current star, then per star reached.
				cost += EvolveManager.CostForOneExpPoint(playerEntity.CurrentStars) * ((float)EvolveManager.XpNeededForReachNextLevel(playerEntity.CurrentStars) - playerEntity.EvolutionProgress);
				
				xpGranted -= EvolveManager.XpNeededForReachNextLevel(playerEntity.CurrentStars) - playerEntity.EvolutionProgress;
				
				for(int i = playerEntity.CurrentStars + 1; i <= levelAfterEvolve; i++)
				{	
					// Stops before the maximum star, so XP there is not charged.
					if(i >= playerEntity.MaxEvolutionLevel) 
					{					
						break;
					}
					
					if(xpGranted >= EvolveManager.XpNeededForReachNextLevel(i))
					{
						cost += EvolveManager.CostForFullLevelEvolve(i);
						
						xpGranted -= EvolveManager.XpNeededForReachNextLevel(i);
					}
					else
					{
						cost +=  EvolveManager.CostForOneExpPoint(i) * xpGranted;
					}
				}
			}
			
			return (int)((float)cost * EvolveManager.EvolvePriceMultiplier);
		}
	}
	
	/// <summary>
	/// Gets the level after evolve.
	/// </summary>
	public int LevelAfterEvolve
	{
		get
		{
			int level = playerEntity.CurrentStars;
			int xpGranted = XpGranted;
			// Current progress counts toward the first star, so 20 of 30 plus 15 granted reaches
			// the next star with 5 left.
			xpGranted += playerEntity.EvolutionProgress;
			
			// Capped at MaxEvolutionLevel; extra XP past it is discarded.
			for(int i = playerEntity.CurrentStars; i < playerEntity.MaxEvolutionLevel; i ++)
			{
				if(xpGranted >= EvolveManager.XpNeededForReachNextLevel(i))
				{
					level++;
					
					xpGranted -= EvolveManager.XpNeededForReachNextLevel(i);
				}
			}
			
			return level;
		}
	}
	
	public int PlayerXPAfterEvolve()
	{
		int levelAfterEvolce = LevelAfterEvolve;
		float xpGranted = XpGranted;
		float pointToDisplay = 0;
		if(levelAfterEvolce == playerEntity.CurrentStars)
		{
			// Uses the int XpGranted, so no star change gives progress plus granted XP.
			pointToDisplay = playerEntity.EvolutionProgress + XpGranted;
		}
		else
		{			
			xpGranted -= EvolveManager.XpNeededForReachNextLevel(playerEntity.CurrentStars) - playerEntity.EvolutionProgress;
			
			// Removes the XP for each fully passed star; what remains is progress in the new star.
			for(int i = playerEntity.CurrentStars + 1; i < levelAfterEvolce; i ++)
			{
				xpGranted -= EvolveManager.XpNeededForReachNextLevel(i);
			}
			
			pointToDisplay = xpGranted;
		}
		return  (int)pointToDisplay;
	}
	
	/// <summary>
	/// Gets the amount of XP needed to evolve.  Example 8/30
	/// </summary>
	public int XPRequiredToEvolve()
	{
		int levelAfterEvolce = LevelAfterEvolve;
		
		if(levelAfterEvolce == playerEntity.CurrentStars)
		{
			return EvolveManager.XpNeededForReachNextLevel(playerEntity.CurrentStars);
		}
		else
		{
			return EvolveManager.XpNeededForReachNextLevel(levelAfterEvolce);
		}	
	}
	
	/// <summary>
	/// Evolves the player in playerEntity. Updates levels, parts, progress, adds amount of xp and removes player that sits in fusedPlayersList.
	/// </summary>
	public void EvolvePlayer()
	{
		Debug.Log("Evolve!!!!!!!!!!!!!!!!!!!!!!!");
		// A snapshot is made through JSON before any field changes, so playerBeforeEvolve keeps
		// the old values.
		string playerEntityJson = PlayerEntity.CreateJSONFromEntity(playerEntity);
        playerBeforeEvolve = PlayerEntity.CreateFromInventoryJSON(playerEntityJson);
		
		int levelAfterEvolce = LevelAfterEvolve;
		int currentStars = playerEntity.CurrentStars;
		
		// EvolutionLevel is stored relative to StartingStars, e.g. 4 stars from 2 starting is
		// level 2.
		playerEntity.EvolutionLevel = LevelAfterEvolve - playerEntity.StartingStars;
		playerEntity.EvolutionProgress = PlayerXPAfterEvolve();

		int playerID = playerEntity.ID;
		// The evolved card gets a new ID; formation entries holding the old ID are renamed below.
		int newPlayerID = GameGlobals.GetNewPlayerID(true);
		
		if(levelAfterEvolce != currentStars)
		{
			playerEntity.RefreshPlayerAfterEvolve();
		}
		
		List<int> playerFormationChangingList = new List<int>();
		for(int i = 0; i < FormationManager.Instance.PlayerFormation.Count; i ++) // for every formation
		{
			Formation formation = FormationManager.Instance.PlayerFormation[i];
			
			foreach(KeyValuePair<PitchPosition, List<PlayerEntity>> pair in formation.Players) // for every section of this formation
			{					
				for(int playersInSectionIndex = 0; playersInSectionIndex < pair.Value.Count; playersInSectionIndex++) // for every player in this section
				{
					PlayerEntity playerEntityIteration =  pair.Value[playersInSectionIndex];
					
					if(playerEntityIteration.ID == playerID)
					{	
						playerEntityIteration.ID = newPlayerID;
						
						// A formation is listed once per matching entry, so it may be updated more
						// than once.
						playerFormationChangingList.Add(i);
					}
				}
			}
		}
		playerEntity.ID = newPlayerID; // pay attention, entities in player list in Inventory and formations are the same objects! So formation will also be changed
		
		for(int i = 0; i < playerFormationChangingList.Count; i ++) // if player was in formation, changing ID, formation must be updated in PlayerPrefs
		{
            FormationManager.Instance.ChangePlayerInFormationByID(playerFormationChangingList[i], playerID, newPlayerID);
		}
		RemovePlayersFromInventory();
		// Reloads the entity by the new ID after the inventory is saved and the manager
		// reinitialized, which can replace the objects.
		playerEntity = FormationManager.Instance.GlobalInventory[newPlayerID];
	}
	
	/// <summary>
	/// Loops through fusedPlayersList and removes all players from formation an inventory, after that save current game inventory to PlayerPrefs.
	/// </summary>
	private void RemovePlayersFromInventory()
	{
		List<int> usedIDs = new List<int>();
		for(int i = 0; i < fusedPlayersList.Count; i ++)
		{
			foreach(KeyValuePair<int, PlayerEntity> keyValuePair in FormationManager.Instance.GlobalInventory)
			{
				// Only fused players present in the inventory are removed; IDs are collected first
				// since the dictionary cannot change while it is being enumerated.
				if(fusedPlayersList[i].ID == keyValuePair.Key)
				{
					usedIDs.Add(keyValuePair.Key);
				}
			}
		}
		
		for(int i = 0; i < usedIDs.Count; i ++)
		{
			FormationManager.Instance.GlobalInventory.Remove(usedIDs[i]);
		}
		
		fusedPlayersList.Clear();
		
		FormationManager.Instance.SaveCurrentGameInventory();
		
		FormationManager.Instance.ReinitializeFormationManager();
	}
}
