/*
 * Fills in a bundle popup's name, description and price labels and shows it. Buy hides the popup
 * and passes the stored purchase callback to Hide as its completion action; closing passes none.
 */
using UnityEngine;

public class BundlePopupController : MonoBehaviour {

	public PopupController popupController;
	public tk2dTextMesh NameLabel;
	public tk2dTextMesh DescriptionLabel;
	public tk2dTextMesh PriceLabel;

	private int ID;
	
	private System.Action _BuyCallback;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void SetPopup(int id, string bundleName, string description, float price, System.Action BuyCallback){
		ID = id;
		NameLabel.text = bundleName;
		_BuyCallback = BuyCallback;
		DescriptionLabel.text = description;
		// The price uses default float formatting.
		PriceLabel.text = price.ToString();
		ShowPopup();
	}
	
	private void ShowPopup() {
		popupController.Show();
	}

	public void CloseButtonClick() {		
		popupController.Hide(null);
	}
	
	public void Buy(){
		popupController.Hide(()=>{
			_BuyCallback();
		});
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
