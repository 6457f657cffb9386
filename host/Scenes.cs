// The game's scenes and prefabs as the host builds them, in place of Unity's scene and prefab files.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		/// <summary>Build order: Application.loadedLevel is the index (the splash is 0, TutorialManager takes 5 for the map).
		/// The tree names no scene for 2 to 4. After the game's scenes: its Facebook test page, the legacy local
		/// leaderboard and the developers' scene (the clothes editor and the backend tests), which no code loads by index.</summary>
		public static readonly string[] BuildOrder =
		{
			"SplashScreenScene", "EmptyScene", "(unnamed 2)", "(unnamed 3)", "(unnamed 4)", "MapScene", "GameplayScene",
			"FacebookScene", "LeaderboardsScene", "DeveloperScene"
		};

		/// <summary>The persistent manager root of SplashScreenScene, kept by the game's DontDestroyOnLoad component.
		/// Each line is one child object (named after its first component): SceneChangeManager turns the HUD and
		/// the QA panel on and off by their objects, so the managers cannot all share one object.</summary>
		public static readonly Type[][] PersistentRoot =
		{
			new[] { typeof(SharedManager) },
			new[] { typeof(SceneChangeManager), typeof(SpriteAlphaAnimator) },
			new[] { typeof(GraphicQualityManager) },
			new[] { typeof(NetworkManagerUnity) },
			new[] { typeof(Belvinia.ProjectController) },
			new[] { typeof(ParametersManager) },
			new[] { typeof(EnergyManager) },
			new[] { typeof(PvpEnergyManager) },
			new[] { typeof(XpLevelManager) },
			new[] { typeof(FormationManager) },
			new[] { typeof(PowerupsManager) },
			new[] { typeof(PlayerSkillManager) },
			new[] { typeof(TutorialManager) },
			new[] { typeof(AchievementsManager) },
			new[] { typeof(PurchaseManager) },
			new[] { typeof(VaultManager) },
			new[] { typeof(SwrveManager) },
			new[] { typeof(FlurryUnityManager) },
			new[] { typeof(ChartboostUnityManager) },
			new[] { typeof(AdsManager) },
			new[] { typeof(AppsFlyerUnityManager) },
			new[] { typeof(AdxManager) },
			new[] { typeof(FacebookUnityManager) },
			new[] { typeof(LocalNotificationsManager) },
			new[] { typeof(GooglePlayManager) },
			new[] { typeof(GameCenterManager) },
			new[] { typeof(AudioManager) },
			new[] { typeof(SettingsManager) },
			new[] { typeof(BackButtonManager) },
			new[] { typeof(CameraManager) },
			new[] { typeof(tk2dCamera) },
			new[] { typeof(RealTime) },
			new[] { typeof(HUDManager) },
			new[] { typeof(PopupsManager) },
			// FacebookUnityManager asks ShopManager's object for its ShopMoneyManager.
			// The tabs that fill themselves from loaded data on Start sit in the shop popup (see Inspector).
			new[] { typeof(ShopManager), typeof(ShopMoneyManager), typeof(ShopEnergyManager) },
			new[] { typeof(OptionsMenuManager) },
			new[] { typeof(CreditsMenuManager) },
			new[] { typeof(CreditsManager) },
			new[] { typeof(HelpManager) },
			new[] { typeof(NewsManager) },
			new[] { typeof(FacebookDuelPopupController) },
			new[] { typeof(SendEnergyPopupController) },
			new[] { typeof(QAAndDebugManager) },
			new[] { typeof(AchievementsMenu) },
			new[] { typeof(AchievementUnlocked) },
			// The developers' hotkeys: F1, F2, ... load the built scenes in build order (see Inspector).
			new[] { typeof(DebugSceneLoad) },
		};

		/// <summary>Scene name -> its root objects (each line one object, named after its first component). The types
		/// here are the ones the scene has once: every reference of that type in the scene points to it. Other
		/// referenced parts are made where they are referenced (see Serialized).</summary>
		public static readonly Dictionary<string, Type[][]> Roots = new Dictionary<string, Type[][]>
		{
			{ "SplashScreenScene", new[] { new[] { typeof(SplashScreenController) } } },
			{ "EmptyScene", new Type[0][] },
			{
				"MapScene", new[]
				{
					// MapMenuManager.DailyPlayerOrLevelUpActive reads the Instance of the results, training, shop,
					// new players, PvP and match intro controllers.
					new[] { typeof(MapMenuManager) },
					new[] { typeof(MapPathController) },
					new[] { typeof(ResultsPopupController) },
					new[] { typeof(TrainingGroundController) },
					new[] { typeof(NewPlayersController) },
					new[] { typeof(SquadController) },
					new[] { typeof(SquadSwapPlayersController) },
					new[] { typeof(PvpPopupController) },
					new[] { typeof(LaddersPopupController) },
					new[] { typeof(WeeklyCupPopupController) },
					new[] { typeof(MatchIntroMenuManager) },
					new[] { typeof(MatchIntroPopupController) },
				}
			},
			{
				"GameplayScene", new[]
				{
					new[] { typeof(GameManager) },
					new[] { typeof(OrbsManager) },
					new[] { typeof(HintManager) },
					new[] { typeof(PlayersController) },
					new[] { typeof(BackgroundController) },
					new[] { typeof(AnimationController) },
					new[] { typeof(BallController) },
					new[] { typeof(IngameAnimationController) },
					new[] { typeof(MapProgressAnimationController) },
					new[] { typeof(ScoreBoardController) },
					new[] { typeof(CoinsController) },
					new[] { typeof(MatchTimerController) },
					new[] { typeof(PowerupHUDController) },
					new[] { typeof(PowerupAnimationsController) },
					new[] { typeof(PassiveSkillAnimationController) },
					new[] { typeof(OpponentMoveAnimationController) },
					new[] { typeof(PowerUpFansSupportController) },
					new[] { typeof(WeatherManager) },
					new[] { typeof(BoardOverlayController) },
				}
			},
			{ "FacebookScene", new[] { new[] { typeof(FacebookSceneManager) } } },
			{ "LeaderboardsScene", new[] { new[] { typeof(LeaderboardsMenuManager) }, new[] { typeof(LeaderboardsController) } } },
			{ "DeveloperScene", new[] { new[] { typeof(ClothesSelectionController) }, new[] { typeof(tests) } } },
		};

		/// <summary>Scene objects that sit under another one's object: the ball and the players are placed in the
		/// pitch's space (BallController.SetProperPosition and PlayersController put them at half the pitch width),
		/// so they move with the background.</summary>
		public static readonly Dictionary<Type, Type> Parents = new Dictionary<Type, Type>
		{
			{ typeof(BallController), typeof(BackgroundController) },
			{ typeof(PlayersController), typeof(BackgroundController) },
		};

		/// <summary>Resources path -> the components on the prefab's root (what the code loads or looks for on it).</summary>
		public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
		{
			{ "Prefabs/Orb", new[] { typeof(Orb) } },
			{ "Prefabs/OrbParticle_2", new[] { typeof(OrbParticleController) } },
			{ "Prefabs/OrbLineRenderer", new[] { typeof(LineRenderer) } },
			{ "Prefabs/OrbTimer", new[] { typeof(OrbTimerController) } },
			{ "Prefabs/ComboMessage", new[] { typeof(ComboMessageController) } },
			{ "Prefabs/HintCircle", new[] { typeof(tk2dSprite) } },
			{ "Prefabs/HintArrow", new[] { typeof(tk2dSprite) } },
			{ "Prefabs/HintHorizontalLane", new[] { typeof(tk2dSprite) } },
			{ "Prefabs/HintVerticalLane", new[] { typeof(tk2dSprite) } },
			{ "Prefabs/Players/Player", new[] { typeof(PlayerController) } },
			{ "Prefabs/Players/PlayerSkeleton", new[] { typeof(PlayerSkeletonController) } },
			{ "Prefabs/Players/PlayerSkeletonWoman", new[] { typeof(PlayerSkeletonController) } },
			{ "Prefabs/Players/TutorialPlayerOverlay", new[] { typeof(tk2dSprite) } },
			{ "Prefabs/TutorialFingerPointer", new[] { typeof(TutorialFingerPointerController) } },
			{ "Prefabs/TutorialGuide", new[] { typeof(TutorialGuideController) } },
			{ "Prefabs/TutorialGuide_InGameTop", new[] { typeof(TutorialGuideController) } },
			{ "Prefabs/TutorialGuide_InGameBottom", new[] { typeof(TutorialGuideController) } },
			{ "Prefabs/TutorialGuide_StripVersion", new[] { typeof(TutorialGuideController) } },
			{ "Prefabs/ShopsPackages/MoneyPackage", new[] { typeof(MoneyPackageController) } },
			{ "Prefabs/ShopsPackages/LogInFacebook", new[] { typeof(FreeGemsController) } },
			{ "Prefabs/ShopsPackages/FollowOnFacebook", new[] { typeof(FreeGemsController) } },
			{ "Prefabs/ShopsPackages/WatchAds", new[] { typeof(FreeGemsController) } },
			{ "Prefabs/ShopsPackages/CheckPartners", new[] { typeof(FreeGemsController) } },
			{ "Prefabs/ShopsPackages/FreeGemsSeparator", new[] { typeof(tk2dSprite) } },
			{ "Prefabs/ShopsPackages/BundleItem", new[] { typeof(BundleShopItemController) } },
			{ "Prefabs/ShopsPackages/BundleComponent", new[] { typeof(BundleComponentController) } },
			{ "Prefabs/ShopsPackages/PowerupShopItem", new[] { typeof(PowerupShopItemController) } },
			{ "Prefabs/UIItems/TrainingPlayerDetailsUI", new[] { typeof(TrainingPlayerDetailsUIController) } },
			{ "Prefabs/UIItems/FriendEnergyItem", new[] { typeof(FriendEnergyItemController) } },
			{ "Prefabs/UIItems/FriendDuelItem", new[] { typeof(FacebookDuelItemController) } },
			{ "Prefabs/UIItems/PvpPlayerContent", new[] { typeof(PvpPlayerContentController) } },
			{ "Prefabs/UIItems/WeeklyCupPairUI", new[] { typeof(WeeklyCupPairController) } },
			{ "Prefabs/UIItems/ResultReward", new[] { typeof(MatchResultRewardController) } },
			{ "Prefabs/StadiumFireworks", new[] { typeof(StadiumFireworksController) } },
			{ "Prefabs/StadiumAvatars/MapAvatarObject", new[] { typeof(StadiumAvatarController) } },
			{ "TexturesPrefab/HighQualityTexturesPrefab", new[] { typeof(TextureQualityPrefabController) } },
			{ "TexturesPrefab/LowQualityTexturesPrefab", new[] { typeof(TextureQualityPrefabController) } },
		};

		/// <summary>Prefab families named by a pattern: BackgroundController loads Pitch_&lt;stadium type&gt;_&lt;playing field&gt;,
		/// GraphicQualityManager the sprite collections.</summary>
		public static readonly Dictionary<string, Type[]> PrefabFamilies = new Dictionary<string, Type[]>
		{
			{ "Prefabs/PlayingFields/Pitch_", new[] { typeof(StadiumController), typeof(tk2dSprite) } },
			{ "SpriteCollections/", new[] { typeof(tk2dSpriteCollectionData) } },
		};

		/// <summary>Reference fields left empty in the scenes and prefabs: the code sets them while it runs.</summary>
		public static readonly HashSet<string> Unset = new HashSet<string>
		{
			"Orb.CurrentLineRenderer",   // the line of a chain being dragged
			"SquadController.SquadSwapPlayerDetailsSelectedItem",   // the row picked in the swap list
			"TrainingGroundController.selectedPlayer",   // the training ground's cards: the player being trained
			"TrainingGroundController.FirstItemOnTrainingList",
			"TrainingGroundController.FirstItemToSacrifice",
		};

		/// <summary>What the prefabs held by GameObject fields carry (owner type.field).</summary>
		public static readonly Dictionary<string, Type[]> PrefabFields = new Dictionary<string, Type[]>
		{
			{ "BackgroundController.BoardBackgroundsPrefabs", new[] { typeof(tk2dSprite) } },   // the puzzle board's picture
		};

		/// <summary>Components the code looks for beside another one on the same object.</summary>
		public static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>
		{
			{ typeof(SpriteAlphaAnimator), new[] { typeof(tk2dSprite) } },   // PopupController.Overlay's sprite
			{ typeof(TextMeshAlphaAnimator), new[] { typeof(tk2dTextMesh) } },
			{ typeof(ShowWithAlpha), new[] { typeof(tk2dSprite) } },
			{ typeof(ShopTabController), new[] { typeof(tk2dSprite) } },
			{ typeof(AnchorObjectSelf), new[] { typeof(tk2dSlicedSprite) } },
			{ typeof(tk2dUIToggleButton), new[] { typeof(tk2dUIItem) } },
			{ typeof(tk2dUIItem), new[] { typeof(BoxCollider) } },   // a touch reaches an item through its collider
			{ typeof(MapStadiumPrefabController), new[] { typeof(tk2dUIItem) } },
			{ typeof(tk2dUILocalize), new[] { typeof(tk2dTextMesh) } },
			{ typeof(tk2dSpriteFromTexture), new[] { typeof(tk2dSprite) } },   // it builds its object's sprite from a texture
			{ typeof(ForceBoxColliderZ), new[] { typeof(BoxCollider) } },
			{ typeof(BoardOverlayController), new[] { typeof(SpriteAlphaAnimator), typeof(BoxCollider) } },
			{ typeof(Orb), new[] { typeof(tk2dSprite), typeof(tk2dUIItem), typeof(tk2dSpriteAnimator), typeof(BoxCollider) } },
			{ typeof(DailyRewardUIItemController), new[] { typeof(DailyRewardController) } },
			{ typeof(DailyRewardController), new[] { typeof(RewardAnimationController), typeof(AudioSource) } },
			{ typeof(ContractAnimationController), new[] { typeof(AudioSource) } },
			{ typeof(AudioManager), new[] { typeof(AudioSource) } },
			{ typeof(PlayerHUDController), new[] { typeof(FadeInOut) } },
			// Scripts that play their object's legacy Animation.
			{ typeof(PlayerSkeletonController), new[] { typeof(Animation) } },
			{ typeof(BallSkeletonController), new[] { typeof(Animation) } },
			{ typeof(DamageController), new[] { typeof(Animation) } },
			{ typeof(GoalAnimationPart1Controller), new[] { typeof(Animation) } },
			{ typeof(GoalAnimationPart2Controller), new[] { typeof(Animation) } },
			{ typeof(GoalAnimationPart3Controller), new[] { typeof(Animation) } },
			{ typeof(GoalAnimationPart4Controller), new[] { typeof(Animation) } },
			{ typeof(GoalAnimationPart4_savedController), new[] { typeof(Animation) } },
			{ typeof(GoalAnimationPart5Controller), new[] { typeof(Animation) } },
			{ typeof(PlayersAnimationsController), new[] { typeof(Animation) } },
			{ typeof(PowerupAnimationsController), new[] { typeof(Animation) } },
			{ typeof(RefereeAnimationController), new[] { typeof(Animation) } },
		};

		/// <summary>The path under which a scene's prefab fields (e.g. MapMenuManager.StadiumLargePrefab) load
		/// their prefab: PrefabFieldPath + component type + "/" + owner.field.</summary>
		public const string PrefabFieldPath = "(prefab field)/";

		/// <summary>Prefab builder for StandInEngine.PrefabFactory.</summary>
		public static GameObject BuildPrefab(string path)
		{
			Type[] components;
			if (path.StartsWith(PrefabFieldPath))
			{
				string typeName = path.Substring(PrefabFieldPath.Length, path.LastIndexOf('/') - PrefabFieldPath.Length);
				Type type = typeof(GameManager).Assembly.GetType(typeName) ?? typeof(GameObject).Assembly.GetType(typeName);
				string field = path.Substring(path.LastIndexOf('/') + 1).TrimEnd("0123456789".ToCharArray());
				components = type != typeof(GameObject) ? new[] { type } : PrefabFields.TryGetValue(field, out Type[] held) ? held : new Type[0];
			}
			else if (!Prefabs.TryGetValue(path, out components))
			{
				components = PrefabFamilies.Where(p => path.StartsWith(p.Key)).Select(p => p.Value).FirstOrDefault();
			}
			if (components == null)
			{
				return null;
			}
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			foreach (Type t in components)
			{
				Serialized.Add(go, t);
			}
			new Serialized(new Component[0], true).Fill(go);
			return go;
		}
	}
}
