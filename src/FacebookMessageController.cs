/*
 * Static helpers that post localized Facebook stories through FacebookUnityManager. Each fills a
 * localized message template whose first placeholder is the saved team name (empty when none is
 * saved). Each also fills a title template with the logged-in user's name, then posts both with a
 * picture type. All of them read FacebookUnityManager.Instance.User.Name, so a user must be set
 * before any is called.
 */
using UnityEngine;

public class FacebookMessageController : MonoBehaviour 
{
	#region members

	#endregion

	#region Unity's methods
	#endregion

	#region public methods

	//Use to post solo match result
	public static void PostMessageMatchResultSolo(string playerName, string matchScore, string levelName)
	{
		// Placeholders are {0} team name, {1} levelName and {2} matchScore.
		string message = string.Format ( Localization.Localize("ID_FB_MESSAGE_MATCH_RESULT_SOLO") , SaveLoadManager.Instance.GetString("Save_TeamName", string.Empty) , levelName , matchScore);
		string title = string.Format( Localization.Localize("ID_FB_MESSAGE_MATCH_RESULT_SOLO_TITLE") , FacebookUnityManager.Instance.User.Name);
		// Every helper here passes the same final true to PostMessage.
		FacebookUnityManager.Instance.PostMessage ( message, FBPictureType.logo , title , true);
	}
	
	//Use to post pvp match result
	public static void PostMessageMatchresultPvp(string playerName, string friendname, string matchScore)
	{
		// Placeholders are {0} team name, {1} friendname and {2} matchScore.
		string message = string.Format ( Localization.Localize("ID_FB_MESSAGE_MATCH_RESULT_PVP") , SaveLoadManager.Instance.GetString("Save_TeamName", string.Empty) , friendname , matchScore);
		string title = string.Format( Localization.Localize("ID_FB_MESSAGE_MATCH_RESULT_PVP_TITLE") , FacebookUnityManager.Instance.User.Name);
		FacebookUnityManager.Instance.PostMessage ( message, FBPictureType.logo , title , true);

	}
	
	//Use to post reveal
	public static void PostMessagePlayerReveal(string playerName , string teamName, int starAmount)
	{
		// Placeholders are {0} team name, {1} playerName and {2} star count as text; this post
		// uses the colour characters picture.
		string message = string.Format ( Localization.Localize("ID_FB_MESSAGE_PLAYER_REVEAL") , SaveLoadManager.Instance.GetString("Save_TeamName", string.Empty) , playerName , starAmount.ToString() );
		string title = string.Format( Localization.Localize("ID_FB_MESSAGE_PLAYER_REVEAL_TITLE") , FacebookUnityManager.Instance.User.Name );
		FacebookUnityManager.Instance.PostMessage ( message, FBPictureType.charactersColor , title, true );
	}

	//Use to post evolve
	public static void PostMessageEvolve(string playerName, int starAmount)
	{
		// Same fields as the reveal message, but posted with the logo picture.
		string message = string.Format ( Localization.Localize("ID_FB_MESSAGE_EVOLVE") , SaveLoadManager.Instance.GetString("Save_TeamName", string.Empty) , playerName , starAmount.ToString() );
		string title = string.Format( Localization.Localize("ID_FB_MESSAGE_EVOLVE_TITLE") , FacebookUnityManager.Instance.User.Name );
		FacebookUnityManager.Instance.PostMessage ( message, FBPictureType.logo , title, true );
	}

	//Use to post trounament qualification
	public static void PostMessageTournamentQualification()
	{
		// Only the team name fills this template.
		string message = string.Format ( Localization.Localize("ID_FB_MESSAGE_TOURNAMENT_QUALIFICATION") , SaveLoadManager.Instance.GetString("Save_TeamName", string.Empty) );
		string title = string.Format( Localization.Localize("ID_FB_MESSAGE_TOURNAMENT_QUALIFICATION_TITLE") , FacebookUnityManager.Instance.User.Name );
		FacebookUnityManager.Instance.PostMessage ( message, FBPictureType.logo , title, true );
	}

	//Use to post trounament Victory
	public static void PostMessageTournamentVictory()
	{
		// As with qualification, only the team name is filled in.
		string message = string.Format ( Localization.Localize("ID_FB_MESSAGE_TOURNAMENT_VICTORY") , SaveLoadManager.Instance.GetString("Save_TeamName", string.Empty) );
		string title = string.Format( Localization.Localize("ID_FB_MESSAGE_TOURNAMENT_VICTORY_TITLE") , FacebookUnityManager.Instance.User.Name );
		FacebookUnityManager.Instance.PostMessage ( message, FBPictureType.logo , title, true );
	}
	
	//Use to post level up
	public static void PostMessageLevelUp(string level)
	{
		// Placeholders are {0} team name and {1} level; this is the one post using the black
		// characters picture.
		string message = string.Format ( Localization.Localize("ID_FB_MESSAGE_LEVEL_UP") , SaveLoadManager.Instance.GetString("Save_TeamName", string.Empty) , level);
		string title = string.Format( Localization.Localize("ID_FB_MESSAGE_LEVEL_UP_TITLE") , FacebookUnityManager.Instance.User.Name );
		FacebookUnityManager.Instance.PostMessage ( message, FBPictureType.charactersBlack , title, true );
	}


	#endregion

	#region Properties/Methods
	#endregion

}
