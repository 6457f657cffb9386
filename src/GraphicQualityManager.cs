/*
 * Frees texture memory held by tk2d sprite collections and picks a texture quality for the device.
 * Awake checks system memory and, above 950, switches to high-quality textures, which also starts
 * UnloadDuplicatedSpriteCollections. Each public unload coroutine frees a fixed list of
 * collections one per frame, then calls Resources.UnloadUnusedAssets, then after a delay calls
 * SceneChangeManager.Instance.UnloadingFinished. That finish signal arrives from a delayed
 * callback, not when the coroutine itself returns. Update lets the A and Z keys switch between
 * high and low textures at runtime.
 */
using UnityEngine;
using System.Collections;

public class GraphicQualityManager : MonoBehaviour {
	private bool HighEndDevice = true;
	// Use this for initialization
	void Awake () {
		CheckDeviceModel();
	}
	
	void CheckDeviceModel(){
		Debug.Log("SystemInfo.systemMemorySize: " + SystemInfo.systemMemorySize);
		// systemMemorySize is in megabytes, so a 1024 MB device passes and a 950 MB one does not;
		// there is no else branch, so lower-memory devices keep the textures the scene already
		// uses.
		if (SystemInfo.systemMemorySize > 950)
		{
			SetHighQualityTextures();
		}
	}
	
	public void NotifySceneChangerReady(){
		SceneChangeManager.Instance.UnloadingFinished();
	}
	
	/// <summary>
	/// Frees one list of collections and the EvolutionManager cache; UnloadUnusedAssets comes only
	/// after every collection in the list has released its textures.
	/// </summary>
	public IEnumerator UnloadGameplaySpriteCollections(){
		UnloadTextureFromSpriteCollection("SpriteCollections/BackgroundsSpriteCollection");
		// Yielding null resumes on the next frame, so each collection's unload costs one frame
		// instead of all of them stalling a single frame.
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/InGameSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/GoalAnimationsCollection");
		yield return null;

		UnloadTextureFromSpriteCollection("SpriteCollections/OrbsSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/OpponentMoveCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PassiveSkillsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PowerupAnimationsCollection");
		yield return null;
		
		// The evolution cache is freed only when that singleton exists; without it this step just
		// passes a frame.
		if(EvolutionManager.Instance != null)
			EvolutionManager.Instance.UnloadCache();
		yield return null;
		
		// Runs after the collections so their released textures can be collected; the returned
		// operation is not awaited, and only the delay below separates it from the ready
		// notification.
		Resources.UnloadUnusedAssets();
		yield return null;
		
		// Passes Utils.WaitForSecondsUtils this component, 0.5 and a callback; the scene changer
		// is told unloading finished from that callback, not when this coroutine ends.
		Utils.WaitForSecondsUtils(this, 0.5f, ()=>{
			NotifySceneChangerReady();
		});
		yield return null;
	}
	
	/// <summary>
	/// Same sequence as the gameplay unload, but over a different list of thirteen collections,
	/// followed by the evolution cache.
	/// </summary>
	public IEnumerator UnloadMapSpriteCollections(){
		UnloadTextureFromSpriteCollection("SpriteCollections/ContractAnimationCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ContractCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/DailyRewardCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/EvolveSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/MapBuildingsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/NewPlayersCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ResultFireworksCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ResultScreenCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/SpecialAnimationsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/SquadCapacityCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/StadiumEffectsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/TournamentMapCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/TournamentMapCollectionTwo");
		yield return null;
		
		if(EvolutionManager.Instance != null)
			EvolutionManager.Instance.UnloadCache();
		yield return null;
		
		Resources.UnloadUnusedAssets();
		yield return null;
		
		Utils.WaitForSecondsUtils(this, 0.5f, ()=>{
			NotifySceneChangerReady();
		});
		yield return null;
	}
	
	/// <summary>
	/// Every path must name a tk2dSpriteCollectionData under Resources; a missing one makes
	/// Resources.Load return null and Instantiate throw, which ends the calling coroutine before
	/// the scene changer is notified. The work is done on an instantiated copy, and the copy's
	/// GameObject is destroyed at once so no clone stays in the scene.
	/// </summary>
	private void UnloadTextureFromSpriteCollection(string path){
		tk2dSpriteCollectionData temp;
        temp = (tk2dSpriteCollectionData)Instantiate(Resources.Load<tk2dSpriteCollectionData>(path));
        temp.UnloadTextures();
		temp.ResetPlatformData();
		DestroyImmediate(temp.gameObject);
	}
	
