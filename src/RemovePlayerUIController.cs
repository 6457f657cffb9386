/*
 * Takes a player out of a pitch slot by asking the swap controller to swap that slot's depth
 * entry. Initialize must run first to supply the position, depth and controller that
 * RemovePlayerFromPitch uses.
 */
using UnityEngine;

public class RemovePlayerUIController : MonoBehaviour 
{
	SquadSwapPlayersController squadSwapPlayersController;
	int pitchPosition;
	int pitchDepth;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Initialize(int pitchPosition, int pitchDepth, SquadSwapPlayersController squadSwapPlayersController) {
		this.pitchDepth = pitchDepth;	
		this.pitchPosition = pitchPosition;
		this.squadSwapPlayersController = squadSwapPlayersController;
	}
	
	public void RemovePlayerFromPitch() {

		// At depth 0 the entry at index 1 of that position's list is first written into the
		// selected formation for this position. The swap then targets depth 1 instead of depth 0.
		if(pitchDepth == 0) {
			int goalkeeperTransferID = FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)pitchPosition][0].ID;
			int reservedPlayerTransferID = FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)pitchPosition][1].ID;
			FormationManager.Instance.ChangePlayerInFormation(FormationManager.Instance.SelectedFormation, pitchPosition, reservedPlayerTransferID);
			squadSwapPlayersController.SwapPlayer(1, pitchPosition, -1, false);
		}
		else {
			// Other depths swap directly, with the same -1 and false arguments.
			squadSwapPlayersController.SwapPlayer(pitchDepth, pitchPosition, -1, false);
		}
	}
}
