/*
 * Models a squad as lists of players keyed by pitch position and converts it to and from JSON
 * text, hashtables and jagged BelviniaGameProfile.Player arrays. Each converter walks position
 * indices from 0 up to PitchPosition.Count - 1 and casts them to PitchPosition, so every position
 * in that range must be present in the dictionary or array being read. In the JSON form, each
 * position's players sit under "PitchPosition_<index>" inside a root "Formation" object, which
 * CreateFromJSON reads back. CloneFormation relies on this pairing by encoding and then decoding.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class Formation
{
    /// <summary>
    /// Null until Init or one of the factories sets it.
    /// </summary>
    public Dictionary<PitchPosition,List<PlayerEntity>> Players;

    public Formation()
    {
    }

    public void Init()
    {
        Players = new Dictionary<PitchPosition, List<PlayerEntity>>();
    }
    
    public static Formation CreateFromJSON(string json)
    {
        // Null or empty text yields a formation whose dictionary has no positions at all; the
        // parsed path instead creates a list for every position.
        if (String.IsNullOrEmpty(json))
        {
            Formation emptyFormation = new Formation();
            emptyFormation.Init();
            return emptyFormation;
        }
        
        Hashtable formationData = MiniJSON.JsonDecode(json) as Hashtable;
        // Unwraps the root "Formation" object before the per-position parse.
        Hashtable hashtblFormationData = formationData["Formation"] as Hashtable;
        return CreateFromJSON(hashtblFormationData);
    }
    
    public static string CreateJSONFromFormation(Dictionary<PitchPosition, List<PlayerEntity>> formationOfPlayers)
    {
        Hashtable formationData = new Hashtable();
        
        for (int i= 0; i < (int)PitchPosition.Count; i++)
        { 
            ArrayList playersData = new ArrayList();
            // The indexer throws KeyNotFoundException if a position is missing from the input.
            List<PlayerEntity> pitchPositionSquad = formationOfPlayers[(PitchPosition)i];
            for(int j=0;j<pitchPositionSquad.Count;j++)
            {
                // Each player is encoded to text and decoded back into a Hashtable, so it nests as
                // an object rather than as an escaped string.
                playersData.Add(MiniJSON.JsonDecode(PlayerEntity.CreateJSONFromEntity(pitchPositionSquad[j])) as Hashtable);
            }
            formationData.Add(string.Format("PitchPosition_{0}", i.ToString()), playersData);
        }
        
        Hashtable root = new Hashtable();
        root.Add("Formation", formationData);
        
        return MiniJSON.JsonEncode(root);
    }
    
    public static BelviniaGameProfile.Player[][] CreateBelviniaGameProfileFormationFromFormation(Dictionary<PitchPosition, List<PlayerEntity>> formationOfPlayers)
    {
        int numberOfPitchPositions = (int)PitchPosition.Count;
        // The outer array index equals the position's integer value, and each inner array is sized
        // to that position's squad.
        BelviniaGameProfile.Player[][] profileFormation = new BelviniaGameProfile.Player[numberOfPitchPositions][];
        
        for (int i= 0; i < numberOfPitchPositions; i++)
        { 
            List<PlayerEntity> pitchPositionSquad = formationOfPlayers[(PitchPosition)i];
            int squadLength = pitchPositionSquad.Count;
            profileFormation[i] = new BelviniaGameProfile.Player[squadLength];
            for(int j=0;j<squadLength;j++)
            {
                profileFormation[i][j] = PlayerEntity.CreateBelviniaGameProfilePlayerFromEntity(pitchPositionSquad[j]);
            }
        }
        
        return profileFormation;
    }

    public static Formation CreateFormationFromBelviniaGameProfileFormation(BelviniaGameProfile.Player[][] profileFormation)
    {
        int numberOfPitchPositions = (int)PitchPosition.Count;
        Formation formation = new Formation();
        formation.Players = new Dictionary<PitchPosition, List<PlayerEntity>>();
        
        for (int i = 0; i < numberOfPitchPositions; i++)
        { 
            List<PlayerEntity> pitchPositionSquad = new List<PlayerEntity>();
            // GetLength(0) on an inner array is its element count; a null inner array throws here.
            int squadLength = profileFormation[i].GetLength(0);
            for(int j = 0; j < squadLength; j++)
            {
                pitchPositionSquad.Add(PlayerEntity.CreateEntityFromBelviniaGameProfilePlayer(profileFormation[i][j]));
            }
            formation.Players.Add((PitchPosition)i, pitchPositionSquad);
        }
        
        return formation;
    }
    
    public static Formation CreateFromJSON(Hashtable formationData)
    {
        Formation ret = new Formation();
        ret.Init();
        
        for(int i=0;i<(int)PitchPosition.Count;i++)
        {
            ret.Players[(PitchPosition)i] = new List<PlayerEntity>();
            // The key for position 0 is "PitchPosition_0"; a missing key gives null, which then
            // fails on Count.
            ArrayList playersData = formationData[string.Format("PitchPosition_{0}", i.ToString())] as ArrayList;
            int entitiesToLoad = playersData.Count;

            for(int j=0;j<entitiesToLoad;j++)
            {
                Hashtable entityData = playersData[j] as Hashtable;
                PlayerEntity playerEntity = PlayerEntity.CreateFromInventoryJSON(entityData);
                ret.Players[(PitchPosition)i].Add(playerEntity);
            }
        }
        
        return ret;
    }
    
    public static Formation CloneFormation(Formation _formationToClone)
    {
        // Round-trips through the JSON form, so the clone is built from decoded data rather than
        // from the original lists.
        string formationToCloneJSON = CreateJSONFromFormation(_formationToClone.Players);
        return CreateFromJSON(formationToCloneJSON);
    }
    
    /// <summary>
    /// Picks the player with the most CurrentStars and breaks ties by CurrentStarParts; for
    /// example, 3 stars with 2 parts loses to 3 stars with 5 parts. A full tie keeps whichever
    /// player comes first in dictionary enumeration order, and an empty formation returns null.
    /// </summary>
    public PlayerEntity GetBestPlayer()
    {
        PlayerEntity retVal = null;
        foreach(List<PlayerEntity> entityList in Players.Values)
        {
            foreach(var entity in entityList)
            {
                if(retVal == null || retVal.CurrentStars < entity.CurrentStars || 
                    (retVal.CurrentStars == entity.CurrentStars && retVal.CurrentStarParts < entity.CurrentStarParts))
                {
                    retVal = entity;
                }
            }
        }
        
        return retVal;
    }
}
