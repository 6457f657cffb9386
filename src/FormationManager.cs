/*
 * Loads, repairs and saves the player's inventory and several team formations through
 * SaveLoadManager keys, writing each inventory or formation string together with a _backup copy.
 * Init reads the global inventory first, falling back to the backup and then to DataManager's
 * default data. Only then does it restore each formation slot, because validating and expanding a
 * formation looks players up in GlobalInventory. Formations are stored in a short form of nine
 * slot IDs plus a LeaderID and expanded into full player data before Formation parses them. Every
 * player not placed in a slot goes to that slot's bench list.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;

public class FormationManager : MonoBehaviour
{
    #region Singleton
    private static FormationManager _instance = null;

    /// <summary>
    /// Shared by every instance. Init reads from it only when no usable saved inventory exists, and
    /// StoreData writes to it.
    /// </summary>
    private static JSONFileDataManager DataManager = new JSONFileDataManager( "default_inventory" );

    public static FormationManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // The first instance wins. A later one returns early and leaves _instance unchanged, but
        // its own GameObject stays alive.
        if( _instance != null )
        {
            return;
        }
        _instance = this;
    }

    #endregion



    #region Public Variables

    /// <summary>
    /// One entry per formation slot, index-aligned with PlayerInventory. Init rebuilds both from
    /// scratch.
    /// </summary>
    public List<Formation> PlayerFormation;
    /// <summary>
    /// Bench list per slot: every GlobalInventory player whose ID is not placed in that slot's
    /// formation.
    /// </summary>
    public List<List<PlayerEntity>> PlayerInventory;
    /// <summary>
    /// Every owned player, keyed by its ID.
    /// </summary>
    public Dictionary<int,PlayerEntity> GlobalInventory;

    /// <summary>
    /// Index into PlayerFormation and PlayerInventory. The two getters below throw unless it is
    /// below their count.
    /// </summary>
    public int SelectedFormation;
    public int NumberOfFormations;


    public Formation GetSelectedFormation {
        get {
            return PlayerFormation[SelectedFormation];
        }
    }

    public List<PlayerEntity> GetSelectedInventory {
        get {
            return PlayerInventory[SelectedFormation];
        }
    }

    public PlayerEntity GetLeader {
        get {
            Debug.LogError("TODO: GetLeader - best player");
            return null;
        }
    }
  
  #endregion

    // Use this for initialization
  void Start ()
  {
  }

  // Update is called once per frame
  void Update ()
  {
  }
  
  /// <summary>
  /// Rebuilds every list from saved keys. SaveFormation and the ChangePlayer methods write only to
  /// saved keys, so the lists show their changes once this runs.
  /// </summary>
  public void ReinitializeFormationManager()
  {
     Init();
  }
  
  public void Init()
  {
     // Set only when the default data is used, so that CreateInventoryFromJSON gives those players
     // a random appearance.
     bool needInitialSetup = false;
     PlayerInventory = new List<List<PlayerEntity>>();
     PlayerFormation = new List<Formation>();

    SelectedFormation = SaveLoadManager.Instance.GetInt( "PlayerSelectedFormation" , 0 );
    NumberOfFormations = SaveLoadManager.Instance.GetInt( "PlayerNumberOfFormations" , 1 );

    string globalInventoryJSON =  SaveLoadManager.Instance.GetString( "GlobalInventory" , string.Empty );
    // Validation parses with isInitial still false and throws the parsed result away.
    if ( !IsCorrectGlobalInventory( globalInventoryJSON, needInitialSetup ) )
    {
        globalInventoryJSON =  SaveLoadManager.Instance.GetString( "GlobalInventory_backup" , string.Empty );
    }       
    // Reached when the primary copy failed and the backup is empty, or both are empty. The default
    // data then replaces the string.
    if ( string.IsNullOrEmpty( globalInventoryJSON ) )
    {
        needInitialSetup = true;
        globalInventoryJSON = DataManager.Load();
    }


    GlobalInventory = CreateInventoryFromJSON( globalInventoryJSON, needInitialSetup );



    // Stores the string as read. SaveCurrentGameInventory writes a re-serialised copy at the end
    // of Init.
    SaveLoadManager.Instance.SetString( "GlobalInventory_backup" , globalInventoryJSON );
    
    // GlobalInventory must already be built here, because IsCorrectFormation, AutoPickBestTeam and
    // the expansion below all look players up in it.
    for( int i = 0; i < NumberOfFormations; i++ )
    {
        string formationJSON =  SaveLoadManager.Instance.GetString( "PlayerFormation" + i , string.Empty );
        if ( !IsCorrectFormation( formationJSON ) )
        {
            formationJSON =  SaveLoadManager.Instance.GetString( "PlayerFormation_backup" + i , string.Empty );
        }   
        // When both stored copies fail, empty ones included, this slot gets an automatic team,
        // which is then saved to both keys.
        if ( !IsCorrectFormation( formationJSON ) )
        {
            formationJSON = AutoPickBestTeam();
        }   

        SaveLoadManager.Instance.SetString( "PlayerFormation" + i, formationJSON );
        SaveLoadManager.Instance.SetString( "PlayerFormation_backup" + i, formationJSON );
            

        List<int> playersIDthatAreIndFormation  = new List<int>();

        // Expansion adds to playersIDthatAreIndFormation every slot ID found in GlobalInventory.
        // An ID not found, such as the -1 of an empty slot, is not added.
        string formationJSON_2 = BuildJSONFromShortFormation( formationJSON, playersIDthatAreIndFormation  );
        PlayerFormation.Add(Formation.CreateFromJSON( formationJSON_2) );
        
        List<PlayerEntity> SelectedFormationInventory = new List<PlayerEntity>();
        // Example: inventory IDs 1–7, with slots 0–4 holding 1–5 and -1 elsewhere, gives a bench
        // of 6 and 7.
        foreach( var player in GlobalInventory )
        {
            if ( !playersIDthatAreIndFormation.Contains( player.Key ) )
            {
                SelectedFormationInventory.Add( player.Value );
            }   
        }

         
        PlayerInventory.Add( SelectedFormationInventory );
        
    }
    

    if ( needInitialSetup && GameGlobals.IsDebugBuild )
    {
        Debug.LogWarning("Save current game inventory");
    }
    // Runs on every Init and rewrites both inventory keys from the parsed entities. This also
    // saves appearances that were randomised during a first setup.
    SaveCurrentGameInventory();
    
    
  }
  
  /// <summary>
  /// Builds a short-form formation: greedy picks for slots 0–4, slots 5–8 set to -1, one extra
  /// player placed in a secondary slot, and a LeaderID. Reads Instance rather than this.
  /// </summary>
  public string AutoPickBestTeam()
  {
    Hashtable formationData = new Hashtable();
    
    List<int> selectedIndexes = new List<int> ();
    
    int ffID = 0;
    
    int formationLeaderID = -1;

    // When at most one player has Offense above zero, a player with Offense cannot displace the
    // current pick in a slot whose key stat is MidFieldOffense.
    int numberOfOffensives = Instance.GetNumberOfPlayersWithStat( PlayerStats.Offense );
    
    for( int pitchPosition = 0; pitchPosition < 5 ; pitchPosition++ )
    {
        PlayerEntity bestFittedFP = null;
        int indexForBest = 0;

        foreach( var playerItem in Instance.GlobalInventory )
        {
          
        if ( !selectedIndexes.Contains( playerItem.Key ) )
            {
                
                // && binds tighter than ||, so the first unpicked player is always taken. A later
                // player replaces it only with a strictly higher key stat that also passes the
                // MidFieldOffense check, so on a tie the player met earlier in dictionary order
                // stays.
                if( bestFittedFP == null || bestFittedFP.Stats[GameGlobals.PitchPositionToBestValuableStat( (PitchPosition)pitchPosition) ] < playerItem.Value.Stats[ GameGlobals.PitchPositionToBestValuableStat( (PitchPosition)pitchPosition ) ] 
                     && (GameGlobals.PitchPositionToBestValuableStat( (PitchPosition)pitchPosition )!= PlayerStats.MidFieldOffense ||  playerItem.Value.Stats[PlayerStats.Offense] ==0 || numberOfOffensives>1  ) )
                {
                    bestFittedFP = playerItem.Value;
                    indexForBest = playerItem.Key;
                }
            }
        }
        
        // ffID equals pitchPosition in this loop, so the leader is the player picked for slot 4.
        if( ffID == 4 )
        {
            formationLeaderID = indexForBest;
        }
        
        formationData.Add( string.Format( "PitchPosition_{0}" , ffID++ ), indexForBest );
        selectedIndexes.Add( indexForBest );
    }
    
    // Slots 5–8 start at -1. An ID absent from GlobalInventory leaves its slot empty when
    // expanded.
    for( int i = 5; i < 9; i++ )
    {
        formationData.Add( string.Format ( "PitchPosition_{0}" , i.ToString () ), -1 );
    }
    
    
    
    


    // Runs once. The highest value of stats 1, 2, 4 or 5 among all unpicked players wins, because
    // currentValue is not reset for each player, and a value must exceed 0 to count.
    for( int i = 0; i < 1; i++ )
    {

        int bestStatValue = -1;
        int currentValue = 0;
        int bestIndex = -1;
        PlayerStats playerStat = PlayerStats.Count;
        
        foreach( var playerItem in Instance.GlobalInventory )
        {
            if ( !selectedIndexes.Contains( playerItem.Key ) )
            {
                PlayerEntity currentPlayer = playerItem.Value;
                
                for( int pst= 0; pst <6; pst++ )
                {
                    
                    if( pst ==0 || pst == 3 )
                    {
                        // not usable for this parametr
                        continue;
                    }
                    
                    if( currentPlayer.Stats[(PlayerStats)pst] > currentValue )
                    {
                        currentValue = currentPlayer.Stats[(PlayerStats)pst];
                        // The slot stores the entity's ID while bestIndex is the dictionary key;
                        // CreateInventoryFromJSON keys each player by its ID, so the two are
                        // equal.
                        bestStatValue = playerItem.Value.ID;
                        playerStat = (PlayerStats)pst;
                        bestIndex = playerItem.Key;
                    }
                }
            }
        }
        
        if( bestIndex != -1 )
        {
            // The target slot is the chosen stat's pitch position plus 4, the secondary slot that
            // expansion pairs with that position. For example, position 2 gives slot 6.
            formationData[ string.Format( "PitchPosition_{0}" , ( (int)GameGlobals.PlayerStatToBestPitchPosition( playerStat ) +4 ) ) ] = bestStatValue;
            selectedIndexes.Add( bestIndex );
        }
        
    }
    
    
    
    
    formationData.Add( "LeaderID" , formationLeaderID );
    

    
    Hashtable format = new Hashtable();
    format.Add( "Formation" , formationData );
    
    return MiniJSON.JsonEncode( format );
  }
  
  
  /// <summary>
  /// Returns whether the string parses into an inventory. Any exception, such as a missing
  /// Inventory key or a repeated ID, gives false.
  /// </summary>
  public bool IsCorrectGlobalInventory( string globalInventory, bool isInitial )
  {
    try
    {
        Dictionary<int, PlayerEntity> tempGlobalInventory = CreateInventoryFromJSON( globalInventory, isInitial );
    }
    catch( Exception e )
    {
        Debug.Log("Incorrect inventory!" + e.Message);
        return false;
    }
    
    return true;
  }
  
  /// <summary>
  /// Expands the short form against the current GlobalInventory and parses the result, so
  /// GlobalInventory must be set first. Null or empty input, or any exception, gives false.
  /// </summary>
  public bool IsCorrectFormation( string PlayerFormationString )
  {
    if ( string.IsNullOrEmpty( PlayerFormationString ) )
    {
        return false;
    }
    
    try
    {
        List<int> selectedIndexes = new List<int> ();
        string finalJSONString = BuildJSONFromShortFormation( PlayerFormationString, selectedIndexes );
        Formation test = Formation.CreateFromJSON( finalJSONString );

    }
    catch( Exception e )
    {
      Debug.Log("Incorrect formation: " + PlayerFormationString);
      Debug.Log("Incorrect formation! " + e.Message);
      return false;
    }
    
    return true;
  }
  
  
  /// <summary>
  /// Writes through the shared DataManager, which is where Init gets its data for a first setup.
  /// </summary>
  public void StoreData(string data) 
  {
    DataManager.Store( data );
  }

  /// <summary>
  /// Turns the short form into the JSON that Formation parses: five lists keyed PitchPosition_0–4.
  /// A missing slot key or non-numeric ID throws, and LeaderID is not carried over.
  /// </summary>
  private string BuildJSONFromShortFormation( string _formation , List<int> _usedID )
  {
    
    if ( string.IsNullOrEmpty( _formation ))
    {
      return null;
    }

    
    var json= MiniJSON.JsonDecode( _formation ) as Hashtable;
    Hashtable savedFormation = json["Formation"] as Hashtable;
    
    int sizeOfList = 9;
    Hashtable formationData = new Hashtable();
    Hashtable[] finalFormationEntities = new Hashtable[ sizeOfList ];
    
    for( int i=0 ; i < sizeOfList ; i++ )
    {
        finalFormationEntities[i] = null;
        // Each ID found in GlobalInventory goes into the caller's _usedID list. The entity is
        // serialised and decoded back into a Hashtable so it can nest inside the output.
        int currentID = int.Parse(  savedFormation[ string.Format( "PitchPosition_{0}" , i.ToString () ) ].ToString() );
        if ( GlobalInventory.ContainsKey( currentID ) )
        {
            finalFormationEntities[ i ] = MiniJSON.JsonDecode( PlayerEntity.CreateJSONFromEntity( GlobalInventory[ currentID ] ) ) as Hashtable ;
            _usedID.Add( currentID );
            
        }
    }
    
    for( int i=0 ; i < 5 ; i++ )
    {
        
        ArrayList entities = new ArrayList();
        
        // Slot i is added even when null. Slot 0 has no partner, and slots 1–4 also take slots 5–8
        // when those are filled; for example, i = 3 pairs with slot 7.
        entities.Add(  finalFormationEntities[ i ] );
        
        if ( i != 0 &&  finalFormationEntities[ i + 4 ] != null )
        {
            entities.Add( finalFormationEntities[ i + 4 ] );
        }
        
        formationData.Add( string.Format( "PitchPosition_{0}" , i.ToString() ), entities );
    }
    
    Hashtable format = new Hashtable();
    format.Add( "Formation" , formationData );
    
    
    return MiniJSON.JsonEncode( format );
  }
  
  public void UnlockNewEmptyConfigFormationSlot()
  {
    
    if( NumberOfFormations == 5 )
    {
      Debug.Log("max formations reached");
      return;
    }
    
    // Caps slots at five. The new count is saved at once, so the next Init loads one more slot.
    NumberOfFormations++;
    SaveLoadManager.Instance.SetInt( "PlayerNumberOfFormations" , NumberOfFormations );
    

    // The new slot has no saved key yet; the next Init fills it with an automatic best team. Until
    // then its bench list holds the whole inventory.
    PlayerFormation.Add( Formation.CreateFromJSON( string.Empty ) );
    PlayerInventory.Add( new List<PlayerEntity>( GlobalInventory.Values ) );
  }
  
  
  
  /// <summary>
  /// No range check is made. The index must be below NumberOfFormations before the selected getters
  /// are used, and it is kept for the next Init.
  /// </summary>
  public void SelectFormation( int index )
  {
    
    SelectedFormation = index;
    SaveLoadManager.Instance.SetInt( "PlayerSelectedFormation" , SelectedFormation );
    
  }
  
  public void SaveFormation( string JSON )
  {
    
    if ( GameGlobals.IsDebugBuild )
    {
        Debug.Log( "SaveFormation = " + JSON );
    }
    // Valid short-form JSON goes to both keys of the selected slot, and invalid input is dropped
    // without notice. PlayerFormation stays unchanged until Init runs again.
    if ( IsCorrectFormation( JSON ) )
    {
        SaveLoadManager.Instance.SetString( "PlayerFormation" + SelectedFormation, JSON );
        SaveLoadManager.Instance.SetString( "PlayerFormation_backup" + SelectedFormation, JSON );
    }

    
  }
  
  private void SaveFormationToSlot( int formationID, string JSON )
  {
    if ( IsCorrectFormation( JSON ) )
    {
        SaveLoadManager.Instance.SetString( "PlayerFormation" + formationID, JSON );
        SaveLoadManager.Instance.SetString( "PlayerFormation_backup" + formationID, JSON );
    }

    
  }
  
  
  
  /// <summary>
  /// Copies the saved slot, puts playerID into one pitch slot and saves the result back to slot
  /// formationID.
  /// </summary>
  public void ChangePlayerInFormation ( int formationID , int pitchPosition , int playerID )
  {
    
    if ( GameGlobals.IsDebugBuild )
    {
      Debug.Log( SaveLoadManager.Instance.GetString( "PlayerFormation" + formationID, string.Empty) );
    }
    
    // Copies the slot from its saved primary key only, keeping LeaderID and slots 0–8 as stored.
    Hashtable json = MiniJSON.JsonDecode ( SaveLoadManager.Instance.GetString( "PlayerFormation" + formationID, string.Empty) ) as Hashtable;
    Hashtable formation = json[ "Formation" ] as Hashtable;
    
    Hashtable formationData = new Hashtable();
    
    formationData.Add( "LeaderID", formation[ "LeaderID" ] );
    
    for( int i = 0 ; i < 9 ; i++ )
    {
      formationData.Add  ( string.Format( "PitchPosition_{0}" , i ) , formation [  string.Format( "PitchPosition_{0}" , i ) ] );
    }
    
    // pitchPosition is a short-form slot index from 0 to 8. For any other value the Hashtable
    // indexer adds a new key, which expansion never reads.
    formationData[string.Format( "PitchPosition_{0}" , pitchPosition )] = playerID;
    
    Hashtable format = new Hashtable();
    format.Add( "Formation" , formationData );
    
    Instance.SaveFormationToSlot( formationID, MiniJSON.JsonEncode( format ) );
    
  }
  
  
  /// <summary>
  /// Replaces every slot whose ID equals previousID, so a previousID of -1 fills all empty slots
  /// with newID. Values are written as strings, which expansion accepts because it parses through
  /// ToString.
  /// </summary>
  public void ChangePlayerInFormationByID ( int formationID , int previousID , int newID )
  {
    if ( GameGlobals.IsDebugBuild )
    {
      Debug.Log( SaveLoadManager.Instance.GetString( "PlayerFormation" + formationID, string.Empty) );
    }
    
    Hashtable json = MiniJSON.JsonDecode ( SaveLoadManager.Instance.GetString( "PlayerFormation" + formationID, string.Empty) ) as Hashtable;
    Hashtable formation = json[ "Formation" ] as Hashtable;
    
    Hashtable formationData = new Hashtable();
    
    formationData.Add( "LeaderID", formation[ "LeaderID" ] );
    
    for( int i = 0 ; i < 9 ; i++ )
    {
        int cur = int.Parse( formation [ string.Format( "PitchPosition_{0}" , i ) ].ToString() );
        int res = cur == previousID ? newID : cur ;
        
        formationData.Add  ( string.Format( "PitchPosition_{0}" , i ) , res.ToString() );
    }
    
    Hashtable format = new Hashtable();
    format.Add( "Formation" , formationData );
    
    Instance.SaveFormationToSlot( formationID, MiniJSON.JsonEncode( format ) );
  }
  

  /// <summary>
  /// Dictionary.Add throws on a repeated ID, and a missing Inventory array fails at Count.
  /// IsCorrectGlobalInventory reports both as false.
  /// </summary>
  private Dictionary<int,PlayerEntity> CreateInventoryFromJSON( string json , bool isInitial = false )
  {
    Dictionary<int,PlayerEntity> generatedGlobalInventory = new Dictionary<int,PlayerEntity>();

    var jsonGlobalInventory = MiniJSON.JsonDecode( json ) as Hashtable;
    ArrayList actualInventory  = jsonGlobalInventory [ "Inventory" ] as ArrayList;
    for( int i = 0; i < actualInventory.Count ; i++ )
    {
        Hashtable player = actualInventory[i] as Hashtable;
        PlayerEntity player1;
        if ( !isInitial )
        {
            player1 = PlayerEntity.CreateFromInventoryJSON( player );
        }
        else
        {
            player1 = PlayerEntity.CreateFromInventoryJSONWithRandomAppearance( player );
        }
        
        generatedGlobalInventory.Add( player1.ID, player1 );
    }
    
    return generatedGlobalInventory;
  }
  
  /// <summary>
  /// Serialises each entity and decodes it back into a Hashtable, then writes both keys only if the
  /// combined JSON parses again as an inventory.
  /// </summary>
  public void SaveCurrentGameInventory()
  {
    ArrayList inventory = new ArrayList();
    
    foreach( var player in GlobalInventory )
    {
      Hashtable playerData = MiniJSON.JsonDecode( PlayerEntity.CreateJSONFromEntity( player.Value ) ) as Hashtable;
      inventory.Add( playerData );
    }
    Hashtable actualInventory = new Hashtable();
    actualInventory.Add( "Inventory" , inventory );
    
    string globInv = MiniJSON.JsonEncode( actualInventory );
    if ( IsCorrectGlobalInventory( globInv, false ) )
    {
        SaveLoadManager.Instance.SetString( "GlobalInventory" , globInv );
        SaveLoadManager.Instance.SetString( "GlobalInventory_backup" , globInv );

    }
    
  }
  
  /// <summary>
  /// Adds MajorStat and MinorStat for every player in every position list.
  /// GetCurrentTeamSkillRating adds stamina on top of this.
  /// </summary>
  public int GetFormationSkillValue(Formation formation)
  {
    int result = 0;
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        result += playerEntity.MajorStat.Value + playerEntity.MinorStat.Value;
      }
    }
    
    
    return result;
  }
  
  public int GetCurrentTeamSkillRating()
  {
    // Uses the selected slot, so SelectedFormation must be a valid index.
    Formation currentFormation = GetSelectedFormation;
    return GetFormationSkillValue( currentFormation ) + GetFormationStaminaValue( currentFormation );
  }
  
  
  
  public int GetFormationStaminaValue(Formation formation)
  {
    
    int result = 0;
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        result += playerEntity.Stats[ PlayerStats.Stamina ];
      }
    }
    
    return result;
  }
  
  public int GetPlayersCountFromCountry(Formation formation, EnumNationality nationality)
  {
    
    int result = 0;
    
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
          if ( playerEntity.Nationality == nationality )
          {
              result ++;
          }
      }
    }
    
    return result;
  }
  
  
  public bool AllPlayersFromCountry(Formation formation, EnumNationality nationality)
  {
    
    // A formation with no players returns true.
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
          if ( playerEntity.Nationality != nationality )
          {
              return false;
          }
      }
    }
    
    return true;
  }
  
  
  public int GetFormationStatVale(Formation formation, PlayerStats stat)
  {
    int result = 0;
    
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        result += playerEntity.Stats[ stat ];
      }
    }
    
    return result;
  }
  
  public int GetFormationLowestPlayerLevel(Formation formation)
  {
    // Starts at 1000, and that value comes back unchanged for a formation with no players.
    int result = 1000;
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        if ( playerEntity.CurrentStars < result )
        {
          result = playerEntity.CurrentStars;
        }
      }
    }
    
    return result;
  }
  
  public int GetFormationHighestPlayerLevel(Formation formation)
  {
    
    // Returns 0 for a formation with no players.
    int result = 0;
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        if ( playerEntity.CurrentStars > result )
        {
          result = playerEntity.CurrentStars;
        }
      }
    }
    
    return result;
  }
  
  public int GetPlayersNumberWithStarsAbove(Formation formation, int stars)
  {
    
    int result = 0;
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        // Inclusive: a player with exactly stars is counted.
        if ( playerEntity.CurrentStars >= stars )
        {
          result++;
        }
      }
    }
    
    return result;
  }
  
  public int GetPlayersNumberWithStarsBelow(Formation formation, int stars)
  {
    
    int result = 0;
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        // Inclusive: a player with exactly stars is counted.
        if ( playerEntity.CurrentStars <= stars )
        {
          result++;
        }
      }
    }
    
    return result;
  }
  
  public int GetPlayersNumberWithPassiveSkill(Formation formation, PlayerSkillType skill)
  {
    
    int result = 0;
    foreach( KeyValuePair<PitchPosition,List<PlayerEntity>> pitchPosition in formation.Players )
    {
      foreach( PlayerEntity playerEntity in pitchPosition.Value )
      {
        if ( playerEntity.Skill == skill )
        {
          result++;
        }
      }
    }
    
    return result;
  }
  
  /// <summary>
  /// Counts over the whole inventory, not over a formation.
  /// </summary>
  public int GetNumberOfPlayersOnPositionInInventory(PitchPosition position)
  {
    int result = 0;
    foreach( var player in Instance.GlobalInventory )
        {
            if ( player.Value.PlayerType == position )
            {
                result ++;
            }
        }
    return result;
  }
  
  public int GetNumberOfPlayersWithStat( PlayerStats stat )
  {
    int result = 0;
    foreach( var player in Instance.GlobalInventory )
    {
        // A stat counts only when it is above zero.
        if ( player.Value.Stats[ stat ] > 0 )
        {
            result ++;
        }
    }
    return result;

  }
  
}
