/*
 * Runs the coin-toss choice. Show resets the referee, shows a prompt and slides two swaying,
 * clickable coins in from the sides. Coin01Selected or Coin02Selected records the pick, fires the
 * selection callback, and moves the picked coin down while the other slides away. When that move
 * ends, iTween calls MoveSelectedCoinsFinished, which plays the tossing coin, compares its result
 * with the pick, shows the outcome through GameManager and passes it to the finished callback.
 * Show must run first, because it stores both callbacks and resets the pick to -1.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoinsController : MonoBehaviour
{
	/// <summary>
	/// Holds -1 after Show until a coin is picked, then 1 or 2. It is compared with the toss result
	/// to decide the winner.
	/// </summary>
	public int SelectedCoinNumber;

	private void Start()
	{
	}

	private void Update()
	{
		// These are set every frame, so the two choice coins are hidden exactly while the game is
		// paused, and any other SetActive on them is overwritten on the next frame.
		this.Coin01.SetActive(!GameManager.Instance.IsGamePaused);
		this.Coin02.SetActive(!GameManager.Instance.IsGamePaused);
	}

	/// <summary>
	/// Both callbacks are only stored here: _coinSelectedCallback runs on a pick, and
	/// _finishedCallback later receives true when the pick matches the toss.
	/// </summary>
	public void Show(Action<bool> _finishedCallback, Action _coinSelectedCallback)
	{
		this.ChooseCoinsContainer.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		this.ChooseCoinsContainer.transform.localPosition = new Vector3(0f, -15f, 0f);
		GameManager.Instance.ResetReferee();
		GameManager.Instance.ShowDialogBox(Localization.Localize("ID_LABEL_COIN_TOSS_BEFORE"));
		// Colliders and the sway are re-enabled because MoveSelectedCoins turns them off after a
		// pick, so calling Show again makes the coins clickable again.
		this.Coin01.GetComponent<SphereCollider>().enabled = true;
		this.Coin02.GetComponent<SphereCollider>().enabled = true;
		this.Coin01.GetComponent<RotateLeftAndRightObject>().enabled = true;
		this.Coin01.GetComponent<RotateLeftAndRightObject>().Play();
		this.Coin02.GetComponent<RotateLeftAndRightObject>().enabled = true;
		this.Coin02.GetComponent<RotateLeftAndRightObject>().Play();
		this.IsPlayerStarted = false;
		this.finishedCallback = _finishedCallback;
		this.coinSelectedCallback = _coinSelectedCallback;
		this.SelectedCoinNumber = -1;
		base.gameObject.SetActive(true);
		this.Coin01.transform.localScale = Vector3.one;
		this.Coin02.transform.localScale = Vector3.one;
		this.Coin.transform.localPosition = new Vector3(0f, 60f, -20f);
		// Each choice coin starts 25 units out to its side and tweens in to 6.5 units from centre
		// over 0.35 s, keeping z at -20.
		this.Coin01.transform.localPosition = new Vector3(25f, 0f, -20f);
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(6.5f, 0f, this.Coin01.gameObject.transform.localPosition.z),
			"time",
			0.35f
		});
		iTween.MoveTo(this.Coin01.gameObject, args);
		this.Coin02.transform.localPosition = new Vector3(-25f, 0f, -20f);
		Hashtable args2 = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(-6.5f, 0f, this.Coin02.gameObject.transform.localPosition.z),
			"time",
			0.35f
		});
		iTween.MoveTo(this.Coin02.gameObject, args2);
	}

	public void Coin01Selected()
	{
		// The fields are set before MoveSelectedCoins because that method reads SelectedCoin and
		// CoinNotSelected. Coin02Selected mirrors this method.
		this.SelectedCoinNumber = 1;
		this.SelectedCoin = this.Coin01;
		this.CoinNotSelected = this.Coin02;
		this.MoveSelectedCoins();
		if (this.coinSelectedCallback != null)
		{
			this.coinSelectedCallback();
		}
		AudioManager.Instance.PlaySFX("CoinSelection");
	}

	public void Coin02Selected()
	{
		this.SelectedCoinNumber = 2;
		this.SelectedCoin = this.Coin02;
		this.CoinNotSelected = this.Coin01;
		this.MoveSelectedCoins();
		if (this.coinSelectedCallback != null)
		{
			this.coinSelectedCallback();
		}
		AudioManager.Instance.PlaySFX("CoinSelection");
	}

	public void MoveSelectedCoins()
	{
		// Disabling the colliders stops a second pick during the move. Stopping the entry tweens
		// keeps them from fighting the new ones.
		this.Coin01.GetComponent<SphereCollider>().enabled = false;
		this.Coin02.GetComponent<SphereCollider>().enabled = false;
		this.Coin01.GetComponent<RotateLeftAndRightObject>().enabled = false;
		this.Coin02.GetComponent<RotateLeftAndRightObject>().enabled = false;
		iTween.Stop(this.Coin01);
		iTween.Stop(this.Coin02);
		// Only the selected coin's move carries an oncomplete, so MoveSelectedCoinsFinished fires
		// once, after 0.4 s, as the coin lands at y -8.5 shrunk to 0.4.
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(0f, -8.5f, this.SelectedCoin.gameObject.transform.localPosition.z),
			"time",
			0.4f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"MoveSelectedCoinsFinished"
		});
		iTween.MoveTo(this.SelectedCoin.gameObject, args);
		Hashtable args2 = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			new Vector3(0.4f, 0.4f, 0.4f),
			"time",
			0.4f
		});
		iTween.ScaleTo(this.SelectedCoin.gameObject, args2);
		Hashtable args3 = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(0f, -30f, this.CoinNotSelected.gameObject.transform.localPosition.z),
			"time",
			0.4f
		});
		iTween.MoveTo(this.CoinNotSelected.gameObject, args3);
	}

	private void MoveSelectedCoinsFinished()
	{
		// Coin.Play receives the pick as its second argument and calls back with the toss result,
		// an int that is compared with SelectedCoinNumber.
		this.Coin.Play(delegate(int result)
		{
			Hashtable _moveOutProperties = iTween.Hash(new object[]
			{
				"islocal",
				true,
				"position",
				new Vector3(0f, -30f, this.CoinNotSelected.gameObject.transform.localPosition.z),
				"time",
				0.75f
			});
			iTween.MoveTo(this.SelectedCoin.gameObject, _moveOutProperties);
			// After 0.2 s the referee sprite changes, and it is flipped when the result differs
			// from the pick.
			Utils.WaitForSecondsUtils(this, 0.2f, delegate
			{
				GameManager.Instance.Referee.SetSprite("free_kick_referee_2");
				if (result != this.SelectedCoinNumber)
				{
					GameManager.Instance.FlipReferee(true);
				}
				GameManager.Instance.ShowMessageBasingOnResult(result == this.SelectedCoinNumber, delegate
				{
					// IsPlayerStarted keeps the false that Show set until the outcome message
					// calls back.
					this.IsPlayerStarted = (result == this.SelectedCoinNumber);
					_moveOutProperties = iTween.Hash(new object[]
					{
						"islocal",
						true,
						"position",
						new Vector3(0f, -60f, this.CoinNotSelected.gameObject.transform.localPosition.z),
						"time",
						1f
					});
					iTween.MoveTo(this.Coin.gameObject, _moveOutProperties);
					if (this.finishedCallback != null)
					{
						this.finishedCallback(result == this.SelectedCoinNumber);
					}
					// Hides the whole layer 1.1 s later, just after the tossing coin's 1 s move
					// down to y -60 ends.
					Utils.WaitForSecondsUtils(this, 1.1f, delegate
					{
						this.CoinsLayer.SetActive(false);
					});
				}, true);
			});
		}, this.SelectedCoinNumber);
	}

	public GameObject CoinsLayer;

	public ShowWithAlpha Overlay;

	public GameObject Coin01;

	public GameObject Coin02;

	public RotatingCoinController Coin;

	private GameObject SelectedCoin;

	private GameObject CoinNotSelected;

	public bool IsPlayerStarted;

	public GameObject ChooseCoinsContainer;

	private Action<bool> finishedCallback;

	private Action coinSelectedCallback;

	public static bool ForceCoinRotationWin = false;
}
