/*
 * Builds one opponent team record from a decoded JSON hashtable: an integer team ID, two optional
 * per-level AI power values, and a formation holding one player list for each of pitch positions 0
 * to 4. Each player is resolved through PlayersData.GetPlayerEntity from its ID string and its
 * stored evolution number minus one.
 */
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Класс описывающий данные о команде противника.
/// </summary>
public class OpponentDataEntity
{
	/// <summary>
	/// Read from "RivalTeam_ID"; OpponentsData uses it as the dictionary key.
	/// </summary>
	public int ID;
	public Formation OpponentsFormation;
	/// <summary>
	/// Stays 0 when the key is absent, as does AIPowerPerLevel.
	/// </summary>
	public float AIGKPowerPerLevel;
	public float AIPowerPerLevel;
	
	/// <summary>
	/// Метод для создания класса OpponentDataEntity из JSON.
	/// </summary>
	public static OpponentDataEntity CreateFromJSON(Hashtable opponentEntityData)
	{
		OpponentDataEntity entity = new OpponentDataEntity();
		entity.OpponentsFormation = new Formation();
		entity.OpponentsFormation.Players = new Dictionary<PitchPosition, List<PlayerEntity>>();
		entity.ID = int.Parse(opponentEntityData["RivalTeam_ID"].ToString());	
		if(opponentEntityData.ContainsKey("AIGKPowerPerLevel"))
		{
			entity.AIGKPowerPerLevel = float.Parse(opponentEntityData["AIGKPowerPerLevel"].ToString());
		}
		if(opponentEntityData.ContainsKey("AIPowerPerLevel"))
		{
			entity.AIPowerPerLevel = float.Parse(opponentEntityData["AIPowerPerLevel"].ToString());
		}
		Hashtable membersSection = opponentEntityData["TeamMembers"] as Hashtable;
		
		// Reads keys PitchPosition_0 through PitchPosition_4. All five must be present as arrays,
		// because a missing key gives a null pitch and pitch.Count throws.
		for(int i =0; i < 5; i++)
		{
			List<PlayerEntity> players = new List<PlayerEntity>();
			 
			ArrayList pitch = membersSection[string.Format("PitchPosition_{0}",i.ToString())] as ArrayList;
			
			for(int j = 0; j < pitch.Count; j ++)
			{
				string playerID = (pitch[j] as Hashtable)["footballerID"].ToString();
				// For example, a stored footballerEvo of 1 becomes evolution 0.
				int evolution = int.Parse((pitch[j] as Hashtable)["footballerEvo"].ToString()) - 1; // -1 to represent in database a first evolution of startingStars
				
				// Entries with an empty ID are skipped, so a position list may be shorter than its
				// JSON array, or empty. Both fields are still read first, so footballerEvo must
				// parse even for empty slots.
				if(!string.IsNullOrEmpty(playerID))
				{
					PlayerEntity playerEntity = PlayersData.GetPlayerEntity(playerID, evolution);
					
					players.Add(playerEntity);
				}
			}
			
			entity.OpponentsFormation.Players.Add((PitchPosition)i, players);
		}
		
		
		return entity;
	}
}
