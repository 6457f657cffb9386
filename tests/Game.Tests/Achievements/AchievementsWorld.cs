using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests.Achievements
{
	/// <summary>
	/// The few managers the achievement tests need, on game objects with their fields wired as the
	/// scene held them, over a fresh save folder. Restart() copies the save folder and builds them
	/// anew over the copy, so nothing but the files carries over.
	/// </summary>
	public abstract class AchievementsWorld : IDisposable
	{
		private readonly List<string> dirs = new List<string>();
		protected AchievementsManager Manager;
		protected AchievementUnlocked Toast;
		protected FormationManager Formations;

		protected AchievementsWorld()
		{
			string dir = NewDir();
			StandInEngine.Reset();
			StandInEngine.SetPersistentDataPath(dir);
			// Sound is not under test: the player's settings switch it off.
			SaveLoadManager.Instance.SetBool("SFXEnabled", false);
			SaveLoadManager.Instance.SetBool("MusicEnabled", false);
			Boot(dir);
		}

		public void Dispose()
		{
			// The stand-in logs what game callbacks throw, as Unity does; none may have thrown.
			Exception thrown = StandInEngine.LoggedExceptions.FirstOrDefault();
			StandInEngine.Reset();
			foreach (string dir in dirs)
			{
				try { Directory.Delete(dir, true); } catch (IOException) { }
			}
			Assert.Null(thrown);
		}

		private string NewDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "achtest-" + Guid.NewGuid().ToString("N"));
			dirs.Add(dir);
			return dir;
		}

		protected void Restart()
		{
			string from = Application.persistentDataPath;
			string to = NewDir();
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			}
			Boot(to);
		}

		private void Boot(string dir)
		{
			StandInEngine.Reset();
			// Listeners of destroyed HUDs from earlier tests.
			typeof(ParametersManager).GetField("HardCurrencyOnChange", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(ParametersManager).GetField("SoftCurrencyOnChange", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			StandInEngine.SetPersistentDataPath(dir);
			StandInEngine.Build(() =>
			{
				new GameObject("Settings").AddComponent<SettingsManager>();
				AudioManager audio = new GameObject("Audio").AddComponent<AudioManager>();
				audio.gameObject.AddComponent<AudioSource>();
				audio.SupportersSource = Child(audio.gameObject, "Supporters").AddComponent<AudioSource>();
				audio.SoundEffectsArray = new SoundEffectEntry[0];
				new GameObject("Swrve").AddComponent<SwrveManager>();
				new GameObject("Parameters").AddComponent<ParametersManager>();
				Formations = new GameObject("Formation").AddComponent<FormationManager>();
				new GameObject("Achievements").AddComponent<AchievementsManager>();

				Toast = new GameObject("AchievementUnlocked").AddComponent<AchievementUnlocked>();
				Toast.Container = Child(Toast.gameObject, "Container");
				Toast.TitleText = Child(Toast.Container, "Title").AddComponent<tk2dTextMesh>();
				Toast.Medal = Child(Toast.Container, "Medal").AddComponent<tk2dSprite>();
			});
			Manager = AchievementsManager.Instance;
		}

		protected static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go;
		}

		protected static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		protected AchievementImpl A(AchievementType type)
		{
			return Manager.GetAchievementImpl(type);
		}

		protected int Gems
		{
			get { return ParametersManager.Instance.HardCurrency; }
		}
	}
}
