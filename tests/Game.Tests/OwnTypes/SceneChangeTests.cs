/*
 * Builds a minimal persistent root holding SceneChangeManager and the managers it touches, then
 * runs one full scene change through the engine's simulated clock. The constructor swaps the
 * engine's scene builder and prefab factory so each scene is a single marker object and each
 * prefab a bare object, and Dispose puts the originals back. The test checks the overlay alpha,
 * the loaded scene name and the marker objects at fixed time points.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.OwnTypes
{
	/// <summary>
	/// SceneChangeManager's transition on the persistent root it lives on: fade out through
	/// SpriteAlphaAnimator, EmptyScene while GraphicQualityManager unloads, the target scene, fade in.
	/// Scenes are plain marker objects here; sprite collections are the prefab table's blank ones.
	/// </summary>
	public class SceneChangeTests : IDisposable
	{
		/// <summary>
		/// A fresh folder per test instance, so save data never carries between tests; Dispose
		/// deletes it.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "achtest-scene-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so Dispose can restore the hooks the constructor replaces; otherwise later tests
		/// would also get marker scenes.
		/// </summary>
		private readonly Action<string> sceneBuilder = StandInEngine.SceneBuilder;
		private readonly Func<string, GameObject> prefabFactory = StandInEngine.PrefabFactory;
		private tk2dSprite overlay;

		public SceneChangeTests()
		{
			StandInEngine.Reset();
			StandInEngine.SetPersistentDataPath(dir);
			SaveLoadManager.Instance.SetBool("SFXEnabled", false);
			SaveLoadManager.Instance.SetBool("MusicEnabled", false);
			// The flag is static, so a transition left running by an earlier test would make
			// LoadLevel reject this test's request.
			typeof(SceneChangeManager).GetField("transitionStarted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);

			// Each loaded scene becomes one object named scene name plus "Root", which the test
			// finds with GameObject.Find.
			StandInEngine.SceneBuilder = name => new GameObject(name + "Root");
			StandInEngine.PrefabFactory = path =>
			{
				GameObject go = new GameObject(path);
				// Sprite collection paths get a collection component, and the high-quality texture
				// prefab gets an empty texture list; any other path yields a bare object.
				if (path.StartsWith("SpriteCollections/"))
					go.AddComponent<tk2dSpriteCollectionData>();
				else if (path == "TexturesPrefab/HighQualityTexturesPrefab")
					go.AddComponent<TextureQualityPrefabController>().HighQualityTex = new MaterialTexturePair[0];
				return go;
			};

			StandInEngine.Build(() =>
			{
				GameObject root = new GameObject("PersistentRoot");
				Object.DontDestroyOnLoad(root);
				Add<SettingsManager>(root);
				AudioManager audio = Add<AudioManager>(root);
				audio.gameObject.AddComponent<AudioSource>();
				audio.SoundEffectsArray = new SoundEffectEntry[0];
				Add<ParametersManager>(root);
				Add<XpLevelManager>(root);
				Add<EnergyManager>(root);
				Add<PvpEnergyManager>(root);
				Add<BackButtonManager>(root);
				SceneChangeManager changer = Add<SceneChangeManager>(root);
				changer.gameObject.AddComponent<SpriteAlphaAnimator>();
				overlay = Child(changer.gameObject, "Overlay").AddComponent<tk2dSprite>();
				// Starting fully transparent lets the test see the fade out as alpha going from 0
				// to 1.
				overlay.color = new Color(0f, 0f, 0f, 0f);
				changer.Overlay = overlay;
				changer.graphicQualityManager = Add<GraphicQualityManager>(root);
				changer.QAAndDebugManager = Add<QAAndDebugManager>(root);
				changer.HUDReference = Add<HUDManager>(root);
				Fill(changer.HUDReference);
				Fill(audio);
			});
			StandInEngine.LoadFirstScene("SplashScreenScene");
			StandInEngine.Step();
		}

		public void Dispose()
		{
			StandInEngine.Reset();
			StandInEngine.SceneBuilder = sceneBuilder;
			StandInEngine.PrefabFactory = prefabFactory;
			// These events are static, so they are cleared here to drop handlers subscribed during
			// this test.
			typeof(ParametersManager).GetField("HardCurrencyOnChange", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(ParametersManager).GetField("SoftCurrencyOnChange", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			// A file still held open must not fail teardown, so the IOException is ignored.
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		private static T Add<T>(GameObject root) where T : Component
		{
			return Child(root, typeof(T).Name).AddComponent<T>();
		}

		// The HUD's labels, bars and sprites as the scene held them: each empty one a child of its own.
		private static void Fill(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				// Fields already set are kept; only null GameObject, tk2d and AudioSource fields
				// get a new child, with a tk2dSprite added for a tk2dBaseSprite field.
				if (f.GetValue(c) != null)
					continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, Child(c.gameObject, f.Name));
				else if (f.FieldType.Name.StartsWith("tk2d") || f.FieldType == typeof(AudioSource))
					f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(f.FieldType == typeof(tk2dBaseSprite) ? typeof(tk2dSprite) : f.FieldType));
			}
		}

		[Fact]
		public void LoadLevelFadesOutPassesEmptySceneLoadsTheTargetAndFadesIn()
		{
			bool finished = false;
			SceneChangeManager.LoadLevel("MapScene", () => finished = true);

			// At 0.5 s the fade out is complete (alpha 1), yet the splash scene is still loaded.
			StandInEngine.RunSeconds(0.5f);
			Assert.Equal(1f, overlay.color.a, 3);
			// A second request during the transition is rejected and does not change its target.
			SceneChangeManager.LoadLevel("GameplayScene");
			Assert.Equal("SplashScreenScene", Application.loadedLevelName);
			// 0.2 s later EmptyScene is loaded and the splash marker is gone.
			StandInEngine.RunSeconds(0.2f);
			Assert.Equal("EmptyScene", Application.loadedLevelName);
			Assert.Null(GameObject.Find("SplashScreenSceneRoot"));

			// Three seconds cover the unload, the target load and the fade back to alpha 0.
			StandInEngine.RunSeconds(3f);

			Assert.Equal("MapScene", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("MapSceneRoot"));
			Assert.Equal(0f, overlay.color.a, 3);
			Assert.True(finished);
			Assert.False(SceneChangeManager.IsWhileTransition);
		}
	}
}
