/*
 * A button that shows the energy cost given to Init. On press it asks EnergyManager to confirm
 * spending that energy, and on confirmation it loads GameplayScene.
 */
using System;
using UnityEngine;

public class CupEnergyButtonController : MonoBehaviour
{
	public void Init(int energyRequired)
	{
		this.EnergyRequired = energyRequired;
		this.EnergyLabel.text = this.EnergyRequired.ToString();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void EnergyPressed()
	{
		EnergyManager.Instance.EnergyUseConfirmationPopup(this.EnergyRequired, delegate
		{
			SceneChangeManager.LoadLevel("GameplayScene", false, false, null, null);
		}, null);
	}

	public int EnergyRequired;

	public tk2dTextMesh EnergyLabel;

	private static Action cachedConfirmCallback;
}
