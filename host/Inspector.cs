// The Inspector values of the scenes and prefabs that the jobs need (set before the references are filled).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Inspector
	{
		/// <summary>The backend server (setting); null: none, the game takes its offline path.</summary>
		public static string ServerUrl;
		public static string ServerApplicationId = "test-app";

		/// <summary>Where no server is given: a local port nothing answers on (the discard port), so no request
		/// leaves the machine and the SDK sees a failed connection.</summary>
		public const string NoServer = "http://127.0.0.1:9/";

		public static void Set(Component c)
		{
			switch (c)
			{
				case SplashScreenController splash:
					// Two splash images: the first fades out, the second fades in, then the disclaimer.
					splash.SplashesToShow = new tk2dBaseSprite[]
					{
						Serialized.NewChild(splash.transform, "Splash0", typeof(tk2dSprite)).GetComponent<tk2dSprite>(),
						Serialized.NewChild(splash.transform, "Splash1", typeof(tk2dSprite)).GetComponent<tk2dSprite>(),
					};
					break;

				case Belvinia.Controller server:
					// The server fields of the Inspector: the given server as the test instance, else nowhere.
					server.TestServerUrl = ServerUrl ?? NoServer;
					server.StagingServerUrl = NoServer;
					server.ProductionServerUrl = NoServer;
					server.TestServerApplicationID = ServerApplicationId;
					server.CurrentServerInstanceType = Belvinia.ServerInstanceTypes.test;
					// The Inspector's proxy for all of BestHTTP's requests: the refusing local port, so the requests the
					// code sends to its fixed outside names (VaultManager's analytics sink, the IP look-up) fail
					// here without leaving the machine; local addresses (the server stand-in) are reached directly.
					server.Proxy = NoServer;
					break;

				case PopupsManager popups:
					// The disclaimer's accept button calls HideDisclaimerPopup.
					popups.DisclaimerPopup = Serialized.NewChild(popups.transform, "DisclaimerPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.DisclaimerPopup.transform, "AcceptButton", popups.gameObject, "HideDisclaimerPopup");
					// The screen's dimming overlay, whose collider blocks touches while it is up (QAAndDebugManager.ReloadJSONs).
					popups.Overlay = Serialized.NewChild(popups.transform, "Overlay", typeof(SpriteAlphaAnimator)).GetComponent<SpriteAlphaAnimator>();
					Serialized.Add(popups.Overlay.gameObject, typeof(BoxCollider));
					// The quit popup's buttons, the generic confirmation's buttons and the free gems reward's claim button.
					popups.QuitGamePopup = Serialized.NewChild(popups.transform, "QuitGamePopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.QuitGamePopup.transform, "ConfirmButton", popups.gameObject, "ConfirmQuitGamePopup");
					Button(popups.QuitGamePopup.transform, "CancelButton", popups.gameObject, "CancelQuitGamePopup");
					popups.GenericConfirmationPopup = Serialized.NewChild(popups.transform, "GenericConfirmationPopup", typeof(PopupController)).GetComponent<PopupController>();
					popups.GenericConfirmationConfirmBtn = Button(popups.GenericConfirmationPopup.transform, "GenericConfirmationConfirmBtn", popups.gameObject, "genericConfirmationPopupConfirm").gameObject;
					popups.GenericConfirmationCancelBtn = Button(popups.GenericConfirmationPopup.transform, "GenericConfirmationCancelBtn", popups.gameObject, "genericConfirmationPopupCancel").gameObject;
					popups.FreeGemsRewardPopup = Serialized.NewChild(popups.transform, "FreeGemsRewardPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.FreeGemsRewardPopup.transform, "ClaimButton", popups.gameObject, "ClaimFreeGemsRewardBtnClicked");
					// The Facebook connect popup's button logs in.
					popups.ConnectToFBPopup = Serialized.NewChild(popups.transform, "ConnectToFBPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.ConnectToFBPopup.transform, "ConnectButton", popups.gameObject, "ConnectToFBButtoneReceiver");
					// A new player shown: its button takes it into the squad. A full squad: buy more room, or close.
					popups.PlayerRewardPopup = Serialized.NewChild(popups.transform, "PlayerRewardPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.PlayerRewardPopup.transform, "CollectButton", popups.gameObject, "HidePlayerRewardPopup");
					popups.ExpandYourClubPopup = Serialized.NewChild(popups.transform, "ExpandYourClubPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.ExpandYourClubPopup.transform, "BuyExpansionButton", popups.gameObject, "BuySquadExpansionBtnClicked");
					Button(popups.ExpandYourClubPopup.transform, "CloseButton", popups.gameObject, "CloseExpandYourClubPopup");
					// Not enough coins: its button pays the rest in gems.
					popups.NoEnoughCoinsPopup = Serialized.NewChild(popups.transform, "NoEnoughCoinsPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.NoEnoughCoinsPopup.transform, "BuyForGemsButton", popups.gameObject, "NotEnoughCoinsBuyButton");
					// The youth academy offer shown once a launch on the map: its close button.
					popups.BuyYAPopup = Serialized.NewChild(popups.transform, "BuyYAPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.BuyYAPopup.transform, "BuyYACloseButton", popups.gameObject, "BuyYAPopupClose");
					// Extra time offered when the match's time runs out: buy (or use an owned one), or give up.
					popups.ExpandTimePopup = Serialized.NewChild(popups.transform, "ExpandTimePopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.ExpandTimePopup.transform, "ExpandTimeBuyButton", popups.gameObject, "ExpandTimeBuyBtnClicked");
					Button(popups.ExpandTimePopup.transform, "ExpandTimeCloseButton", popups.gameObject, "ExpandTimeCloseBtnClicked");
					break;

				case MapMenuManager map:
					// One stadium on the map for each level after the tutorial's level 0, in a container with the map's editor tool.
					Transform stadiums = Serialized.NewChild(map.transform, "Stadiums", null).transform;
					map.MapStadiums = new List<MapStadiumController>(ParametersManager.Instance.StadiumsCount);
					for (int i = 0; i < ParametersManager.Instance.StadiumsCount; i++)
					{
						map.MapStadiums.Add(Serialized.NewChild(stadiums, "Stadium" + (i + 1), typeof(MapStadiumController)).GetComponent<MapStadiumController>());
					}
					Serialized.Add(stadiums.gameObject, typeof(StadiumsMapEditTool));
					break;

				case BuildingController building:
					// A building on the map is a button calling the map menu's click for it (e.g. ShopBuilding: StoreButtonClick).
					building.BuildingButton = Serialized.NewChild(building.transform, "BuildingButton", typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
					building.BuildingButton.sendMessageTarget = building.transform.parent != null ? building.transform.parent.gameObject : null;
					building.BuildingButton.SendMessageOnClickMethodName = BuildingClicks.TryGetValue(building.name, out string click) ? click : null;
					break;

				case HUDManager hud:
					// The top bar's buttons: gems, energy, the bundle store, scouting passes, options.
					Button(hud.transform, "HardCurrencyButton", hud.gameObject, "HardCurrencyShopClick");
					Button(hud.transform, "EnergyButton", hud.gameObject, "EnergyClick");
					Button(hud.transform, "StoreButton", hud.gameObject, "StoreButtonClick");
					Button(hud.transform, "ScoutingButton", hud.gameObject, "ScoutingButtonClick");
					Button(hud.transform, "OptionsButton", hud.gameObject, "OptionsButtonClick");
					// The menu's news, help and credits buttons.
					Button(hud.transform, "NewsButton", hud.gameObject, "NewsButtonClick");
					Button(hud.transform, "HelpButton", hud.gameObject, "HelpButtonClick");
					Button(hud.transform, "CreditsButton", hud.gameObject, "CreditsButtonLCick");
					break;

				case NewsManager news:
					news.Popup = Serialized.NewChild(news.transform, "Popup", typeof(PopupController)).GetComponent<PopupController>();
					Button(news.Popup.transform, "CloseButton", news.gameObject, "BackButton");
					break;

				case HelpManager help:
					help.HelpPopup = Serialized.NewChild(help.transform, "HelpPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(help.HelpPopup.transform, "CloseButton", help.gameObject, "ClosePopupButtonAction");
					break;

				case CreditsMenuManager credits:
					credits.CreditsPopup = Serialized.NewChild(credits.transform, "CreditsPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(credits.CreditsPopup.transform, "CloseButton", credits.gameObject, "ClosePopupButtonAction");
					break;

				case QAAndDebugManager qa:
					// The hidden panel: its own button slides it in (the code does not call its three-finger gesture), the
					// menu part (hidden until shown) holds the cheats, the ad and notification tests and PlayersPreview,
					// the match part the match cheats.
					Button(qa.transform, "ShowButton", qa.gameObject, "Show");
					Button(qa.transform, "HideButton", qa.gameObject, "HideClick");
					GameObject menu = Serialized.NewChild(qa.transform, "MenuSceneStuff", null);
					menu.SetActive(false);
					Private(qa, "MenuSceneStuff", menu.transform);
					foreach (string m in new[] { "AddGold", "AddDiamonds", "AddLevel", "UnlockMap", "DisableTutorial", "ReloadJSONs", "LocalNotificationTest", "FlurryFetchAndDisplay", "FlurryDisplay", "FlurryFetch", "ChartboostDisplay", "ChartboostyFetch" })
					{
						Button(menu.transform, m + "Button", qa.gameObject, m);
					}
					PlayersPreview preview = (PlayersPreview)Serialized.Add(Serialized.NewChild(menu.transform, "PlayersPreview", null), typeof(PlayersPreview));
					foreach (string m in new[] { "Previous", "Next", "AddPlayerEvo1ToInventory", "AddPlayerEvo2ToInventory", "AddPlayerEvo3ToInventory" })
					{
						Button(preview.transform, m + "Button", preview.gameObject, m);
					}
					GameObject match = Serialized.NewChild(qa.transform, "GameplaySceneStuff", null);
					match.SetActive(false);
					Private(qa, "GameplaySceneStuff", match.transform);
					foreach (string m in new[] { "OnMatchWinClick", "OnMatchLoseClick", "OnBlueOrb", "OnGreenOrb", "OnPurpleOrb", "OnRedOrb", "OnWhiteOrb", "OnYellowOrb" })
					{
						Button(match.transform, m.Substring(2).Replace("Click", "") + "Button", qa.gameObject, m);
					}
					Private(qa, "AddPlayerScoreButton", Button(match.transform, "AddPlayerScoreButton", qa.gameObject, "OnAddPlayerScoreClick"));
					Private(qa, "AddOponentScoreButton", Button(match.transform, "AddOponentScoreButton", qa.gameObject, "OnAddOponentScoreClick"));
					Private(qa, "EndMatchButton", Button(match.transform, "EndMatchButton", qa.gameObject, "OnEndMatchClick"));
					break;

				case FreeGemsController freeGems:
					// Each free gems package (LogInFacebook, FollowOnFacebook, WatchAds, CheckPartners) has its button, whose
					// handler the package's name gives.
					Button(freeGems.transform, freeGems.name + "Button", freeGems.gameObject, freeGems.name + "ButtonAction");
					break;

				case ShopEnergyManager energyShop:
					// The energy card's four rows: refill, bigger tank, ticket refill, more tickets.
					energyShop.energyItems = new EnergyShopItemController[4];
					break;

				case ShopScoutingPassManager passShop:
					// Five rows: bronze, silver, gold, and the silver and gold packs of six (SetItems fills indices 0 to 4).
					passShop.scoutingPass = new ScoutingPassShopItemController[5];
					break;

				case MoneyPackageController package:
					package.Manager = package.Manager ?? ShopMoneyManager.Instance;
					Button(package.transform, "BuyButton", package.gameObject, "BuyButtonAction");
					break;

				case FriendEnergyItemController friendItem:
					// A friend's row in the send-energy popup sends that friend an energy gift.
					Button(friendItem.transform, "SendEnergyButton", friendItem.gameObject, "SendEnergyButton");
					break;

				case EnergyShopItemController energyItem:
					Button(energyItem.transform, "BuyButton", energyItem.gameObject, "BuyButtonAction");
					break;

				case PowerupShopItemController powerupItem:
					powerupItem.BuyButton = Button(powerupItem.transform, "BuyButton", powerupItem.gameObject, "BuyButtonAction").gameObject;
					// The tutorial's stand-in for it (the free boost, ShowTutorialBuyButton) buys the same way.
					powerupItem.BuyButtonTutorial = Button(powerupItem.transform, "BuyButtonTutorial", powerupItem.gameObject, "BuyButtonAction").gameObject;
					break;

				case ScoutingPassShopItemController passItem:
					Button(passItem.transform, "BuyButton", passItem.gameObject, "BuyButtonClick");
					break;

				case BundleShopItemController bundleItem:
					bundleItem.BuyButton = Button(bundleItem.transform, "BuyButton", bundleItem.gameObject, "BuyPackage");
					break;

				case MatchIntroMenuManager intro:
					// The avatars are sprites built from a texture (the Facebook picture or the unconnected avatar).
					intro.LeftPlayerFacebookAvatar = Serialized.NewChild(intro.transform, "LeftPlayerFacebookAvatar", typeof(tk2dSpriteFromTexture)).GetComponent<tk2dSprite>();
					intro.RightPlayerFacebookAvatar = Serialized.NewChild(intro.transform, "RightPlayerFacebookAvatar", typeof(tk2dSpriteFromTexture)).GetComponent<tk2dSprite>();
					break;

				case GameManager game:
					// The referee and his shadow fade in and out.
					game.Referee = Serialized.NewChild(game.transform, "Referee", typeof(SpriteAlphaAnimator)).GetComponent<tk2dBaseSprite>();
					game.RefereeShadow = Serialized.NewChild(game.transform, "RefereeShadow", typeof(SpriteAlphaAnimator)).GetComponent<tk2dBaseSprite>();
					// The pause popup (back key) holds the surrender button, which asks to quit the match.
					game.PausePopup = Serialized.NewChild(game.transform, "PausePopup", typeof(PopupController)).GetComponent<PopupController>();
					game.SurrenderButton = Button(game.PausePopup.transform, "SurrenderButton", game.gameObject, "QuitGame").gameObject;
					// The pause popup's two objective rows: dot, text and passed/failed icon.
					game.ObjectiveDots = new tk2dSprite[2];
					game.ObjectiveDescription = new tk2dTextMesh[2];
					game.ObjectiveStatusIcon = new tk2dSprite[2];
					break;

				case MatchTimerController timer:
					// The timer's rays fade out after extra time is added (PowerupAnimationsController.shineMax).
					timer.Rays = Serialized.NewChild(timer.transform, "Rays", typeof(SpriteAlphaAnimator)).GetComponent<tk2dBaseSprite>();
					break;

				case TutorialManager tutorial:
					// Off until a tutorial board is set up (SetupOrbs, SetupAndHighlightOrbs, an "ingame" guide turn it on): a
					// returning player's chains are not tutorial chains.
					tutorial.IsWhileInGameTutorial = false;
					break;

				case BallSkeletonController ball:
					// The ball's picture fades in and out (BallController.Show/Reset, the half's special end).
					ball.Sprite = Serialized.NewChild(ball.transform, "Sprite", typeof(ShowWithAlpha)).GetComponent<tk2dSprite>();
					break;

				case PowerupAnimationsController powerups:
					// The injury's lightning clips each end on a "finished" event (the next one starts), the smoke on "remove"
					// (the injury); the free kick's spray ends on "finished".
					foreach (string name in new[] { "Lightening0", "Lightening1", "Lightening2", "Lightening3", "LighteningSmoke", "Spray" })
					{
						tk2dSpriteAnimator animator = Serialized.NewChild(powerups.transform, name, typeof(tk2dSpriteAnimator)).GetComponent<tk2dSpriteAnimator>();
						animator.Library = EventClips(animator.transform, name == "LighteningSmoke" ? "remove" : "finished", "default");
						typeof(PowerupAnimationsController).GetField(name).SetValue(powerups, animator);
					}
					break;

				case RefereeAnimationController referee:
					// The free kick's referee plays his own object's animation (whose end sends OnFinished).
					referee.animation = referee.GetComponent<Animation>();
					break;

				case PlayerSkillManager skills:
					// Skills are on in matches, one entry per skill type with the amount of its effect. The scene's amounts
					// are not in the tree: these are the plainest that fit each skill's name and its effect's field (the
					// remote settings' skill.<name> keys override them); Energetic, PiercingShoot and TheDefender's flag
					// come with their type.
					skills.ActiveInGame = true;
					Private(skills, "playerSkills", new List<PlayerSkill>
					{
						Skill(PlayerSkillType.DefeatHater, "increasedStatsWhenLoosing", 0.2f),
						Skill(PlayerSkillType.IronHands, "regenerateStamina", 0.1f),
						Skill(PlayerSkillType.Regeneration, "regenerateStamina", 0.25f),
						Skill(PlayerSkillType.MultiTask, "increaseVSTwoPower", 0.5f),
						Skill(PlayerSkillType.AllOutOffence, "increasePower", 1f, "decreaseStaminaPercent", 0.2f),
						Skill(PlayerSkillType.FleetOfFeet, "ballDistanceAddOnWin", 1),
						Skill(PlayerSkillType.Energetic, "doubleEnergyBottles", true),
						Skill(PlayerSkillType.HardHitter, "increasePower", 0.5f),
						Skill(PlayerSkillType.PiercingShoot, "pierceShoot", true),
						Skill(PlayerSkillType.TheDefender, "opponentAttackReduce", 0.3f),
						Skill(PlayerSkillType.ManagersMove, "increaseXPReward", 10f),   // percent
						Skill(PlayerSkillType.BlingTing, "increaseCoinReward", 10f),    // percent
					});
					break;

				case PassiveSkillAnimationController passive:
					// The white blast's clip shows the rest of the skill's banner on its "showRest" event.
					passive.WhiteBlastAnimator = Serialized.NewChild(passive.transform, "WhiteBlastAnimator", typeof(tk2dSpriteAnimator)).GetComponent<tk2dSpriteAnimator>();
					passive.WhiteBlastAnimator.Library = EventClips(passive.WhiteBlastAnimator.transform, "showRest", "default");
					passive.BG = Serialized.NewChild(passive.transform, "BG", typeof(SpriteAlphaAnimator)).GetComponent<tk2dSprite>();   // its bar fades out
					break;

				case CoinsController coins:
					// The two coins to pick from: they sway until one is tapped (its collider takes the touch).
					foreach (GameObject coin in new[] { coins.Coin01 = Serialized.NewChild(coins.transform, "Coin01", typeof(tk2dSprite)), coins.Coin02 = Serialized.NewChild(coins.transform, "Coin02", typeof(tk2dSprite)) })
					{
						coin.AddComponent<SphereCollider>();
						coin.AddComponent<RotateLeftAndRightObject>();
						tk2dUIItem pick = coin.AddComponent<tk2dUIItem>();
						pick.sendMessageTarget = coins.gameObject;
						pick.SendMessageOnClickMethodName = coin.name + "Selected";
					}
					break;

				case ResultsPopupController results:
					// The same avatars on the results popup.
					results.LeftPlayerFacebookAvatar = Serialized.NewChild(results.transform, "LeftPlayerFacebookAvatar", typeof(tk2dSpriteFromTexture)).GetComponent<tk2dSprite>();
					results.RightPlayerFacebookAvatar = Serialized.NewChild(results.transform, "RightPlayerFacebookAvatar", typeof(tk2dSpriteFromTexture)).GetComponent<tk2dSprite>();
					// Its two objective rows: dot, text and passed/failed icon.
					results.ObjectiveDots = new tk2dSprite[2];
					results.ObjectiveDescription = new tk2dTextMesh[2];
					results.ObjectiveStatusIcon = new tk2dSprite[2];
					// Its continue button closes it back to the map.
					results.ContinueButton = Button(results.transform, "ContinueButton", results.gameObject, "ContinueButtonAction").gameObject;
					break;

				case PvpPlayerContentController ladderRow:
					// A ladder row's play button starts a PvP match against that player.
					ladderRow.PlayButton = Button(ladderRow.transform, "PlayButton", ladderRow.gameObject, "ButtonPlayClick").gameObject;
					break;

				case FacebookDuelItemController duelItem:
					// A friend's row in the Facebook duel popup: its button picks that friend.
					Button(duelItem.transform, "DuelButton", duelItem.gameObject, "ButtonAction");
					break;

				case WeeklyCupPopupController cup:
					// The cup's kick-off button calls OnKickOffClick; its timeline has a marker per round (32 players down to the winner).
					tk2dUIItem kickOff = (tk2dUIItem)Serialized.Add(Serialized.NewChild(cup.transform, "kickOffButton", typeof(tk2dSlicedSprite)), typeof(tk2dUIItem));
					kickOff.sendMessageTarget = cup.gameObject;
					kickOff.SendMessageOnClickMethodName = "OnKickOffClick";
					Private(cup, "kickOffButton", kickOff);
					cup.ProgressMarkers = Enumerable.Range(0, 6).Select(i => (tk2dBaseSprite)Serialized.NewChild(cup.transform, "ProgressMarker" + i, typeof(tk2dSprite)).GetComponent<tk2dSprite>()).ToList();
					break;

				case WeeklyCupPairController pair:
					// A pair of the cup's bracket: its two players.
					pair.Players = new List<WeeklyCupPlayerDetailsController> { null, null };
					break;

				case LevelUpPopupController levelUp:
					// The level-up popup's collect button.
					Button(levelUp.transform, "CollectButton", levelUp.gameObject, "CollectButtonAction");
					break;

				case ShopManager shop:
					// The shop popup holds the tabs that fill themselves from the loaded data when first shown.
					shop.ShopPopup = Serialized.NewChild(shop.transform, "ShopPopup", typeof(PopupController)).GetComponent<PopupController>();
					Serialized.NewChild(shop.ShopPopup.transform, "PowerupsShop", typeof(ShopPowerupsManager));
					Serialized.NewChild(shop.ShopPopup.transform, "BundleShop", typeof(ShopBundleManager));
					Serialized.NewChild(shop.ShopPopup.transform, "ScoutingPassShop", typeof(ShopScoutingPassManager));
					// Its close button, and its tabs: each a button calling the shop's card for it (tabsButtons0..4).
					Button(shop.ShopPopup.transform, "ShopCloseButton", shop.gameObject, "HideShopPopup");
					shop.tabsButtons = new[] { "EnergyShopCard", "ScoutingPassShopCard", "MoneyShopCard", "BundlesShopCard", "PowerUpsShopCard" }.Select((card, i) =>
					{
						ShopTabController tab = Serialized.NewChild(shop.transform, "tabsButtons" + i, typeof(ShopTabController)).GetComponent<ShopTabController>();
						tk2dUIItem click = (tk2dUIItem)Serialized.Add(tab.gameObject, typeof(tk2dUIItem));
						click.sendMessageTarget = shop.gameObject;
						click.SendMessageOnClickMethodName = card;
						return tab;
					}).ToArray();
					break;

				case AudioManager audio:
					// A (blank) clip for every sound name the game plays, and one crowd clip per stadium size.
					audio.SoundEffectsArray = SoundNames().Select(n => new SoundEffectEntry { Key = n, Clip = Resources.Load<AudioClip>("Sounds/" + n), volume = 1f }).ToArray();
					audio.SupportersIdleClips = new[] { "Small", "Medium", "Large" }.Select(n => Resources.Load<AudioClip>("Sounds/SupportersIdle" + n)).ToArray();
					break;

				case PowerupHUDController hud:
					// One button per power-up type; a tap on button i calls UsePowerUpButtonPressed(i).
					hud.powerUpButtons = new PowerupHUDButtonController[(int)PowerUpType.Count];
					for (int i = 0; i < hud.powerUpButtons.Length; i++)
					{
						int index = i;
						hud.powerUpButtons[i] = Serialized.NewChild(hud.transform, "powerUpButtons" + i, typeof(PowerupHUDButtonController)).GetComponent<PowerupHUDButtonController>();
						((tk2dUIItem)Serialized.Add(hud.powerUpButtons[i].gameObject, typeof(tk2dUIItem))).OnClick += () => hud.UsePowerUpButtonPressed(index);
					}
					break;

				case SquadMiniPortraitsController squad:
					// One lane per pitch position.
					squad.PitchLanes = new SquadMiniPortraitsLaneController[(int)PitchPosition.Count];
					break;

				case MapProgressAnimationController progress:
					// The ball track's six circles (one a mark, 0 to 5) and the arrows between them (ShowArrows: indices 0 to 16).
					progress.Circles = new GameObject[Constants.MatchProgressElements];
					progress.ProgressArrows = new tk2dSprite[17];
					break;

				case MapStadiumController stadium:
					// The stadium's dot on the path is a button too.
					stadium.DotSprite = Serialized.NewChild(stadium.transform, "DotSprite", typeof(tk2dUIItem)).GetComponent<tk2dBaseSprite>();
					break;

				case BuildingExlamationMarkController mark:
					// Its PlayerPrefs key: the object's name (the field that holds it, e.g. pvpExclamationMark).
					mark.savePrefix = mark.savePrefix ?? mark.gameObject.name;
					break;

				case StadiumFireworksController fireworks:
					// Four fireworks started one after another.
					fireworks.Fireworks = Enumerable.Range(0, 4).Select(i => (tk2dSpriteAnimator)Serialized.Add(Serialized.NewChild(fireworks.transform, "Fireworks" + i, null), typeof(tk2dSpriteAnimator))).ToList();
					break;

				case tk2dSpriteAnimator animator:
					// An animation's default clip (art: blank) whose frame raises its event (fireworks, bursts).
					animator.Library = animator.Library ?? EventClips(animator.transform, "", "default");
					break;

				case StadiumController stadium:
					// The pitch picture's width (its art is a blank 1x1 sprite): the screen plus five steps between the six
					// pitch positions, which BackgroundController scrolls (93% of the width). A step is twice the ball's
					// slide of 17.75 units (BallController.Slide), so that a ball at the player's feet lies left of the
					// screen's centre and one at the opponent's right of it (GameManager.IsPlayerInPossessionOfBall).
					stadium.BaseSprite = Serialized.NewChild(stadium.transform, "BaseSprite", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
					stadium.BaseSprite.scale = new Vector3((CameraManager.Instance.ScreenSize.width + 5 * 2 * 17.75f) / 0.93f, 1f, 1f);
					break;

				case tk2dUIScrollableArea area:
					// A scrollable area scrolls the object holding its content.
					area.contentContainer = area.contentContainer ?? Serialized.NewChild(area.transform, "Content", null);
					break;

				case SquadController squadPopup:
					// Five formation tabs (the tab's own button passes its index to TeamConfigClick), one 3D formation behind
					// each of the four to buy, the buy panel, auto-pick, the squad capacity (expand the club) and close.
					squadPopup.Popup = Serialized.NewChild(squadPopup.transform, "Popup", typeof(PopupController)).GetComponent<PopupController>();
					squadPopup.TeamConfigButtons = new TeamConfigButton[5];
					squadPopup.TeamConfigFormationsBehind = new GameObject[4];
					squadPopup.BuyTeamConfigContent = Serialized.NewChild(squadPopup.Popup.transform, "BuyTeamConfigContent", null);
					Button(squadPopup.BuyTeamConfigContent.transform, "BuyTeamConfigButton", squadPopup.gameObject, "BuyNewTeamConfigSlot");
					Button(squadPopup.Popup.transform, "AutoPickButton", squadPopup.gameObject, "AutoPickBestTeamClick");
					// An empty place's list offers the best player for it.
					squadPopup.ButtomContentPickBestPlayer = Serialized.NewChild(squadPopup.Popup.transform, "ButtomContentPickBestPlayer", null);
					Button(squadPopup.ButtomContentPickBestPlayer.transform, "AutoPickBestPlayerButton", squadPopup.gameObject, "AutoPickBestPlayerClick");
					Button(squadPopup.Popup.transform, "SquadCapacityButton", squadPopup.gameObject, "SquadCapacityBtnClicked");
					Button(squadPopup.Popup.transform, "CloseButton", squadPopup.gameObject, "CloseButtonClick");
					break;

				case SquadMiniPortraitController portrait:
					// A player on the pitch: touched, its details show.
					Touchable(portrait, "Click");
					break;

				case SquadEmptyMiniPortraitController emptyPortrait:
					Touchable(emptyPortrait, "Click");
					break;

				case PlayerDetailsUIController details:
					// The swap button (opens the swap list, or swaps the row picked in it) and the cancel button (closes the list).
					details.SwapBtnGameObject = Button(details.transform, "SwapButton", details.gameObject, "ButtonChangeClick").gameObject;
					details.CancelBtnGameObject = Button(details.transform, "CancelButton", details.gameObject, "ButtonChangeClick").gameObject;
					break;

				case SwapPlayerDetailsUIController swapRow:
					// A row of the swap list: touched, it is picked; its accept button swaps it in.
					Touchable(swapRow, "SelectItem");
					swapRow.ButtonAccept = Button(swapRow.transform, "ButtonAccept", swapRow.gameObject, "ClickAccept").gameObject;
					swapRow.ButtonCancel = Button(swapRow.transform, "ButtonCancel", swapRow.gameObject, "ClickCancel").gameObject;
					break;

				case RemovePlayerUIController removeRow:
					Touchable(removeRow, "RemovePlayerFromPitch");
					break;

				case TrainingGroundController training:
					// The popup, its close button and its two lists.
					training.Popup = Serialized.NewChild(training.transform, "Popup", typeof(PopupController)).GetComponent<PopupController>();
					training.CloseButton = Button(training.Popup.transform, "CloseButton", training.gameObject, "ClosePopupButtonAction").gameObject;
					// All players; the cards to fuse. Each shows the cards inside its scroll window.
					training.ListDeactivator = ScrollList(training.Popup.transform, "List", out training.ListScrollableArea, out training.ListItemsContainer);
					training.TrainingDeactivator = ScrollList(training.Popup.transform, "Training", out training.TrainingScrollableArea, out training.TrainingItemsContainer);
					break;

				case TrainingPlayerDetailsUIController card:
					// A card of the training ground: train this player (or, picked, pay for the training), cancel; touched
					// in the list of the others, it is fused in.
					card.ButtonTrain = Button(card.transform, "ButtonTrain", card.gameObject, "ButtonTrainClick");
					card.ButtonTrainWithCost = Button(card.transform, "ButtonTrainWithCost", card.gameObject, "ButtonTrainClick");
					card.ButtonCancel = Button(card.transform, "ButtonCancel", card.gameObject, "ButtonCancelClick");
					Touchable(card, "ButtonItemSelectedToFuseClick");
					// Six stars, and the green ones the training would add.
					card.StarsIcons = new tk2dBaseSprite[6];
					card.StarsIconsGreen = new tk2dBaseSprite[6];
					break;

				case EvolveStatController stat:
					// The "+n" of a stat that grows, with its shadow text faded along (ChildrenToChangeText).
					stat.StatAddedText = Serialized.NewChild(stat.transform, "StatAddedText", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
					stat.StatAddedText.ChildrenToChangeText = Serialized.NewChild(stat.StatAddedText.transform, "Shadow", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
					break;

				case EvolveAnimationController evolve:
					// Three lightning bolts, each an animated sprite.
					evolve.Lightning = Enumerable.Range(0, 3).Select(i => (tk2dSpriteAnimator)Serialized.Add(Serialized.NewChild(evolve.transform, "Lightning" + i, typeof(tk2dSprite)), typeof(tk2dSpriteAnimator))).ToArray();
					// The new skill's button: held down it shows the skill's details, let go it hides them.
					tk2dUIItem skillButton = (tk2dUIItem)Serialized.Add((evolve.SkillBtn = Serialized.NewChild(evolve.transform, "SkillBtn", typeof(tk2dUIItem))), typeof(tk2dUIItem));
					skillButton.sendMessageTarget = evolve.gameObject;
					skillButton.SendMessageOnDownMethodName = "ShowSkillDetails";
					skillButton.SendMessageOnReleaseMethodName = "HideSkillDetails";
					break;

				case NewPlayersController newPlayers:
					// Two tabs: the scouting passes (one row each: bronze, silver, gold) and the youth academy (sign, claim).
					newPlayers.Popup = Serialized.NewChild(newPlayers.transform, "Popup", typeof(PopupController)).GetComponent<PopupController>();
					newPlayers.ScoutingContent = Serialized.NewChild(newPlayers.Popup.transform, "ScoutingContent", null);
					newPlayers.scoutingPassItems = new[] { "Bronze", "Silver", "Gold" }.Select(n => Serialized.NewChild(newPlayers.ScoutingContent.transform, n + "Pass", typeof(NewPlayersScoutingPassItemController)).GetComponent<NewPlayersScoutingPassItemController>()).ToArray();
					newPlayers.YAContent = Serialized.NewChild(newPlayers.Popup.transform, "YAContent", null);
					newPlayers.BuyAcademy = Serialized.NewChild(newPlayers.YAContent.transform, "BuyAcademy", null);
					Button(newPlayers.BuyAcademy.transform, "SignDealButton", newPlayers.gameObject, "ButtonYASignDealClick");
					newPlayers.ButtonClaim = Button(newPlayers.YAContent.transform, "ButtonClaim", newPlayers.gameObject, "ButtonYAClaimClick").gameObject;
					newPlayers.CloseButton = Button(newPlayers.Popup.transform, "CloseButton", newPlayers.gameObject, "CloseButtonClick").gameObject;
					break;

				case NewPlayersAnimationController reveal:
					// The scouting reveal: skip it, or go back to the passes.
					reveal.AnimationObject = Serialized.NewChild(reveal.transform, "AnimationObject", null);
					reveal.SkipButton = Button(reveal.AnimationObject.transform, "SkipButton", reveal.gameObject, "SkipButtonAction");
					Button(reveal.AnimationObject.transform, "ToScoutingButton", reveal.gameObject, "ToScoutingButtonAction");
					break;

				case NewPlayersScoutingPassItemController pass:
					// Its one button buys a pass, or uses one when there is one.
					Button(pass.transform, "ActionButton", pass.gameObject, "OnButtonClick");
					break;

				case DailyRewardPopupController daily:
					// One tile per day of the streak (at most 10); the claim button in the popup calls PopupsManager.CloseDailyRewardPopup.
					daily.DailyRewards = new DailyRewardUIItemController[10];
					daily.Popup = Serialized.NewChild(daily.transform, "Popup", typeof(PopupController)).GetComponent<PopupController>();
					Button(daily.Popup.transform, "ClaimButton", daily.transform.parent.gameObject, "CloseDailyRewardPopup");
					daily.BottomBar = Serialized.NewChild(daily.transform, "BottomBar", typeof(tk2dSprite)).gameObject;   // its sprite fades in
					break;

				case OptionsMenuManager options:
					// The options popup: three toggles, the Facebook button and the close button.
					options.optionsPopup = Serialized.NewChild(options.transform, "OptionsPopup", typeof(PopupController)).GetComponent<PopupController>();
					options.MusicToggleButton = Toggle(options.optionsPopup.transform, "MusicToggleButton", options.gameObject, "ToggleMusic");
					options.SFXToggleButton = Toggle(options.optionsPopup.transform, "SFXToggleButton", options.gameObject, "ToggleSFX");
					options.PushesToggleButton = Toggle(options.optionsPopup.transform, "PushesToggleButton", options.gameObject, "TogglePushes");
					Button(options.optionsPopup.transform, "FacebookButton", options.gameObject, "FacebookButton");
					Button(options.optionsPopup.transform, "CloseButton", options.gameObject, "CloseOptionsPopup");
					break;

				case Orb orb:
					// Not in a chain (the enum's default, 0, is Selected). A finger down on an orb starts a chain,
					// lifting it ends the chain.
					orb.State = OrbState.None;
					// The burst clips (blue, yellow, purple, red, green; small, normal, big) whose frame event ends the removal.
					orb.GetComponent<tk2dSpriteAnimator>().Library = EventClips(orb.transform, "",
						new[] { "blue", "yellow", "purple", "red", "green" }.SelectMany(c => new[] { c + "_small", c, c + "_big" }).ToArray());
					tk2dUIItem item = orb.GetComponent<tk2dUIItem>();
					item.sendMessageTarget = orb.gameObject;
					item.SendMessageOnDownMethodName = "OrbDown";
					item.SendMessageOnReleaseMethodName = "OrbReleased";
					break;

				// ---- the developers' scenes and tools ----

				case DebugSceneLoad hotkeys:
					// One hotkey a scene the host builds, in build order, without modifiers: F1 SplashScreenScene, F2 EmptyScene,
					// F3 MapScene, F4 GameplayScene, F5 FacebookScene, F6 LeaderboardsScene, F7 DeveloperScene.
					System.Type info = typeof(DebugSceneLoad).Assembly.GetType("SceneLoadInfo");
					string[] built = Scenes.BuildOrder.Where(Scenes.Roots.ContainsKey).ToArray();
					System.Array scenes = System.Array.CreateInstance(info, built.Length);
					for (int i = 0; i < built.Length; i++)
					{
						object scene = System.Activator.CreateInstance(info);
						info.GetField("sceneName").SetValue(scene, built[i]);
						((KeyEvent)info.GetField("keyEvent").GetValue(scene)).key = KeyCode.F1 + i;
						scenes.SetValue(scene, i);
					}
					Private(hotkeys, "scenes", scenes);
					break;

				case FacebookSceneManager facebookPage:
					// The Facebook test page: the login button with its label (log in or out), and a button for each other call.
					Transform login = Button(facebookPage.transform, "FBLoginButton", facebookPage.gameObject, "FBLogin").transform;
					facebookPage.FBLoginButtonTextMesh = Serialized.NewChild(login, "FBLoginButtonTextMesh", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
					foreach (string m in new[] { "FBPostMessage", "FBInviteFriend", "ShowEnergyPopup", "ShowDuelPopup", "BackToOptions" })
					{
						Button(facebookPage.transform, m + "Button", facebookPage.gameObject, m);
					}
					break;

				case LeaderboardsMenuManager leaderboardsMenu:
					Button(leaderboardsMenu.transform, "BackButton", leaderboardsMenu.gameObject, "BackToMenu");
					break;

				case LeaderboardsController leaderboards:
					// The local top ten (GameManager.SubmitLocalScore keeps ten): a match label and a score label a row.
					leaderboards.Matches = new tk2dTextMesh[10];
					leaderboards.Scores = new tk2dTextMesh[10];
					break;

				case ClothesSelectionController clothes:
					// The editor's labels down one column, the class, variation and level, then the sixteen parts, each with a box
					// that a mouse click finds (Camera.main.ScreenToWorldPoint, Physics2D.OverlapPoint).
					clothes.TxtTitle = Enumerable.Range(0, 3).Select(i => Label(clothes.transform, "TxtTitle" + i, i)).ToArray();
					clothes.TxtParts = Enumerable.Range(0, 16).Select(i => Label(clothes.transform, "TxtParts" + i, 3 + i)).ToArray();
					break;

				case StadiumsMapEditTool mapTool:
					// The map's editor tool sits on the stadiums' container (see MapMenuManager). Its lists hold the stadiums
					// (slot i the ID i + 1) as its fill toggles leave them; its two parking containers lie beside it.
					mapTool.allObjects = mapTool.transform.Cast<Transform>().ToArray();
					mapTool.AllMapStadiums = mapTool.allObjects.Select(t => t.GetComponent<MapStadiumController>()).ToArray();
					mapTool.tempContainer_1 = Serialized.NewChild(mapTool.transform.parent, "tempContainer_1", null).transform;
					mapTool.tempContainer_2 = Serialized.NewChild(mapTool.transform.parent, "tempContainer_2", null).transform;
					break;
			}
		}

		/// <summary>A label of the clothes editor in its row of the column, with its box.</summary>
		static tk2dTextMesh Label(Transform parent, string name, int row)
		{
			GameObject label = Serialized.NewChild(parent, name, typeof(tk2dTextMesh));
			label.transform.localPosition = new Vector3(-2f, 4.5f - 0.5f * row, 0f);
			label.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.4f);
			return label.GetComponent<tk2dTextMesh>();
		}

		/// <summary>Serialized arrays (owner type.field) left null by the code that the scenes hold at the size the code
		/// indexes: Serialized makes them this size and fills their slots. Others are sized in their case above.</summary>
		public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>
		{
			// The requirements popup's two labels: Init clears [0] and [1] and fills one per unmet requirement.
			{ "RequirementsNotMetPopupController.RequirementLabels", 2 },
			// The disclaimers' paragraphs, one text each: the terms of use have seven (TOUBtnClicked), the most shown.
			{ "PopupsManager.SpecificDisclaimerText", 7 },
			// The level-up popup's reward rows, a label and an icon each: a level gives at most the five reward kinds.
			{ "LevelUpPopupController.RewardLabels", 5 },
			{ "LevelUpPopupController.RewardIcons", 5 },
		};

		/// <summary>The map menu's click for each building.</summary>
		static readonly Dictionary<string, string> BuildingClicks = new Dictionary<string, string>
		{
			{ "ShopBuilding", "StoreButtonClick" }, { "SquadBuilding", "SquadButtonClick" }, { "NewPlayersBuilding", "NewPlayersButtonClick" },
			{ "TrainingGroundsBuilding", "TrainingGroundsButtonClick" }, { "AcheivementsBuilding", "AchievementButtonClick" }, { "PvpBuilding", "PvpButtonClick" },
		};

		/// <summary>A clip library (art: blank frames) whose clips have one frame raising an event with this info.</summary>
		static tk2dSpriteAnimation EventClips(Transform parent, string eventInfo, params string[] clipNames)
		{
			tk2dSpriteAnimation library = (tk2dSpriteAnimation)Serialized.Add(Serialized.NewChild(parent, "Clips", null), typeof(tk2dSpriteAnimation));
			library.clips = clipNames.Select(n => new tk2dSpriteAnimationClip
			{
				name = n,
				frames = new[] { new tk2dSpriteAnimationFrame { triggerEvent = true, eventInfo = eventInfo } },
			}).ToArray();
			return library;
		}

		static IEnumerable<string> SoundNames()
		{
			IEnumerable<object> values = typeof(SoundEffects).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => f.GetValue(null));
			return values.OfType<string>().Concat(values.OfType<string[]>().SelectMany(a => a)).Distinct();
		}

		/// <summary>A scrolled list whose items show while inside its window: 5 units above the first item (at 0) down
		/// to 200 below, some twenty rows.</summary>
		static DeactivateInvisibleChildren ScrollList(Transform parent, string name, out tk2dUIScrollableArea area, out GameObject items)
		{
			area = (tk2dUIScrollableArea)Serialized.Add(Serialized.NewChild(parent, name + "ScrollableArea", null), typeof(tk2dUIScrollableArea));
			items = area.contentContainer;
			DeactivateInvisibleChildren window = (DeactivateInvisibleChildren)Serialized.Add(Serialized.NewChild(parent, name + "Deactivator", null), typeof(DeactivateInvisibleChildren));
			window.ScrollableArea = area;
			window.topLimit = 5f;
			window.bottomLimit = -200f;
			return window;
		}

		/// <summary>The object itself is a button calling the component's method.</summary>
		static void Touchable(Component c, string method)
		{
			tk2dUIItem item = (tk2dUIItem)Serialized.Add(c.gameObject, typeof(tk2dUIItem));
			item.sendMessageTarget = c.gameObject;
			item.SendMessageOnClickMethodName = method;
		}

		static tk2dUIToggleButton Toggle(Transform parent, string name, GameObject target, string method)
		{
			tk2dUIToggleButton toggle = (tk2dUIToggleButton)Serialized.Add(Serialized.NewChild(parent, name, typeof(tk2dUIItem)), typeof(tk2dUIToggleButton));
			toggle.sendMessageTarget = target;
			toggle.SendMessageOnToggleMethodName = method;
			return toggle;
		}

		// A [SerializeField] private field's value.
		static void Private(Component c, string field, object value)
		{
			c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, value);
		}

		// A serialized PlayerSkill: its type and its effect's fields (name, value pairs).
		static PlayerSkill Skill(PlayerSkillType type, params object[] amounts)
		{
			PlayerSkill skill = new PlayerSkill();
			typeof(PlayerSkill).GetField("skillType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(skill, type);
			for (int i = 0; i < amounts.Length; i += 2)
			{
				typeof(PlayerSkill).GetField((string)amounts[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(skill, amounts[i + 1]);
			}
			return skill;
		}

		static tk2dUIItem Button(Transform parent, string name, GameObject target, string method)
		{
			tk2dUIItem item = (tk2dUIItem)Serialized.Add(Serialized.NewChild(parent, name, null), typeof(tk2dUIItem));
			item.sendMessageTarget = target;
			item.SendMessageOnClickMethodName = method;
			return item;
		}
	}
}
