/*
 * Builds a row of five reward cards for a daily new-player timeline, some drawn big, and sets the
 * given NewPlayersController's claim and next-player buttons from the big card's state. Initialize
 * destroys the previous cards, then walks indices 0 to 4, choosing size and CardState from
 * CurrentDay, LastDayClaimed and NextRewardIn compared with half the spawn interval.
 */
using UnityEngine;

public class PlayerCardsController : MonoBehaviour {
	public GameObject[] Cards;
	public YACardBigUIController BigCardPrefab;
	public YACardSmallUIController SmallCardPrefab;
	public GameObject CardsContainer;

	public NewPlayersController newPlayersController;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Clear() {
		foreach (Transform child in CardsContainer.transform) {
			Destroy(child.gameObject);
		}
	}

	public void Initialize(NewPlayersController newPlayersController) {
		Clear ();
		this.newPlayersController = newPlayersController;

		float sizeCard = 3.3f;
		float sizeCardBig = 8.5f;
		float distance = 5.0f;
		float currentPositionX = -12.8f;
		float start = currentPositionX;

		Cards = new GameObject[5];
		bool forceAlreadyClaimed = false;
		// With nothing claimed yet and more than half the interval left, every card is shown as
		// AlreadyClaimed.
		if (newPlayersController.LastDayClaimed == -1 && newPlayersController.NextRewardIn > ParametersManager.Instance.YA_TimeToSpawnNewPlayer_Seconds * 0.5f)
			forceAlreadyClaimed = true;

		// A small card sits at the current x and advances 5.0, while a big card is shifted 3.3
		// first and then advances 8.5. With the big card at index 2: small at -12.8 and -7.8, big
		// at 0.5, small at 9.0 and 14.0.
		for (int i = 0; i < 5 ; i++) {
			CardState cardState = CardState.Count;
			//si es el dia correcto o el ultimo
			//pintar grande
			if ((i == newPlayersController.CurrentDay && newPlayersController.NextRewardIn <= ParametersManager.Instance.YA_TimeToSpawnNewPlayer_Seconds * 0.5f) || 
				((i == newPlayersController.CurrentDay - 1 || (i == 4 && newPlayersController.LastDayClaimed == -1)) && newPlayersController.NextRewardIn > ParametersManager.Instance.YA_TimeToSpawnNewPlayer_Seconds * 0.5f)) {
				// A card is big when the current day is within half the interval; otherwise the
				// previous day is big, and so is index 4 when nothing is claimed, so two cards can
				// be big.
				if (newPlayersController.NextRewardIn <= 0 && i != newPlayersController.LastDayClaimed)
					cardState = CardState.Available;
				else if (newPlayersController.NextRewardIn > 0 && i != newPlayersController.LastDayClaimed)
					cardState = CardState.ComingSoon;
				else if (i == newPlayersController.LastDayClaimed)
					cardState = CardState.AlreadyClaimed;
				else
					cardState = CardState.Locked;
				if (forceAlreadyClaimed)
					cardState = CardState.AlreadyClaimed;
				currentPositionX+=sizeCard;
				createBigCard(i, currentPositionX, cardState);
				currentPositionX+=sizeCardBig;
			} else {
				// Small cards up to and including LastDayClaimed read as claimed.
				if (i <= newPlayersController.LastDayClaimed && newPlayersController.LastDayClaimed != -1)
					cardState = CardState.AlreadyClaimed;
				else
					cardState = CardState.Locked;
				if (forceAlreadyClaimed)
					cardState = CardState.AlreadyClaimed;
				createSmallCard(i, currentPositionX, cardState);
				currentPositionX+=distance;
			}
		}
	}

	/// <summary>
	/// An inactive youth academy locks every card. Each big card sets both buttons, so the last big
	/// card created decides them.
	/// </summary>
	void createBigCard(int index, float currentPositionX, CardState state) {
		if (!ParametersManager.Instance.YouthAcademyActivated)
			state = CardState.Locked;
		YACardBigUIController card = Instantiate(BigCardPrefab) as YACardBigUIController;
		card.transform.parent = CardsContainer.transform;
		card.transform.localPosition = new Vector3(currentPositionX,0.0f, -0.01f);
		card.transform.localScale = Vector3.one;
		card.Initialize (index, state);

		if (state == CardState.Available) {
			newPlayersController.ButtonClaim.SetActive(true);
			newPlayersController.ButtonNextPlayerIn.SetActive(false);
		} else {
			newPlayersController.ButtonClaim.SetActive(false);
			newPlayersController.ButtonNextPlayerIn.SetActive(true);
		}
	}

	void createSmallCard(int index, float currentPositionX, CardState state) {
		if (!ParametersManager.Instance.YouthAcademyActivated)
			state = CardState.Locked;
		YACardSmallUIController card = Instantiate(SmallCardPrefab) as YACardSmallUIController;
		card.transform.parent = CardsContainer.transform;
		card.transform.localPosition = new Vector3(currentPositionX,0.0f, -0.01f);
		card.transform.localScale = Vector3.one;
		card.Initialize (index, state);
	}
}
