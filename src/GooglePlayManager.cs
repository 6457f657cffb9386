/*
 * Keeps one scene object that activates Google Play Games as the Social platform at Start, signs
 * the local user in, and reports achievement progress once that sign-in has succeeded.
 */
using UnityEngine;
using GooglePlayGames;

public class GooglePlayManager:MonoBehaviour

	{

	#region singleton_logic

	static GooglePlayManager _instance=null;

	public static GooglePlayManager Instance{get{

				return _instance;

			}}
		

	void Awake(){
		// A later copy destroys its own GameObject, so only the first instance handles sign-in.
		if(_instance!=null){
			Destroy(gameObject);
			return;
		}else{
			_instance=this;
		}
	}
	#endregion

	void Start(){
	Initialize();
	}
	void Initialize(){
		PlayGamesPlatform.DebugLogEnabled =true;
		// Activate comes before Authenticate so that Social.localUser goes through Play Games.
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate((bool success)=>{
			if (success){
		Debug.Log("google play successfully authenticated");
			}
			else{
		Debug.Log("Failed to authenticate google play");
				}
		});
	}
	public void ReportAchievement(AchievementType achievType,float progress=100){
		Debug.LogError("TODO: achievements type");
		// The ID is the prefix plus the enum name; nothing is sent unless the user is signed in.
		string achievementName = Constants.AchievementsPrefix+achievType.ToString();
		if(Social.localUser.authenticated){
			Social.ReportProgress(achievementName,progress,(bool result)=>{
				Debug.Log ( result?"Achievement"+achievementName+"reported":"Failed to report "+achievementName+ " achievement");
			});
		}
	
	}
	}
