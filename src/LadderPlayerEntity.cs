/*
 * Holds one ladder row: a player's name, rank, level, team skill, win ratio, whether it is the
 * local player, and optional social account links.
 */
using UnityEngine;

public class LadderPlayerEntity
{
	public string playerName;
	public int rank;
	public int level;
    public int teamSkill = 0;
	public float winRatio;
	public bool isPlayer;
	public string belviniaProfileID ;
	public FBUser fbUser = null ;
	public FBFriend fbFriend = null ;

	/// <summary>
	/// belviniaProfileID is left unset by this constructor.
	/// </summary>
	public LadderPlayerEntity(string _playerName , int _rank ,  int _level , int _teamSkill , float _winRatio , bool _isPlayer , FBUser _fbUser = null , FBFriend _fbFriend = null)
	{
		this.playerName = _playerName;
		this.rank = _rank ;
		this.level = _level;
        this.teamSkill = _teamSkill;
		this.winRatio = _winRatio ;
		this.isPlayer = _isPlayer ;
		fbUser = _fbUser ;
		fbFriend = _fbFriend ;
	}
}
