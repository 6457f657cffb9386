/*
 * Returns from the leaderboards screen to the map scene when BackToMenu runs.
 */
using UnityEngine;

public class LeaderboardsMenuManager : MonoBehaviour {

	public void BackToMenu() {
		SceneChangeManager.LoadLevel("MapScene");
	}
}
