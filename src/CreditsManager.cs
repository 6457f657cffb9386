/*
 * Shows a credits popup whose content stays hidden until Popup.Show's callback runs. It registers
 * HidePopup with HUDManager, and Hide closes the popup by going through HUDManager.
 */
using UnityEngine;

public class CreditsManager : MonoBehaviour
{

	public PopupController Popup;
	
	public GameObject Container;
	
	void Start()
	{
	}
	
	public void Show()
	{
		Container.gameObject.SetActive(false);
		
		Popup.Show(() =>
		{
			Container.gameObject.SetActive(true);
		});

		HUDManager.Instance.RegisterPopup(HidePopup);
	}
	
	public void Hide()
	{
		HUDManager.Instance.HidePopup();
	}
	
	public void HidePopup()
	{
		Container.gameObject.SetActive(false);
		
		Popup.Hide();
	}

    // Update is called once per frame
    void Update ()
	{
	
	}
}
