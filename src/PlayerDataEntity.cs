/*
 * Converts player data between three forms: static per-player definitions parsed from JSON (a
 * PlayerDataEntity holding one PlayerEvolutionEntity per evolution step); live PlayerEntity
 * instances built from a definition plus an evolution level and progress; and saved forms, meaning
 * inventory JSON and BelviniaGameProfile.Player. CreateFromPlayerDataEntity does the core work: it
 * sets stars, nationality, skin, name and skill, and it interpolates stats toward the next
 * evolution step according to star parts. The inventory and profile loaders call it and then
 * overwrite appearance, skill and ID with saved values. CreateJSONFromEntity and
 * CreateBelviniaGameProfilePlayerFromEntity write those same fields back out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Класс описывающий свойства определенного игрока.
/// </summary>
public class PlayerEvolutionEntity
{
	/// <summary>
	/// Keyed by the first six PlayerStats values, each read from a JSON key equal to the enum name.
	/// </summary>
	public Dictionary<PlayerStats, int> Stats;
	public Dictionary<BodyPart, int> BodyParts;
	public string PassivePowerSkill;
	public string PassivePowerSkillActivator;
	
	public static PlayerEvolutionEntity CreateFromJSON(Hashtable playerEntityData)
	{
		PlayerEvolutionEntity entity = new PlayerEvolutionEntity();
		
		Dictionary<PlayerStats, int> stats = new Dictionary<PlayerStats, int>();
		
		// All six stat keys must be present; a missing key gives null, and ToString on it throws.
		for(int i = 0; i < 6; i ++)
		{
			stats.Add((PlayerStats)i, int.Parse(playerEntityData[((PlayerStats)i).ToString()].ToString()));
		}
		
		entity.Stats = stats;
		
		entity.BodyParts = new Dictionary<BodyPart, int>();
		// Body parts are optional. Only enum values 0 to 19 that appear as keys are stored,
		// converted by GameGlobals.BodyPartStringToInt.
		for(int i = 0; i < 20; i ++)
		{
			string bp = ((BodyPart) i).ToString();
			if(playerEntityData.ContainsKey(bp))
			{
				entity.BodyParts.Add((BodyPart) i, GameGlobals.BodyPartStringToInt(playerEntityData[bp].ToString()));
			}
		}
		
		if(playerEntityData.ContainsKey("PassivePowerSkill"))
		{
			entity.PassivePowerSkill = playerEntityData["PassivePowerSkill"].ToString();
		}
		
		if(playerEntityData.ContainsKey("PassivePowerSkillActivator"))
		{			
			entity.PassivePowerSkillActivator = playerEntityData["PassivePowerSkillActivator"].ToString();
		}
		
		return entity;
	}
}

/// <summary>
/// Данные о игроке
/// </summary>
public class PlayerDataEntity
{
	public string ID;
	public string NamePrefix;
	/// <summary>
	/// Defaults to empty, which CreateFromPlayerDataEntity treats as having no localized prefix.
	/// </summary>
	public string LocNamePrefix = string.Empty;
	public string Nationality;
	public string Name;
	public int StartingStars;
	public int EvolutionRange;
	public GenderType Gender;
	public int SkinColor;
	public int Variant;
	public PitchPosition PlayerType;
	public List<PlayerEvolutionEntity> Data;	
	
	public static PlayerDataEntity CreateFromJSON(Hashtable playerEntityData)
	{
		PlayerDataEntity entity = new PlayerDataEntity();
		if(playerEntityData.ContainsKey("ID"))
		{
			entity.ID = playerEntityData["ID"].ToString();
			// The last character of the ID must be a digit; an ID ending in 2 gives Variant 2.
			entity.Variant = int.Parse(entity.ID.Substring(entity.ID.Length-1, 1));
			// Prefixes are tested in this order: GK, DEF, MIDDEF, MIDOFF. Any other prefix falls
			// through to Offense.
			entity.PlayerType = entity.ID.StartsWith("GK") ? PitchPosition.Goalkeeping : entity.ID.StartsWith("DEF") ? PitchPosition.Defending : entity.ID.StartsWith("MIDDEF") ? PitchPosition.MidFieldDefending : entity.ID.StartsWith("MIDOFF") ? PitchPosition.MidFieldOffense : PitchPosition.Offense;
		}
		if(playerEntityData.ContainsKey("Nationality"))
		{
			entity.Nationality = playerEntityData["Nationality"].ToString();
		}
		if(playerEntityData.ContainsKey("StartingStars"))
		{
			entity.StartingStars = int.Parse(playerEntityData["StartingStars"].ToString());
		}
		if(playerEntityData.ContainsKey("EvolutionRange"))
		{
			entity.EvolutionRange = int.Parse(playerEntityData["EvolutionRange"].ToString());
		}
		if(playerEntityData.ContainsKey("Gender"))
		{
			// Gender is stored 1-based in JSON, so 1 maps to enum value 0.
			entity.Gender = (GenderType) (int.Parse(playerEntityData["Gender"].ToString())-1);
		}
		if(playerEntityData.ContainsKey("SkinColor"))
		{
			entity.SkinColor = int.Parse(playerEntityData["SkinColor"].ToString());
		}
		
		if(playerEntityData.ContainsKey("NamePrefix"))
		{
			entity.NamePrefix = playerEntityData["NamePrefix"].ToString();
		}
		if(playerEntityData.ContainsKey("LocNamePrefix"))
		{
			entity.LocNamePrefix = playerEntityData["LocNamePrefix"].ToString();
		}
		if(playerEntityData.ContainsKey("Name"))
		{
			entity.Name = playerEntityData["Name"].ToString();
		}
		// Data must hold at least EvolutionRange + 1 entries, because the loop reads indices 0 to
		// EvolutionRange. A range of 2 reads three entries, and any extra entries are ignored. If
		// EvolutionRange is absent it stays 0, so only one entry is read.
		ArrayList data = playerEntityData["Data"] as ArrayList;
		
		entity.Data = new List<PlayerEvolutionEntity>();
		for(int i = 0; i < entity.EvolutionRange + 1; i ++)
		{
			entity.Data.Add(PlayerEvolutionEntity.CreateFromJSON(data[i] as Hashtable));
		}
		
		
		return entity;
	}
	public override string ToString()
    {
        return "ID = " + ID;
    }
}

/// <summary>
/// Описывает объект игрока.
/// </summary>
public class PlayerEntity
{
	public Dictionary<PlayerStats, int> Stats;
	public PitchPosition PlayerType;

	/// <summary>
	/// The name
	/// </summary>
	public string Name;
	/// <summary>
	/// The rarity
	/// </summary>
	public ScoutingPassRarity Rarity;
	/// <summary>
	/// The _data identifier
	/// </summary>
	public string DataID;
	/// <summary>
	/// The _identifier
	/// </summary>
	public int ID;
	/// <summary>
	/// The _starting stars
	/// </summary>
	public int StartingStars;
	/// <summary>
	/// The _current stars
	/// </summary>
	public int CurrentStars;
	/// <summary>
	/// The _evolution level
	/// </summary>
	public int EvolutionLevel;
	/// <summary>
	/// The _maximum evolution level
	/// </summary>
	public int MaxEvolutionLevel;
	/// <summary>
	/// The _evolution progress
	/// </summary>
	public int EvolutionProgress;
	/// <summary>
	/// The current star parts
	/// </summary>
	public int CurrentStarParts = 0;
	/// <summary>
	/// The _nationality
	/// </summary>
	public EnumNationality Nationality;
	/// <summary>
	/// The _major stat
	/// </summary>
	public OrbColorStat MajorStat;
	/// <summary>
	/// The _minor stat
	/// </summary>
	public OrbColorStat MinorStat;
	/// <summary>
	/// The _passive power skills activator
	/// </summary>
	public string PassivePowerSkillActivator;
	public int Variant;
	public PlayerDataEntity playerDataEntity; // saving refference for future having possibility update skill
	/// <summary>
	/// The _skill
	/// </summary>
	public PlayerSkillType Skill;
	public GenderType Gender;
	
	private SkinColor skin;

	public string ExternalID;
	
	/// <summary>
	/// Fills all six stats with 0, so every stat key exists before anything is loaded.
	/// </summary>
	public PlayerEntity()
	{
		Stats = new Dictionary<PlayerStats, int>();
		for(int i = 0; i < 6; i ++)
		{
			Stats.Add((PlayerStats)i, 0);
		}
	}
	
	public SkinColor Skin
	{
		get
		{
			return skin;
		}
	}
	
	/// <summary>
	/// Male IDs above 4 and female IDs above 104 are rejected after a log message, which leaves the
	/// previous skin in place. A female ID below 100 is shifted up by 100, so 2 becomes 102, and
	/// both 2 and 102 end up as the same skin.
	/// </summary>
	public void SetSkinColor(int idColor, GenderType type)
	{
		if((type == GenderType.Male && idColor > 4) || (type == GenderType.Female && idColor > 104))
		{
			UnityEngine.Debug.LogError(string.Format("Unexpected skin id ({0}), should go from 0 to {1}", idColor, 4));
			
			return;
		}
		
		if(type == GenderType.Female && idColor < 100)
		{
			idColor += 100;
		}
		
		skin = (SkinColor)idColor;
	}
	
	/// <summary>
	/// Create player entity from datafile
	/// </summary>
	public static PlayerEntity CreateFromPlayerDataEntity(PlayerDataEntity entity, int evolutionLevel, int evolutionProgress = 0)
	{
		PlayerEntity pe = new PlayerEntity();
		
		pe.playerDataEntity = entity;
		// For example, 2 starting stars at evolution level 1 give 3 current stars. With an
		// EvolutionRange of 3, the maximum is 5 stars.
		pe.CurrentStars = evolutionLevel + entity.StartingStars;
		pe.MaxEvolutionLevel = entity.StartingStars + entity.EvolutionRange;
		pe.Gender = entity.Gender;
		// An empty or "-1" nationality is replaced by a random one from the first 20 enum values.
		pe.Nationality = GameGlobals.StringToNationality(string.IsNullOrEmpty(entity.Nationality) || entity.Nationality == "-1" ? randomNationality() : entity.Nationality);
		int idColor; 
		
		// A SkinColor of -1 means the skin is derived from the resolved nationality.
		if(entity.SkinColor == -1)
		{
			idColor = (int)GameGlobals.NationalityToSkinColor(pe.Nationality);
		}
		else
		{
			idColor = entity.SkinColor;
		}
		
		pe.SetSkinColor(idColor, pe.Gender); 
		
		// Without a known localized prefix, the name is "NamePrefix name". Otherwise the localized
		// string is used as a format with the name as {0}. An empty Name is replaced by a random
		// one for the nationality and gender.
		if(string.IsNullOrEmpty(entity.LocNamePrefix) || !Localization.instance.Contains(entity.LocNamePrefix))
		{
			pe.Name = string.Format("{0} {1}", entity.NamePrefix, string.IsNullOrEmpty(entity.Name) ? randomName(pe.Nationality, pe.Gender) : entity.Name);
		}
		else
		{
			pe.Name = string.Format(Localization.instance.Get(entity.LocNamePrefix), string.IsNullOrEmpty(entity.Name) ? randomName(pe.Nationality, pe.Gender) : entity.Name);
		}
		
		Dictionary<PlayerStats, int> stats = new Dictionary<PlayerStats, int>();
		
		// Progress is turned into a percentage of the XP needed at the current star count: 15 of
		// 30 gives 50, which EvolveManager maps to a star-part count. At the top level, where
		// evolutionLevel equals EvolutionRange, the count is 0.
		pe.CurrentStarParts = evolutionLevel < entity.EvolutionRange ? EvolveManager.GetStarPartCountForProgressPercent((float)evolutionProgress / (float)EvolveManager.XpNeededForReachNextLevel(pe.CurrentStars) * 100f) : 0;
		float percentageAdd = evolutionLevel < entity.EvolutionRange ? EvolveManager.PercentStatChangeOnStarParts[pe.CurrentStarParts] : 0f;
		for(int i = 0; i < 6; i ++)
		{
			stats.Add((PlayerStats)i, entity.Data[evolutionLevel].Stats[(PlayerStats)i]);
			
			// Stats move toward the next level only when progress is above 0 and the star parts
			// are between 1 and 4. The condition also guarantees that Data[evolutionLevel + 1]
			// exists. For example, a stat of 40 that becomes 50 at the next level, with
			// percentageAdd 0.4, gains (int)(0.4 * 10) = 4.
			if(evolutionLevel < entity.EvolutionRange && evolutionProgress > 0 && pe.CurrentStarParts > 0 && pe.CurrentStarParts < 5)
			{
				int delta = entity.Data[evolutionLevel + 1].Stats[(PlayerStats)i] - entity.Data[evolutionLevel].Stats[(PlayerStats)i];
				
				stats[(PlayerStats)i] += (int)(percentageAdd * delta);
			}
		}
		
		pe.Stats = stats;
		
		// Computed only after pe.Stats is assigned, because pe itself is passed in.
		pe.MajorStat = GameGlobals.PlayerMajorStat(pe);
		pe.MinorStat = GameGlobals.PlayerMinorStat(pe);
		// Taken from the definition at this level; the loaders may replace it with a saved skill.
		pe.Skill = GameGlobals.IDToSkillType(entity.Data[evolutionLevel].PassivePowerSkill, pe);
		// ID is left at 0 here, and the loaders set it from saved data when it is present.
		pe.DataID = entity.ID;
		pe.PassivePowerSkillActivator = entity.Data[evolutionLevel].PassivePowerSkillActivator;
		
		pe.EvolutionLevel = evolutionLevel;
		pe.EvolutionProgress = evolutionProgress;
		
		pe.PlayerType = entity.PlayerType;
		pe.Variant = entity.Variant;
		
		return pe;
	}
	
	/// <summary>
	/// Re-reads the skill from the definition at the current EvolutionLevel. Nothing happens when
	/// there is no definition reference; in this code only CreateFromPlayerDataEntity sets one.
	/// </summary>
	public void RefreshPlayerAfterEvolve()
	{
		if (playerDataEntity != null) 
		{
			Skill = GameGlobals.IDToSkillType(playerDataEntity.Data[EvolutionLevel].PassivePowerSkill, this);
		}
	}
	
	private static string verifyNationality(string nationality)
	{
		if(string.IsNullOrEmpty(nationality) || nationality == "-1")
		{
			return randomNationality();
		}
		
		return nationality;
	}
	
	/// <summary>
	/// An empty name or "-1" is replaced by a random name that carries the prefix.
	/// </summary>
	private static string verifyName(string name, EnumNationality nationality, GenderType gender, string playerPrefix = null, string playerLocPrefix = null)
	{
		if(string.IsNullOrEmpty(name) || name == "-1")
		{
			return randomName(nationality, gender, playerPrefix, playerLocPrefix);
		}
		
		return name;
	}
	
	
	private static string randomNationality()
	{
		// Random.Range with int arguments excludes the upper bound, so values run from 0 to 19.
		return ((EnumNationality)UnityEngine.Random.Range(0, 20)).ToString();
	}
	
	/// <summary>
	/// Male uses the male pool and any other gender uses the female pool. An empty pool makes the
	/// index lookup throw. A known localized prefix is used as a format; otherwise the plain prefix
	/// and a space go in front, or the name stands alone when the prefix is null.
	/// </summary>
	private static string randomName(EnumNationality nationality, GenderType gender, string playerPrefix = null, string playerLocPrefix = null)
	{
		List<string> namePool = gender == GenderType.Male ? NationalitiesNamesData.GetNationalityData(nationality).MaleNames : NationalitiesNamesData.GetNationalityData(nationality).FemaleNames;
		
		string name = namePool[UnityEngine.Random.Range(0, namePool.Count)];
		
		if(string.IsNullOrEmpty(playerLocPrefix) || !Localization.instance.Contains(playerLocPrefix))
		{
			return playerPrefix != null ? playerPrefix + " " + name : name;
		}
		else
		{
			return string.Format(Localization.instance.Get(playerLocPrefix), name);
		}
	}
	/// <summary>
	/// Create player from JSON
	/// </summary>
	public static PlayerEntity CreateFromInventoryJSON(string json)
	{
		return CreateFromInventoryJSON(MiniJSON.JsonDecode(json) as Hashtable);
	}
	
	/// <summary>
	/// Create player from JSON
	/// </summary>
	public static PlayerEntity CreateFromInventoryJSON(Hashtable playerEntityData)
	{
		// Requires the keys DataID, EvolutionLevel, EvolutionProgress, SkinColor, Skill,
		// Nationality and Name; ID is optional. The randomly chosen appearance from
		// CreateFromPlayerDataEntity is overwritten by the saved values, and a saved "-1" name or
		// nationality is randomized again.
		string dataId = playerEntityData["DataID"].ToString();
		int evolutionLevel = int.Parse(playerEntityData["EvolutionLevel"].ToString());
		int evolutionProgress = int.Parse(playerEntityData["EvolutionProgress"].ToString());
		PlayerDataEntity pde = PlayersData.GetPlayer(dataId);
		PlayerEntity entity = CreateFromPlayerDataEntity(pde, evolutionLevel, evolutionProgress);
		entity.EvolutionProgress = evolutionProgress;
		// CreateFromPlayerDataEntity never sets StartingStars, so every loader sets it here.
		entity.StartingStars = pde.StartingStars;
		entity.MaxEvolutionLevel = entity.StartingStars + pde.EvolutionRange;
		entity.SetSkinColor(int.Parse(playerEntityData["SkinColor"].ToString()), entity.Gender);
		entity.Skill = GameGlobals.IDToSkillType(playerEntityData["Skill"].ToString(), entity);
		// The nationality is replaced before the name is checked, so any random name matches the
		// saved nationality. The skin was set earlier and is not re-derived from it.
		entity.Nationality = GameGlobals.StringToNationality(verifyNationality(playerEntityData["Nationality"].ToString()));
		entity.Name = verifyName(playerEntityData["Name"].ToString(), entity.Nationality, entity.Gender, pde.NamePrefix, pde.LocNamePrefix);
		if(playerEntityData.ContainsKey("ID"))
		{
			entity.ID = int.Parse(playerEntityData["ID"].ToString());
		}
		
		return entity;
	}
	/// <summary>
	/// Create player from JSON
	/// </summary>
	public static PlayerEntity CreateFromInventoryJSONWithRandomAppearance(Hashtable playerEntityData)
	{
		// Unlike CreateFromInventoryJSON, this keeps the nationality, skin and name generated by
		// CreateFromPlayerDataEntity. Only the skill and ID come from the saved data.
		string dataId = playerEntityData["DataID"].ToString();
		int evolutionLevel = int.Parse(playerEntityData["EvolutionLevel"].ToString());
		int evolutionProgress = int.Parse(playerEntityData["EvolutionProgress"].ToString());
		PlayerDataEntity pde = PlayersData.GetPlayer(dataId);
		PlayerEntity entity = CreateFromPlayerDataEntity(pde, evolutionLevel, evolutionProgress);
		entity.EvolutionProgress = evolutionProgress;
		entity.StartingStars = pde.StartingStars;
		entity.MaxEvolutionLevel = entity.StartingStars + pde.EvolutionRange;
		entity.Skill = GameGlobals.IDToSkillType(playerEntityData["Skill"].ToString(), entity);
		
		if(playerEntityData.ContainsKey("ID"))
		{
			entity.ID = int.Parse(playerEntityData["ID"].ToString());
		}
		
		return entity;
	}
	/// <summary>
	/// Creates player entity JSON from entity.
	/// </summary>
	/// <returns>The JSO n from entity.</returns>
	/// <param name="entity">Entity.</param>
	public static string CreateJSONFromEntity(PlayerEntity entity)
	{
		// Writes the keys that CreateFromInventoryJSON reads, plus PassivePowerSkillActivator,
		// which that loader takes from the definition instead of reading back. SkinColor is
		// written as the stored enum value, such as 102 for a shifted female skin.
		Hashtable ht = new Hashtable();
		ht.Add("DataID", entity.DataID);
		ht.Add("Name", entity.Name);
		ht.Add("EvolutionLevel", entity.EvolutionLevel);
		ht.Add("EvolutionProgress", entity.EvolutionProgress);
		ht.Add("Skill", GameGlobals.SkillTypeToID(entity.Skill));
		ht.Add("SkinColor", (int)entity.Skin);	
		ht.Add("Nationality", entity.Nationality.ToString());
		ht.Add("PassivePowerSkillActivator", entity.PassivePowerSkillActivator);
		ht.Add("ID", entity.ID);
		
		return MiniJSON.JsonEncode(ht);
	}
	public static BelviniaGameProfile.Player CreateBelviniaGameProfilePlayerFromEntity(PlayerEntity entity)
	{
		BelviniaGameProfile.Player player = new BelviniaGameProfile.Player();
		player.DataID = entity.DataID;
		player.Name = entity.Name;
		player.EvolutionLevel = entity.EvolutionLevel;
		player.EvolutionProgress = entity.EvolutionProgress;
		player.Skill = GameGlobals.SkillTypeToID(entity.Skill);
		player.SkinColor = (int)entity.Skin;
		player.Nationality = entity.Nationality.ToString();
		player.PassivePowerSkillActivator = entity.PassivePowerSkillActivator;
		player.PlayerID = entity.ID;
		return player;
	}

	public static PlayerEntity CreateEntityFromBelviniaGameProfilePlayer(BelviniaGameProfile.Player p)
	{
		string dataId = p.DataID;
		// Calling .Value on these nullable fields, and on SkinColor, throws
		// InvalidOperationException when a value is missing. PlayerID alone is optional.
		int evolutionLevel = p.EvolutionLevel.Value;
		int evolutionProgress = p.EvolutionProgress.Value;
		PlayerDataEntity pde = PlayersData.GetPlayer(dataId);
		PlayerEntity entity = CreateFromPlayerDataEntity(pde, evolutionLevel, evolutionProgress);
		entity.EvolutionProgress = evolutionProgress;
		entity.StartingStars = pde.StartingStars;
		entity.MaxEvolutionLevel = entity.StartingStars + pde.EvolutionRange;
		entity.SetSkinColor(p.SkinColor.Value, entity.Gender);
		entity.Skill = GameGlobals.IDToSkillType(p.Skill, entity);
		entity.Nationality = GameGlobals.StringToNationality(verifyNationality(p.Nationality));
		entity.Name = verifyName(p.Name, entity.Nationality, entity.Gender, pde.NamePrefix, pde.LocNamePrefix);
		if (p.PlayerID.HasValue)
		{
			entity.ID = p.PlayerID.Value;
		}
		return entity;
	}
}
