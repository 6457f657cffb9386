/*
 * Loads player definitions from the "all_players_data" JSON file into a static dictionary keyed by
 * player ID, then answers lookups, random picks and gacha draws from it. LoadData must run before
 * any query, because the dictionary stays null until loadDataFromString builds it. The gacha draw
 * filters by stars, then searches potentials downward, then upward, and finally falls back to
 * every player with those stars. During early draws it also uses ParametersManager and
 * FormationManager to favour positions the inventory lacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class PlayersData
{
	/// <summary>
	/// Replaced by a new dictionary on every load.
	/// </summary>
	private static Dictionary<string, PlayerDataEntity> PlayersDictionary;
	private static JSONFileDataManager DataManager = new JSONFileDataManager ("all_players_data"); 

	public static void LoadData (System.Action callback = null)
	{
		string json = DataManager.Load ();
		loadDataFromString (json);

		EvolutionManager evoMgr = EvolutionManager.Instance;

		if (callback != null) {
			callback ();
		}
	}


	public static void StoreData(string data)
	{
		DataManager.Store(data);
	}

	private static void loadDataFromString (string json)
	{
		PlayersDictionary = new Dictionary<string, PlayerDataEntity> ();

		// Expects the top-level JSON to be an array of player objects; each becomes one entry.
		ArrayList arrPlayers = MiniJSON.JsonDecode (json) as ArrayList;
		for (int i = 0; i < arrPlayers.Count; i++) {
			PlayerDataEntity p = PlayerDataEntity.CreateFromJSON (arrPlayers [i] as Hashtable);
			// Add throws if two entries share an ID.
			PlayersDictionary.Add(p.ID, p);
		}
	}

	public static Dictionary<string, PlayerDataEntity> GetAllPlayers ()
	{
		return PlayersDictionary;
	}

	public static bool PlayerIdExist (string id)
	{
		return PlayersDictionary.ContainsKey (id);
	}

	public static PlayerDataEntity GetPlayer (string id)
	{
		return PlayersDictionary [id];
	}

	public static PlayerDataEntity GetRandomPlayerBasingOnId (string id)
	{
		// The variant is the last character of the ID, read as one digit: "abc3" gives variant 3.
		// A non-digit ending throws FormatException.
		int requiredVariant = int.Parse(id.Substring(id.Length-1, 1));
		List<PlayerDataEntity> players = new List<PlayerDataEntity>();
		foreach (KeyValuePair<string, PlayerDataEntity> p in PlayersDictionary) {
			if(p.Value.Variant == requiredVariant) {
				players.Add(p.Value);
			}
		}

		if (players.Count > 0) {
			// Unity's integer Random.Range excludes the max, so every index from 0 to Count-1 can
			// be picked.
			return players[Random.Range (0, players.Count)];
		} else {
			Debug.Log("Random player error!!!!!!!!!!!!!!!!!!!!!!");
			// Returns an empty entity rather than null when no player has that variant.
			return new PlayerDataEntity();
		}
	}

	public static PlayerEntity GetPlayerEntity (string id, int evolutionLevel)
	{
		PlayerDataEntity playerDataEntity = null;
		// Unknown IDs give null here, whereas GetPlayer's indexer throws KeyNotFoundException.
		if(PlayersDictionary.TryGetValue(id, out playerDataEntity)) {
			return PlayerEntity.CreateFromPlayerDataEntity(playerDataEntity, evolutionLevel, 0);
		}
		return null;
	}

	public static List<PlayerDataEntity> GetPlayersBasingOnStarsAndPotential (int stars, int potential)
	{
		// Counted before selection, so the checks below already include this draw.
		ParametersManager.Instance.IncreaseTotalGatchaPlayersAcquired ();

		List<PlayerDataEntity> playersBasingOnStars = new List<PlayerDataEntity> ();
		foreach (KeyValuePair<string, PlayerDataEntity> player in PlayersDictionary) {
			PlayerDataEntity p = player.Value;

			// StartingStars is one higher than the stars argument: stars 0 matches StartingStars
			// 1.
			if (p.StartingStars - 1 == stars) {
				playersBasingOnStars.Add (p);
			}
		}


		List<PlayerDataEntity> retList = new List<PlayerDataEntity> ();

		int tempPotential = potential;
		bool initialSquadFullfiled = true;
		// The squad counts as unfilled only during the first few draws, and only if some position
		// 0 to 4 holds fewer than two players.
		if (ParametersManager.Instance.TotalGatchaPlayersAcquired < 6) {
			for (int i = 0; i < 5; i++) {
				if (FormationManager.Instance.GetNumberOfPlayersOnPositionInInventory ((PitchPosition)i) < 2) {
					initialSquadFullfiled = false;
				}
			}
		}

		// Tries potential, then potential-1, down to 0, stopping at the first level that yields
		// anything. While the squad rule is active, players whose position already has two are
		// skipped, so a level can yield nothing and the search goes lower.
		while (retList.Count == 0 && tempPotential >= 0) {
			
			for(int i = 0 ; i < playersBasingOnStars.Count ; i++) {
				PlayerDataEntity p = playersBasingOnStars[i];

				if (p.EvolutionRange == tempPotential) {
					if(ParametersManager.Instance.TotalGatchaPlayersAcquired < 5 && !initialSquadFullfiled) {
						if(FormationManager.Instance.GetNumberOfPlayersOnPositionInInventory(p.PlayerType) < 2) {
							retList.Add (p);
						}
					} else {
						retList.Add (p);
					}
				}
			}

			
			tempPotential --;
		}

		//In case that all the characters of this potential were acquired
		tempPotential = potential + 1;
		// Then searches upward from potential + 1; it stops once no player with these stars
		// exists at any higher potential.
		while (retList.Count == 0 && playersBasingOnStars.Exists (x => x.EvolutionRange >= tempPotential)) {
			for(int i = 0 ; i < playersBasingOnStars.Count ; i++) {
				PlayerDataEntity p = playersBasingOnStars[i];

				if(p.EvolutionRange == tempPotential) {
					retList.Add(p);
				}
			}
			
			tempPotential ++;
		}

		// None higher either: every player with these stars, the squad rule aside.
		if (retList.Count == 0) {
			retList.AddRange (playersBasingOnStars);
		}

		return retList;
	}
}
