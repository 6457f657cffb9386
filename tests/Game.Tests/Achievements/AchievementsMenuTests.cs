/*
 * Builds the achievements menu of the map the way the scene wires it, then checks it through its
 * rows and the map's exclamation mark. The constructor first makes a disabled map manager that
 * holds the mark, then an inactive template row, then the menu with its scroll area and
 * deactivator. The menu's fields are filled by name through the base class's Set helper, and one
 * frame is stepped before any test acts. The single test wins a match, shows the menu, reads rows
 * by type through Row, and claims one reward twice.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Achievements
{
	/// <summary>
	/// The achievements menu of the map with its rows (AchievementListElement) and the map's
	/// exclamation mark over the achievements building.
	/// </summary>
	public class AchievementsMenuTests : AchievementsWorld
	{
		private AchievementsMenu menu;
		private GameObject content;
		private BuildingExlamationMarkController mark;

		public AchievementsMenuTests()
		{
			StandInEngine.Build(() =>
			{
				// The map itself is not under test: its manager only carries the mark here.
				MapMenuManager map = new GameObject("MapMenu").AddComponent<MapMenuManager>();
				// In Unity a disabled component gets no Start or Update, so the map's own logic
				// stays idle and only its reference to the mark is used.
				map.enabled = false;
				mark = Child(map.gameObject, "AchievementsMark").AddComponent<BuildingExlamationMarkController>();
				mark.savePrefix = "AchievementsExclamationMark";
				mark.ExclamationMarkSprite = Child(mark.gameObject, "Mark").AddComponent<tk2dSprite>();
				mark.GlowSprite = Child(mark.gameObject, "Glow").AddComponent<tk2dSprite>();
				map.achievementsExclamationMark = mark;

				GameObject prefabs = Child(null, "Prefabs");
				// The template row sits under an inactive parent, so it stays out of play and is
				// only copied; Row searches the content object alone, so the template is never
				// counted.
				prefabs.SetActive(false);
				AchievementListElement row = Child(prefabs, "Row").AddComponent<AchievementListElement>();
				row.TitleText = Child(row.gameObject, "Title").AddComponent<tk2dTextMesh>();
				row.DescriptionText = Child(row.gameObject, "Description").AddComponent<tk2dTextMesh>();
				row.ProgressText = Child(row.gameObject, "Progress").AddComponent<tk2dTextMesh>();
				row.RewardText = Child(row.gameObject, "Reward").AddComponent<tk2dTextMesh>();
				row.ClaimButton = Child(row.gameObject, "Claim").AddComponent<tk2dUIItem>();
				row.ClaimedMark = Child(row.gameObject, "Claimed");

				menu = new GameObject("AchievementsMenu").AddComponent<AchievementsMenu>();
				tk2dUIScrollableArea scroll = Child(menu.gameObject, "Scroll").AddComponent<tk2dUIScrollableArea>();
				content = Child(scroll.gameObject, "Content");
				scroll.contentContainer = content;
				DeactivateInvisibleChildren deactivator = Child(menu.gameObject, "Deactivator").AddComponent<DeactivateInvisibleChildren>();
				deactivator.ScrollableArea = scroll;
				// These limits are wide enough that the deactivator leaves every row active;
				// GetComponentsInChildren without includeInactive skips inactive objects, so the
				// row count below relies on this.
				deactivator.bottomLimit = -1;
				deactivator.topLimit = 100000;
				// Set writes public or non-public instance fields by name, standing in for the
				// references the scene would serialize.
				Set(menu, "listElemPrefab", row);
				Set(menu, "scrollArea", scroll);
				Set(menu, "Deactivator", deactivator);
				// Each of the four fields named here gets its own child transform of the menu.
				foreach (string header in new[] { "completed", "movableCompleted", "claimed", "movableClaimed" })
				{
					Set(menu, header, Child(menu.gameObject, header).transform);
				}
			});
			// One frame lets the newly built objects start before any test touches them.
			StandInEngine.Step();
		}

		private AchievementListElement Row(AchievementType type)
		{
			// Single throws when a type has no row or more than one, so a missing or duplicated
			// row fails the test here.
			return content.GetComponentsInChildren<AchievementListElement>().Single(r => r.Type == type);
		}

		[Fact]
		public void TheMenuListsEveryAchievementAndAClaimPaysOnceAndClearsTheMark()
		{
			// A won match with these arguments must complete only GreatStart; the unclaimed count
			// of 0 after one claim depends on that.
			Manager.HandleAchievementsAfterMatch(true, 1, 1, false, false, 0);
			menu.Show();

			// The menu must show one row for each AchievementType value, completed or not.
			Assert.Equal(Enum.GetValues(typeof(AchievementType)).Length, content.GetComponentsInChildren<AchievementListElement>().Length);
			AchievementListElement won = Row(AchievementType.GreatStart);
			Assert.True(won.ClaimButton.gameObject.activeSelf);
			Assert.False(Row(AchievementType.HatTrick).ClaimButton.gameObject.activeSelf);
			Assert.True(mark.ExclamationMarkSprite.gameObject.activeSelf);

			int before = Gems;
			// The first click must go through and the second must be refused; together with the
			// gem check below, this shows the reward is paid exactly once.
			Assert.True(won.ClaimButton.SimulateClick());
			Assert.False(won.ClaimButton.SimulateClick());

			Assert.Equal(before + A(AchievementType.GreatStart).GemReward, Gems);
			Assert.True(won.ClaimedMark.activeSelf);
			Assert.Equal(0, Manager.GetNumberOfUnclaimed());
			// With nothing left unclaimed, the mark over the achievements building hides.
			Assert.False(mark.ExclamationMarkSprite.gameObject.activeSelf);
		}
	}
}
