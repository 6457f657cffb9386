/*
 * Counts down to the next tournament on a label through a Timer object created at start. When the
 * countdown ends, a waiting message shows and the tournament date moves two weeks on.
 */
using UnityEngine;

public class TournamentMenuManager : MonoBehaviour {
	public tk2dTextMesh TournamentDescriptionlabel;


	// Use this for initialization
	void Start () {
		Initialize ();
	}
	
	public void Initialize(){
		SetTournamentTimer ();
	}

	// Update is called once per frame
	private void Update () {
	
	}

	private void SetTournamentTimer(){
		var timer = ParametersManager.Instance.NextTournamentInDate;
		var remaining = timer - System.DateTime.Now;
		// A tournament date already in the past gives zero rather than a negative span.
		if (remaining < System.TimeSpan.Zero)
			remaining = System.TimeSpan.Zero;
		var gameObj = new GameObject ("Timer");
		var timerClass = gameObj.AddComponent ("Timer") as Timer;
		timerClass.SetTimer (TournamentDescriptionlabel,"Next tournament in: ",  remaining, () =>
			{
				TournamentDescriptionlabel.text = "Wait for new tournament";
				// The new date is counted from the current time, not from the old date.
				ParametersManager.Instance.NextTournamentInDate = System.DateTime.Now + System.TimeSpan.FromDays(14);
			});
	}
}
