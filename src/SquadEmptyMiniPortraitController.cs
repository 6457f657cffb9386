/*
 * Empty lane slot on the squad screen: Initialize stores the squad controller, lane and depth, and
 * Click uses them to open the swap-player list for that slot, with no player selected and the lane
 * treated as holding a single player.
 */
using UnityEngine;

public class SquadEmptyMiniPortraitController : MonoBehaviour
{
	private SquadController squadController;
	private int pitchPosition;
	private int pitchDepth;
	public GameObject TutorialMask;

	void Start ()
	{
   
	}
	
	void Update ()
	{
		
	}
	
	public void Initialize(SquadController squadController, int pitchPosition, int pitchDepth)
	{
        this.squadController = squadController;
		this.pitchPosition = pitchPosition;
		this.pitchDepth = pitchDepth;
	}
	
	public void Click()
	{
		squadController.HidePlayerDetails();
		squadController.BottomContent.SetActive(false);
        squadController.ButtomContentPickBestPlayer.SetActive(true);
        squadController.SwapPlayersController.SelectedPlayerEntity = null;
		squadController.SwapPlayersController.SelectedPitchPositionPlayer = pitchPosition;
		squadController.SwapPlayersController.NumberOfPlayersOnLane = 1;
		squadController.SwapPlayersController.PitchDepth = pitchDepth;
		squadController.SwapPlayersController.Show();
	}
}
