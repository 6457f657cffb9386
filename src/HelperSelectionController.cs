using UnityEngine;

/// <summary>
/// The list of friends' players to pick a helper from (its rows are HelperSelectionItemController).
/// A tapped row registers its player here as the selected helper, and the list closes.
/// </summary>
public class HelperSelectionController : MonoBehaviour
{
	private static HelperSelectionController _instance = null;
	public static HelperSelectionController Instance { get { return _instance; } }

	private PlayerEntity _selectedPlayer;
	public PlayerEntity SelectedPlayer { get { return _selectedPlayer; } }

	void Awake()
	{
		if (_instance != null) return;

		_instance = this;
	}

	public void RegisterSelectedPlayer(PlayerEntity entity)
	{
		_selectedPlayer = entity;
		gameObject.SetActive(false);
	}
}
