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
					break;

				case PopupsManager popups:
					// The disclaimer's accept button calls HideDisclaimerPopup.
					popups.DisclaimerPopup = Serialized.NewChild(popups.transform, "DisclaimerPopup", typeof(PopupController)).GetComponent<PopupController>();
					Button(popups.DisclaimerPopup.transform, "AcceptButton", popups.gameObject, "HideDisclaimerPopup");
					break;

				case MapMenuManager map:
					// One stadium on the map for each level after the tutorial's level 0.
					map.MapStadiums = new List<MapStadiumController>(ParametersManager.Instance.StadiumsCount);
					for (int i = 0; i < ParametersManager.Instance.StadiumsCount; i++)
					{
						map.MapStadiums.Add(Serialized.NewChild(map.transform, "Stadium" + (i + 1), typeof(MapStadiumController)).GetComponent<MapStadiumController>());
					}
					break;

				case ShopManager shop:
					// The shop popup holds the tabs that fill themselves from the loaded data when first shown.
					shop.ShopPopup = Serialized.NewChild(shop.transform, "ShopPopup", typeof(PopupController)).GetComponent<PopupController>();
					Serialized.NewChild(shop.ShopPopup.transform, "PowerupsShop", typeof(ShopPowerupsManager));
					Serialized.NewChild(shop.ShopPopup.transform, "BundleShop", typeof(ShopBundleManager));
					Serialized.NewChild(shop.ShopPopup.transform, "ScoutingPassShop", typeof(ShopScoutingPassManager));
					break;

				case AudioManager audio:
					// A (blank) clip for every sound name the game plays, and one crowd clip per stadium size.
					audio.SoundEffectsArray = SoundNames().Select(n => new SoundEffectEntry { Key = n, Clip = Resources.Load<AudioClip>("Sounds/" + n), volume = 1f }).ToArray();
					audio.SupportersIdleClips = new[] { "Small", "Medium", "Large" }.Select(n => Resources.Load<AudioClip>("Sounds/SupportersIdle" + n)).ToArray();
					break;

				case PowerupHUDController hud:
					// One button per power-up type.
					hud.powerUpButtons = new PowerupHUDButtonController[(int)PowerUpType.Count];
					break;

				case SquadMiniPortraitsController squad:
					// One lane per pitch position.
					squad.PitchLanes = new SquadMiniPortraitsLaneController[(int)PitchPosition.Count];
					break;

				case MapProgressAnimationController progress:
					// The six pitch positions' circles and the arrows between them (ShowArrows: indices 0 to 16).
					progress.Circles = new GameObject[6];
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
			}
		}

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

		static void Button(Transform parent, string name, GameObject target, string method)
		{
			tk2dUIItem item = (tk2dUIItem)Serialized.Add(Serialized.NewChild(parent, name, null), typeof(tk2dUIItem));
			item.sendMessageTarget = target;
			item.SendMessageOnClickMethodName = method;
		}
	}
}
