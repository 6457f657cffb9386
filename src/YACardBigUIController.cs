/*
 * Shows one large card for a numbered day slot and sets its sprites, labels and visibility from a
 * CardState. Initialize stores the slot index and state, sets the title text, then
 * initFromCurrentState switches on the state. A claimed slot loads that day's saved player JSON to
 * choose a male or female skeleton and to fill the star row. The other states show the locked
 * container with state-specific bar text.
 */
using System.Text;
using UnityEngine;

public class YACardBigUIController : MonoBehaviour {
	
	public GameObject LockedContainer;
	public GameObject UnlockedContainer;
	public GameObject Bar;
	public tk2dTextMesh TopTitleText;
	public tk2dTextMesh TopTitleTextShadow;
	public tk2dTextMesh TopBarLabel;
	public tk2dTextMesh BottomBarLabel;
	public tk2dBaseSprite BG;
	public CardState State;

	public PlayerSkeletonController Player;
	public PlayerSkeletonController PlayerSkeletonWoman;

	public tk2dSprite[] Stars;
	public GameObject UnlockedBarStars;

	/// <summary>
	/// Stays -1 until Initialize runs; it forms the save key for the day's player.
	/// </summary>
	private int idx = -1;
	
	void Start () {
	}
	
	void Update () {
	
	}
	
	public void Initialize(int index, CardState state) {
		idx = index;
		State = state;

		TopTitleText.text = Localization.instance.Get("ID_PLAYERS_TODAY");
		
		initFromCurrentState();
	}
	
	private void initFromCurrentState() { 
		// Reset on every call; the claimed case later swaps in the gold sprite.
		BG.SetSprite("YouthAcademy_0017_Slot_active_big");

		switch (State) { 
			case CardState.AlreadyClaimed : 
				// For index 3 the key is "YouthAcademyPlayerJsonDay3"; an empty string is the
				// default when nothing is saved.
				PlayerEntity why = PlayerEntity.CreateFromInventoryJSON(SaveLoadManager.Instance.GetString("YouthAcademyPlayerJsonDay" + idx, ""));
				// Gender 0 uses Player; any other value uses PlayerSkeletonWoman, and the other
				// skeleton is hidden.
				if (why.Gender == 0) {
					Player.gameObject.SetActive(true);
					PlayerSkeletonWoman.gameObject.SetActive(false);
					Player.SetupFromEntity(why, true);
				}
				else {
					Player.gameObject.SetActive(false);
					PlayerSkeletonWoman.gameObject.SetActive(true);
					PlayerSkeletonWoman.SetupFromEntity(why, true);
				}

				TopTitleText.color = Color.white;
				TopTitleTextShadow.gameObject.SetActive(false);

				LockedContainer.SetActive(false);
				UnlockedContainer.SetActive(true);
				Bar.SetActive(true);

				BG.SetSprite("YouthAcademy_0021_Slot_gold_big");
				SetUnlockedCardStars(idx);
			break;
		case CardState.Available : 
				TopTitleText.color = new Color(103f/255f, 113f/255f, 152f/255f); // dark grey 
				TopTitleTextShadow.gameObject.SetActive(true);

				LockedContainer.SetActive(true);
				UnlockedContainer.SetActive(false);
				Bar.SetActive(true);

				TopBarLabel.text = Localization.instance.Get("ID_PLAYERS_NEW_PLAYER_AVAILABLE_TOP");
				BottomBarLabel.text = Localization.instance.Get("ID_PLAYERS_NEW_PLAYER_AVAILABLE_BOTTOM");
			break;
		case CardState.ComingSoon : 
				TopTitleText.color = new Color(103f/255f, 113f/255f, 152f/255f); // dark grey 
				TopTitleTextShadow.gameObject.SetActive(true);

				LockedContainer.SetActive(true);
				UnlockedContainer.SetActive(false);
				Bar.SetActive(true);

				TopBarLabel.text = Localization.instance.Get("ID_PLAYERS_COMING_SOON_TOP");
				BottomBarLabel.text = Localization.instance.Get("ID_PLAYERS_COMING_SOON_BOTTOM");
			break;
		case CardState.Locked : 
				TopTitleText.color = new Color(103f/255f, 113f/255f, 152f/255f); // dark grey 
				TopTitleTextShadow.gameObject.SetActive(true);

				LockedContainer.SetActive(true);
				UnlockedContainer.SetActive(false);
				// Without a bar, Locked sets no bar labels.
				Bar.SetActive(false);
			break;				
		}
	}

	private void SetUnlockedCardStars(int index) {
		PlayerEntity player = PlayerEntity.CreateFromInventoryJSON(SaveLoadManager.Instance.GetString("YouthAcademyPlayerJsonDay" + index, ""));
		var currentStars = player.CurrentStars;
		var evolutionLevel = player.MaxEvolutionLevel;

		UnlockedBarStars.SetActive(true);
		for (int i = 0; i < Stars.Length; i++) {
			// Stars past the max evolution level are hidden; with level 3, stars 0 to 2 stay
			// visible.
			if (i > evolutionLevel - 1) {
				Stars [i].gameObject.SetActive(false);
			} else {
				Stars [i].gameObject.SetActive(true);
			}


			// With currentStars 2 and level 3, two stars are filled and one is empty; hidden stars
			// still get a sprite.
			if (i < currentStars) {
				Stars [i].SetSprite("star");
			} else {
				Stars [i].SetSprite("star_empty");
			}
		}
	}
}
