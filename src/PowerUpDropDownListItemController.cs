/*
 * Shows a power-up's type name on this list item; SetPowerUp stores the power-up and fills the
 * labels.
 */
using UnityEngine;

public class PowerUpDropDownListItemController : MonoBehaviour {

	public bool isEnabled;
	public tk2dTextMesh[] Labels=new tk2dTextMesh[2];
	
	private PowerUp powerUp;
	
	void Start () {
	
	}
	
	public void SetPowerUp(PowerUp _powerUp){
		
		powerUp=_powerUp;	
		
		SetName(powerUp.type.ToString());
		SetQuantity(powerUp.quantity);
		
	}
	
	void SetName(string name){
		
		// Writes the same text to every label, so each Labels entry must be assigned.
		for(int x=0;x<Labels.Length;x++){
			
			Labels[x].text=name;
		
		}
		
	}
	
	void SetQuantity(int _quantity){
		
	}
	
	void UpdatePowerUp(){
		
	}
	

void Update () {



	}
}