	public void LoadSpriteCollectionData(string path)
	{
		tk2dSpriteCollectionData temp;
        temp = (tk2dSpriteCollectionData)Resources.Load(path, typeof(tk2dSpriteCollectionData));
	}
	
	/// <summary>
	/// Started from SetHighQualityTextures. Unlike the other unloads it includes UICollection and
	/// PlayersSpriteCollection, skips the evolution cache and waits 1 rather than 0.5, so a
	/// high-memory device also sends UnloadingFinished shortly after startup.
	/// </summary>
	public IEnumerator UnloadDuplicatedSpriteCollections(){
		UnloadTextureFromSpriteCollection("SpriteCollections/ContractAnimationCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ContractCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/EvolveSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/MapBuildingsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/NewPlayersCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/OpponentMoveCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PassiveSkillsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/TournamentMapCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/TournamentMapCollectionTwo");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/UICollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/OrbsSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PlayersSpriteCollection");
		yield return null;
		
		Resources.UnloadUnusedAssets();
		yield return null;

		Utils.WaitForSecondsUtils(this, 1f, ()=>{
			NotifySceneChangerReady();
		});
		yield return null;
	}
	
	/// <summary>
	/// The widest list: twenty-two collections, covering every entry of the gameplay and map lists
	/// plus PitchCollection and PowerUpsCollection. It does not touch the evolution cache.
	/// </summary>
	public IEnumerator UnloadSeceneSpecificSpriteCollections(){
		UnloadTextureFromSpriteCollection("SpriteCollections/BackgroundsSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ContractAnimationCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ContractCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/DailyRewardCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/EvolveSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/GoalAnimationsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/InGameSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/MapBuildingsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/NewPlayersCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/OpponentMoveCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/OrbsSpriteCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PassiveSkillsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PitchCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PowerupAnimationsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/PowerUpsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ResultFireworksCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/ResultScreenCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/SpecialAnimationsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/SquadCapacityCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/StadiumEffectsCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/TournamentMapCollection");
		yield return null;
		
		UnloadTextureFromSpriteCollection("SpriteCollections/TournamentMapCollectionTwo");
		yield return null;
		
		Resources.UnloadUnusedAssets();
		yield return null;
		
		Utils.WaitForSecondsUtils(this, 0.5f, ()=>{
			NotifySceneChangerReady();
		});
		yield return null;
	}
	
	private void SetHighQualityTextures(){
		Debug.LogError("HIGH Quality!!!!!!!");
		// StartCoroutine runs only up to the first yield here; the texture swap below finishes in
		// this frame while the unloading continues over later frames.
		StartCoroutine(UnloadDuplicatedSpriteCollections());
		// Loads and clones the prefab, then points each HighQualityTex entry's material _MainTex
		// at that entry's texture.
		TextureQualityPrefabController highQualityTexturePrefab = (TextureQualityPrefabController)Instantiate(Resources.Load<TextureQualityPrefabController>("TexturesPrefab/HighQualityTexturesPrefab"));
		for (int i=0; i<highQualityTexturePrefab.HighQualityTex.Length; i++){
			highQualityTexturePrefab.HighQualityTex[i].material.SetTexture("_MainTex", highQualityTexturePrefab.HighQualityTex[i].texture);
		}
		DestroyImmediate(highQualityTexturePrefab);
	}
	
	/// <summary>
	/// Mirrors the high-quality swap using the low-quality prefab, but unloads no collections.
	/// </summary>
	private void SetLowQualityTextures(){
		Debug.LogError("Low Quality!!!!!!!");
		TextureQualityPrefabController lowQualityTexturePrefab = (TextureQualityPrefabController)Instantiate(Resources.Load<TextureQualityPrefabController>("TexturesPrefab/LowQualityTexturesPrefab"));
		for (int i=0; i<lowQualityTexturePrefab.HighQualityTex.Length; i++){
			lowQualityTexturePrefab.HighQualityTex[i].material.SetTexture("_MainTex", lowQualityTexturePrefab.HighQualityTex[i].texture);
		}
		DestroyImmediate(lowQualityTexturePrefab);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// The A and Z keys switch texture sets at runtime; A also restarts the duplicate unload
		// and its scene changer notification.
		if ( Input.GetKeyDown(KeyCode.A))
		{
			SetHighQualityTextures();
		}
		
		if ( Input.GetKeyDown(KeyCode.Z))
		{
			SetLowQualityTextures();
		}
	}
}
