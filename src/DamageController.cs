/*
 * Shows a floating damage or heal number. Show writes "-dmg" with a red glow and ShowHeal writes
 * "+heal" with a green glow, and both play the object's default animation. animFinished runs the
 * callback stored by the last call, if any.
 */
using UnityEngine;

public class DamageController : MonoBehaviour
{
	public tk2dTextMesh DamageLabel;
	public tk2dTextMesh DamageGlowLabel;

	System.Action callback;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Show(int dmg, System.Action callback = null)
	{
		this.callback = callback;
		DamageGlowLabel.color = Color.red;
		string text = string.Format("-{0}",dmg.ToString());
		// Both labels get the same text and only the glow colour differs. For example, Show(25)
		// gives "-25".
		DamageGlowLabel.text = DamageLabel.text = text;
		animation.Play();
	}

	public void ShowHeal(int heal, System.Action callback = null)
	{
		this.callback = callback;
		DamageGlowLabel.color = Color.green;
        string text = string.Format("+{0}", heal.ToString());
		DamageGlowLabel.text = DamageLabel.text = text;
		animation.Play();
	}

	void animFinished()
	{
		if(callback != null)
			callback();
	}
	
}
