/*
 * Stores a win, loss and draw record against one opponent and converts it to and from a MiniJSON
 * hashtable, treating each key as optional when reading.
 */
using System.Collections;
using UnityEngine;

public class HeadToHeadEntity
{
    public int Wins;
    public int Losses;
    public int Draws;
    public string OpponentId = string.Empty;
	public HeadToHeadEntity()
	{ }

    /// <summary>
    /// Absent keys leave the defaults: zero counts and an empty OpponentId.
    /// </summary>
    public static HeadToHeadEntity CreateFromJSON(Hashtable json)
    {
        HeadToHeadEntity entity = new HeadToHeadEntity();
        if (json.ContainsKey("OpponentId")) 
            entity.OpponentId = json["OpponentId"].ToString();

        if (json.ContainsKey("Wins")) 
            entity.Wins = int.Parse(json["Wins"].ToString());

        if (json.ContainsKey("Losses")) 
            entity.Losses = int.Parse(json["Losses"].ToString());

        if (json.ContainsKey("Draws")) 
            entity.Draws = int.Parse(json["Draws"].ToString());

        return entity;
    }

    /// <summary>
    /// Always writes all four keys, so its output reads back fully through CreateFromJSON.
    /// </summary>
    public static string CreateJSONFromEntity(HeadToHeadEntity h2h)
    {
        Hashtable ht = new Hashtable();
        
        ht.Add("OpponentId", h2h.OpponentId);
        ht.Add("Wins", h2h.Wins);
        ht.Add("Losses", h2h.Losses);
        ht.Add("Draws", h2h.Draws);
    
        return MiniJSON.JsonEncode(ht);
    }
}
