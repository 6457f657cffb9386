/*
 * Stores a score for one match ID and converts it to and from MiniJSON, treating each key as
 * optional when reading.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MatchScoreEntity
{
    public int MatchID;
    public int Score;

    public MatchScoreEntity()
    {
        
    }

    /// <summary>
    /// A missing MatchID or Score stays 0, and a present value must be integer text or int.Parse
    /// throws.
    /// </summary>
    public static MatchScoreEntity CreateFromJSON(Hashtable mapEntityData)
    {
        MatchScoreEntity ret = new MatchScoreEntity();

        if (mapEntityData.ContainsKey("MatchID"))
        {
            ret.MatchID = int.Parse(mapEntityData["MatchID"].ToString());
        }
        
        if (mapEntityData.ContainsKey("Score"))
        {
            ret.Score = int.Parse(mapEntityData["Score"].ToString());
        }

        return ret;
    }

    /// <summary>
    /// Writes both keys, matching what CreateFromJSON reads.
    /// </summary>
    public static string CreateJSONFromEntity(MatchScoreEntity entity)
    {
        Hashtable hashtblObjective = new Hashtable();
        
        hashtblObjective.Add("MatchID", entity.MatchID);
        hashtblObjective.Add("Score", entity.Score);

        return MiniJSON.JsonEncode(hashtblObjective);
    }
}
