/*
 * Builds a reward entry that holds a reward type and an integer parameter, either directly or from
 * a parsed JSON hashtable. An empty "type" value yields null, and the "param" text must parse as
 * an int.
 */
using System;
using System.Collections;

public class DailyRewardEntity {
    public EnumRewards Type;
    public int Param;

    public DailyRewardEntity() {}
    
    public DailyRewardEntity(EnumRewards type, int param){
        Type = type;
        Param = param;
    }
    
    public static DailyRewardEntity CreateFromJSON(Hashtable rewardEntityData){
        DailyRewardEntity newEntity = new DailyRewardEntity();
        string rewardSymbolType = rewardEntityData["type"].ToString();
        if(string.IsNullOrEmpty(rewardSymbolType)){
            return null;
        }
        newEntity.Type = GameGlobals.IDToRewardType(rewardSymbolType);
        newEntity.Param = int.Parse( rewardEntityData["param"].ToString() );
        return newEntity;
    }
}
