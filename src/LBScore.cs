/*
 * Holds one leaderboard score row and maps it to and from a Hashtable with lowercase keys.
 */
using UnityEngine;
using System.Collections;

public class LBScore
{
    public int Match;
    public int Score;
    public int PlayerScore;
    public int OpponentScore;

    public LBScore(){}
    /// <summary>
    /// All four keys are required: a missing key yields null and throws on ToString, and
    /// non-numeric text makes int.Parse throw.
    /// </summary>
    public LBScore(Hashtable _hash)
    {
        Match           = int.Parse(_hash["match"].ToString());
        Score           = int.Parse(_hash["score"].ToString());
        PlayerScore     = int.Parse(_hash["playerScore"].ToString());
        OpponentScore   = int.Parse(_hash["opponentScore"].ToString());
    }

    /// <summary>
    /// Uses the same keys the hashtable constructor reads, so the two round-trip.
    /// </summary>
    public Hashtable ToHashtable()
    {
        Hashtable result = new Hashtable();

        result.Add("match"          , Match);
        result.Add("score"          , Score);
        result.Add("playerScore"    , PlayerScore);
        result.Add("opponentScore"  , OpponentScore);

        return result;
    }
}
