using UnityEngine;

/// <summary>
/// The list of friends' players to pick a helper from (its rows are HelperSelectionItemController).
/// Tapping a row picks its player as the helper, which closes the list (no caller reads the pick).
/// </summary>
public class HelperSelectionController : MonoBehaviour
{
	private static HelperSelectionController _instance = null;
	public static HelperSelectionController Instance { get { return _instance; } }

	void Awake()
	{
		if (_instance != null) return;

		_instance = this;
	}

	public void RegisterSelectedPlayer(PlayerEntity entity)
	{
		gameObject.SetActive(false);
	}
}
