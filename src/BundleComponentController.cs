/*
 * Fills in one bundle item's name (upper-cased), quantity and icon sprite from Init. It keeps the
 * quantity and component type so the two properties can read them back.
 */
using UnityEngine;

public class BundleComponentController : MonoBehaviour {

	public tk2dTextMesh NameLabel;
	public tk2dTextMesh QuantityLabel;
	public tk2dBaseSprite IconSprite;
	public tk2dBaseSprite BackgroundSprite;

	private BundleComponentType ComponentType;
	private int quantity;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void Init(string _name, int _quantity, string _iconSpriteName, BundleComponentType _type){
		// ToUpper throws if _name is null.
		NameLabel.text = _name.ToUpper();
		quantity = _quantity;
		QuantityLabel.text = _quantity.ToString();
		IconSprite.SetSprite(_iconSpriteName);
		ComponentType = _type;
	}

	public BundleComponentType GetComponentType{
		get{
			return ComponentType;
		}
	}
	
	public int GetQuantity{
		get{
			return quantity;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
