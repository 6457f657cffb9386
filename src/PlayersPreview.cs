/*
 * A debug preview screen that steps through every player definition in PlayersData and shows each
 * one's evolution stages. Start collects all player IDs once and shows index 0. Previous and Next
 * move the index, wrapping around at both ends, and then call LoadPlayer. LoadPlayer picks the
 * male or female skeleton set by gender and shows stage panels according to the evolution range.
 * It fills each visible stage through SetupStats, which also stores the PlayerEntity it builds for
 * each stage. The AddPlayerEvo methods add one stored stage to the inventory under a fresh ID and
 * hide the debug manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayersPreview : MonoBehaviour
{
    public tk2dTextMesh     Evolution1_Stamina;
    public tk2dTextMesh     Evolution2_Stamina;
    public tk2dTextMesh     Evolution3_Stamina;
    public tk2dTextMesh     Evolution1_Major;
    public tk2dTextMesh     Evolution2_Major;
    public tk2dTextMesh     Evolution3_Major;
    public tk2dTextMesh     Evolution1_Minor;
    public tk2dTextMesh     Evolution2_Minor;
    public tk2dTextMesh     Evolution3_Minor;
    public tk2dBaseSprite   Evolution1_MajorIcon;
    public tk2dBaseSprite   Evolution2_MajorIcon;
    public tk2dBaseSprite   Evolution3_MajorIcon;
    public tk2dBaseSprite   Evolution1_MinorIcon;
    public tk2dBaseSprite   Evolution2_MinorIcon;
    public tk2dBaseSprite   Evolution3_MinorIcon;
    public tk2dTextMesh     Evolution1_Skill;
    public tk2dTextMesh     Evolution2_Skill;
    public tk2dTextMesh     Evolution3_Skill;


    /// <summary>
    /// Root objects of the stage panels; LoadPlayer shows the second and third panels only as far
    /// as the player's evolution range reaches.
    /// </summary>
    public GameObject      Evolution1;
    public GameObject      Evolution2;
    public GameObject      Evolution3;
    /// Draw
    public PlayerSkeletonController     Evolution1_SkeletonMan;
    public PlayerSkeletonController     Evolution2_SkeletonMan;
    public PlayerSkeletonController     Evolution3_SkeletonMan;

    public PlayerSkeletonController     Evolution1_SkeletonWoman;
    public PlayerSkeletonController     Evolution2_SkeletonWoman;
    public PlayerSkeletonController     Evolution3_SkeletonWoman;

    /// Current
    PlayerSkeletonController            Skeleton_Evolution1;
    PlayerSkeletonController            Skeleton_Evolution2;
    PlayerSkeletonController            Skeleton_Evolution3;

    public tk2dTextMesh     PlayerID;
    /// <summary>
    /// An index into allIDs, not a player ID string; Previous and Next keep it in range by wrapping
    /// around.
    /// </summary>
    private int             currentPlayerID;

    /// <summary>
    /// Player keys in the order GetAllPlayers enumerates them, captured in LoadAllPlayers.
    /// </summary>
    List<string>    allIDs;

    /// <summary>
    /// The entities last built for each stage. A stage that the current player lacks keeps the
    /// entity from an earlier player.
    /// </summary>
    PlayerEntity    currentEntityEvo1;
    PlayerEntity    currentEntityEvo2;
    PlayerEntity    currentEntityEvo3;


    


	// Use this for initialization
	void Start ()
    {
        currentPlayerID = 0;
        // The male skeletons are the default until LoadPlayer chooses by gender.
        Skeleton_Evolution1 = Evolution1_SkeletonMan;
        Skeleton_Evolution2 = Evolution2_SkeletonMan;
        Skeleton_Evolution3 = Evolution3_SkeletonMan;
        // The IDs must be loaded before LoadPlayer indexes into allIDs.
        LoadAllPlayers();

        LoadPlayer(currentPlayerID);
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void LoadAllPlayers()
    {
        // Reloads the data on each call, then builds a new ID list, so repeated calls do not
        // duplicate entries.
        PlayersData.LoadData();

        allIDs = new List<string>();
        foreach (KeyValuePair<string, PlayerDataEntity> kvp in PlayersData.GetAllPlayers())
        {
            allIDs.Add(kvp.Key);
        }
    }

    public void Previous()
    {
        // Stepping back from 0 wraps to the last index; for example, with 5 players, 0 becomes 4.
        currentPlayerID -= 1;

        if (currentPlayerID < 0)
            currentPlayerID = allIDs.Count - 1;

        LoadPlayer(currentPlayerID);
    }

    public void Next()
    {
        currentPlayerID += 1;
        // The modulo wraps past the end; for example, with 5 players, index 4 + 1 = 5 becomes 0.
        currentPlayerID = currentPlayerID % allIDs.Count;


        LoadPlayer(currentPlayerID);
    }

    void LoadPlayer(int id)
    {
        /// Unload all previous clothing data
        Evolution1_SkeletonMan.UnloadClothesCollectionData();
        Evolution2_SkeletonMan.UnloadClothesCollectionData();
        Evolution3_SkeletonMan.UnloadClothesCollectionData();

        Evolution1_SkeletonWoman.UnloadClothesCollectionData();
        Evolution2_SkeletonWoman.UnloadClothesCollectionData();
        Evolution3_SkeletonWoman.UnloadClothesCollectionData();

        PlayerDataEntity currentPlayer;
        currentPlayer = PlayersData.GetPlayer(allIDs[id]);

        // Any gender other than Male selects the female skeleton set.
        Skeleton_Evolution1 = (currentPlayer.Gender == GenderType.Male) ? Evolution1_SkeletonMan : Evolution1_SkeletonWoman;
        Skeleton_Evolution2 = (currentPlayer.Gender == GenderType.Male) ? Evolution2_SkeletonMan : Evolution2_SkeletonWoman;
        Skeleton_Evolution3 = (currentPlayer.Gender == GenderType.Male) ? Evolution3_SkeletonMan : Evolution3_SkeletonWoman;

        ///// Setup components
        #region Setup visible components
        
        Evolution1_SkeletonMan.gameObject.SetActive(currentPlayer.Gender == GenderType.Male);
        // Visibility tests Male and Female separately, so for those two genders exactly one
        // skeleton set is shown.
        Evolution2_SkeletonMan.gameObject.SetActive(currentPlayer.Gender == GenderType.Male);
        Evolution3_SkeletonMan.gameObject.SetActive(currentPlayer.Gender == GenderType.Male);

        Evolution1_SkeletonWoman.gameObject.SetActive(currentPlayer.Gender == GenderType.Female);
        Evolution2_SkeletonWoman.gameObject.SetActive(currentPlayer.Gender == GenderType.Female);
        Evolution3_SkeletonWoman.gameObject.SetActive(currentPlayer.Gender == GenderType.Female);

        #endregion;

        PlayerID.text = currentPlayer.ID;

        // The base stage, at evolutionLvl 0, is always filled. EvolutionRange 0 shows only that
        // stage, 1 adds the second and 2 adds the third. Any other value leaves the second and
        // third panels as they were left by the previous player.
        SetupStats(Evolution1_Stamina, Evolution1_Major, Evolution1_Minor, Evolution1_Skill, Evolution1_MajorIcon, Evolution1_MinorIcon, Skeleton_Evolution1, 0, currentPlayer);

        // Disable all second and third evolutions, if player lvl 0
        if (currentPlayer.EvolutionRange == 0)
        {
            Evolution2.SetActive(false);
            Evolution3.SetActive(false);
        }
        else if (currentPlayer.EvolutionRange == 1)
        {
            Evolution2.SetActive(true);
            Evolution3.SetActive(false);            

            SetupStats(Evolution2_Stamina, Evolution2_Major, Evolution2_Minor, Evolution2_Skill, Evolution2_MajorIcon, Evolution2_MinorIcon, Skeleton_Evolution2, 1, currentPlayer);
        }
        else if (currentPlayer.EvolutionRange == 2)
        {
            Evolution2.SetActive(true);
            Evolution3.SetActive(true);

            SetupStats(Evolution2_Stamina, Evolution2_Major, Evolution2_Minor, Evolution2_Skill, Evolution2_MajorIcon, Evolution2_MinorIcon, Skeleton_Evolution2, 1, currentPlayer);
            SetupStats(Evolution3_Stamina, Evolution3_Major, Evolution3_Minor, Evolution3_Skill, Evolution3_MajorIcon, Evolution3_MinorIcon, Skeleton_Evolution3, 2, currentPlayer);
        }
    }

    void SetupStats(tk2dTextMesh stamina, tk2dTextMesh major, tk2dTextMesh minor, tk2dTextMesh skill, tk2dBaseSprite majorIcon, tk2dBaseSprite minorIcon, PlayerSkeletonController skeleton, int evolutionLvl, PlayerDataEntity playerData)
    {
        // Builds the entity for the requested evolution stage, then drives both the skeleton and
        // the text fields from that entity.
        PlayerEntity entity = PlayerEntity.CreateFromPlayerDataEntity(playerData, evolutionLvl);

        skeleton.SetupFromEntity(entity);

        stamina.text = entity.Stats[PlayerStats.Stamina].ToString();
        major.text = entity.MajorStat.Value.ToString();
        // The minor stat text and icon are shown only for a positive value; otherwise both are
        // hidden.
        if (entity.MinorStat.Value > 0)
        {
            minor.gameObject.SetActive(true);
            minorIcon.gameObject.SetActive(true);
            minor.text = entity.MinorStat.Value.ToString();
            // The sprite name is the lowercased orb enum name followed by _orb; for example, a
            // value named Fire gives fire_orb.
            minorIcon.SetSprite(string.Format("{0}_orb", entity.MinorStat.Orb.ToString().ToLower()));
        }
        else
        {
            minor.gameObject.SetActive(false);
            minorIcon.gameObject.SetActive(false);
        }

        skill.text = GameGlobals.TypeToSkillName(entity.Skill);

        majorIcon.SetSprite(string.Format("{0}_orb", entity.MajorStat.Orb.ToString().ToLower()));
        

        // Stores this stage's entity so the matching AddPlayerEvo method can add it later; levels
        // outside 0 to 2 are not stored.
        if (evolutionLvl == 0)
            currentEntityEvo1 = entity;
        else if (evolutionLvl == 1)
            currentEntityEvo2 = entity;
        else if (evolutionLvl == 2)
            currentEntityEvo3 = entity;

        // Stops any animation playing on the skeleton's legacy Animation component once setup is
        // done.
        skeleton.animation.Stop();
    }


    void AddPlayerEvo1ToInventory()
    {
        // Replaces the stored entity's ID with a new one from GameGlobals before adding that
        // entity to the inventory.
        currentEntityEvo1.ID = GameGlobals.GetNewPlayerID();

        GameGlobals.AddNewPlayerToInventory(currentEntityEvo1);
        QAAndDebugManager.Instance.Hide();

    }

    void AddPlayerEvo2ToInventory()
    {
        // Works like the base-stage version; currentEntityEvo2 must have been set by an earlier
        // LoadPlayer for a player with at least two stages.
        currentEntityEvo2.ID = GameGlobals.GetNewPlayerID();
        GameGlobals.AddNewPlayerToInventory(currentEntityEvo2);
        QAAndDebugManager.Instance.Hide();
    }

    void AddPlayerEvo3ToInventory()
    {
        // Works like the base-stage version; currentEntityEvo3 is set only after LoadPlayer has
        // shown a player whose EvolutionRange is 2.
        currentEntityEvo3.ID = GameGlobals.GetNewPlayerID();
        GameGlobals.AddNewPlayerToInventory(currentEntityEvo3);
        QAAndDebugManager.Instance.Hide();
    }
}
