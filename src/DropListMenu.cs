/*
 * Drives a slide-down menu: Toggle flips IsOpened, plays a pulse-and-turn animation on Circle,
 * then tweens Body's local y to -9 to open or 13.5 to close. Awake keeps the first instance as the
 * static Instance, and later copies leave it unchanged. MenuItemPressed closes the menu, replays
 * the circle animation and acts on the pressed index. SetPowerupsButtons fills each button slot
 * from PowerupsManager by power-up type.
 */
using UnityEngine;
using System.Collections;

public class DropListMenu : MonoBehaviour {
	[HideInInspector]	public bool IsOpened;
	public GameObject Body;
	public GameObject Circle;
	public PowerUpDropDownListItemController[] PowerUpButtons = new PowerUpDropDownListItemController[6];

	private static DropListMenu _instance = null;
	public static DropListMenu Instance {
		get {
			return _instance;
		}
	}

	void Awake() {
		if (_instance != null) {
			return;
		}
		_instance = this;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetPowerupsButtons() {
		// Assumes PowerUpButtons holds an entry for each power-up and that PowerUpType values
		// line up with button slots.
		for (int i = 0; i < (int)PowerUpType.Count; i++) {
			PowerUpButtons[i].SetPowerUp(PowerupsManager.Instance.GetPowerUp((PowerUpType)i));
		}
	}

	public void Toggle() {
		// Presses are ignored while orb controls are unavailable, so the menu state and animation
		// stay untouched.
		if (OrbsManager.Instance.IsControlsAvailable) {
			// IsOpened is flipped before CircleAnimation so the rotation follows the new state:
			// +50 degrees when opening, -50 when closing.
			IsOpened = !IsOpened;
			CircleAnimation();
			if (IsOpened) {
				Open();
			}
			else {
				Close();
			}
		}
	}

	void Open() {
		IsOpened = true;

		Hashtable parameters = iTween.Hash("islocal", true, "position", new Vector3(Body.transform.localPosition.x, -9.0f, Body.transform.localPosition.z), "time", 0.5f);
		iTween.MoveTo(Body, parameters);
	}

	void CircleAnimation() {
		// The scale-down calls ScaleDownCompleted on this gameObject by name when it finishes, so
		// renaming that method stops the circle returning to full size.
		Hashtable parameters = iTween.Hash("islocal", true, "scale", new Vector3(0.75f, 0.75f, 0.75f), "time", 0.1f, "oncompletetarget", gameObject, "oncomplete", "ScaleDownCompleted");
		iTween.ScaleTo(Circle, parameters);

		Hashtable parameters2 = iTween.Hash("islocal", true, "z", 
		                                    IsOpened ? 50.0f : -50.0f, 
		                                    "time", 0.3f);
		iTween.RotateBy(Circle, parameters2);
	}

	void ScaleDownCompleted() {
		Hashtable parameters = iTween.Hash("islocal", true, "scale", new Vector3(1.0f, 1.0f, 1.0f), 
		                                   "time", 0.25f);
		iTween.ScaleTo(Circle, parameters);
	}

	void Close() {
		IsOpened = false;
		Hashtable parameters = iTween.Hash("islocal", true, "position", new Vector3(Body.transform.localPosition.x, 13.5f, Body.transform.localPosition.z), "time", 0.5f);
		iTween.MoveTo(Body, parameters);
	}




	void MenuItemPressed(int index) {
		// Close sets IsOpened to false first, so CircleAnimation turns the circle by -50, undoing
		// the turn made on opening.
		Close();
		CircleAnimation();


		// Only indices 3 and 4 have an effect; any other index just closes the menu.
		switch (index) {
		case 0:
			//NOT AVAILABLE
			break;
		case 1:
			//NOT AVAILABLE
			break;
		case 2:
			//NOT AVAILABLE
			break;
		case 3:
			ShowPopwerupShop();
			break;
		case 4:
			OrbsManager.Instance.ShuffleOrbs(null);
			break;



		}

	}

	void ShowPopwerupShop() {
		System.Collections.Generic.List<ShopManager.ShopType> list = new System.Collections.Generic.List<ShopManager.ShopType>();
		list.Add(ShopManager.ShopType.PowerupsShop);
		
		// The hide callback is registered with the HUD before the shop is shown.
		HUDManager.Instance.RegisterPopup(ShopManager.Instance.HideShopPopup);
		ShopManager.Instance.ShowShopPopup(ShopManager.ShopType.PowerupsShop, null, list);
	}
}
