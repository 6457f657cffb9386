/*
 * Parses a level's rewards: fixed XP and coin amounts, one reward pool per rarity, and a forced
 * pool. Pools is indexed by the EnumRarity value. The JSON keys Pool1 to Pool6 fill Common to
 * Mystic in order, and the optional Pool7 fills Unreal.
 */
using System.Collections;
using System;
using UnityEngine;

public class MapRewardEntity
{
	public int XpParticipate;
    public int XpVictory;
    public int XpScoredGoal;
    public int XpCleanSheet;
    public int CoinsParticipate;
    public int CoinsVictory;
    
    public MapRewardPoolEntity ForcedPool;
    /// <summary>
    /// Sized by EnumRarity.Count, and any slot not filled below stays null.
    /// </summary>
    public MapRewardPoolEntity[] Pools = new MapRewardPoolEntity[((int)EnumRarity.Count)];

    public MapRewardEntity()
    {
    }
    
    public static MapRewardEntity CreateFromJSON(Hashtable mapRewardEntityData)
    {
        MapRewardEntity ret = new MapRewardEntity();
        // The six XP and coin amounts are required; a missing key throws.
        ret.XpParticipate = int.Parse(mapRewardEntityData["Xp_Participate"].ToString());
        ret.XpVictory = int.Parse(mapRewardEntityData["Xp_Victory"].ToString());
        ret.XpScoredGoal = int.Parse(mapRewardEntityData["Xp_ScoredGoal"].ToString());
        ret.XpCleanSheet = int.Parse(mapRewardEntityData["Xp_CleanSheet"].ToString());
        ret.CoinsParticipate = int.Parse(mapRewardEntityData["Coins_Participate"].ToString());
        ret.CoinsVictory = int.Parse(mapRewardEntityData["Coins_Victory"].ToString());
        

        ret.Pools[(int)EnumRarity.Common] = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Pool1"] as Hashtable);
        ret.Pools[(int)EnumRarity.Uncommon] = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Pool2"] as Hashtable);
        ret.Pools[(int)EnumRarity.Rare] = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Pool3"] as Hashtable);
        ret.Pools[(int)EnumRarity.Epic] = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Pool4"] as Hashtable);
        ret.Pools[(int)EnumRarity.Legendary] = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Pool5"] as Hashtable);
        ret.Pools[(int)EnumRarity.Mystic] = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Pool6"] as Hashtable);
        if (mapRewardEntityData.ContainsKey("Pool7"))
        {
            ret.Pools[(int)EnumRarity.Unreal] = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Pool7"] as Hashtable);
        }
        else
        {
            // Without Pool7, the Unreal slot gets an empty pool whose Chance is 0 and whose Data
            // list is null.
            ret.Pools[(int)EnumRarity.Unreal] = new MapRewardPoolEntity();
        }
        // The "Forced" key is required, because a null hashtable fails inside
        // MapRewardPoolEntity.CreateFromJSON.
        ret.ForcedPool = MapRewardPoolEntity.CreateFromJSON(mapRewardEntityData["Forced"] as Hashtable);

        return ret;
    }
}
