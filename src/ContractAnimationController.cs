/*
 * Plays a contract-signing animation matched to a star count. Init picks the contract and seal
 * sprites and a star group, hides the seal and signature, resets alphas and starts
 * PlaySequenceOne. That sequence is a chain of iTween tweens linked by oncomplete method names:
 * the contract fades in, then rotates and scales up; the seal fades in and shrinks; the hand hops
 * across while the signature animation plays, then leaves. HandAnimFinished fades all child
 * sprites out and calls the callback given to PlaySequenceOne. Each step is called by its string
 * name, so renaming one breaks the chain.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ContractAnimationController : MonoBehaviour
{
	/// <summary>
	/// A StarsAmount below 3 uses the plain sprites and no stars. Values 3, 4 and 5 use star groups
	/// 0 to 2, and anything above 5 uses group 3, so StarsContractContainers needs four entries.
	/// </summary>
	public void Init(ScoutingPassType scoutingPassType, int startingStarsAmount)
	{
		this.passType = scoutingPassType;
		this.StarsAmount = startingStarsAmount;
		// Makes the sprites under ContractAnimationParent opaque again, since a previous run's
		// fade-out left them at 0. The seal and contract alphas are then set separately.
		this.OnEverythingAlphaValueChange(1f);
		this.OnSealAlphaValueChange(0f);
		for (int i = 0; i < this.StarsContractContainers.Length; i++)
		{
			this.StarsContractContainers[i].SetActive(false);
		}
		// The hand starts at x 40, the same spot HandAnim_07 returns it to.
		this.SignatureHand.transform.localPosition = new Vector3(40f, 7.7f, -1f);
		// The contract starts tilted and at 0.7 scale, and ContractAnim_01 tweens it to full size.
		this.Contract.transform.localEulerAngles = new Vector3(0f, 0f, -22.5f);
		this.Contract.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		this.SealSprite.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
		if (this.StarsAmount < 3)
		{
			this.ContractSprite.SetSprite("contract1");
			this.SealSprite.SetSprite("piecz0");
			this.starsExist = false;
		}
		else if (this.StarsAmount == 3)
		{
			this.ContractSprite.SetSprite("contract2");
			this.SealSprite.SetSprite("piecz1");
			this.SetStarsToAnimate(this.StarsContractContainers[0]);
		}
		else if (this.StarsAmount == 4)
		{
			this.ContractSprite.SetSprite("contract2");
			this.SealSprite.SetSprite("piecz1");
			this.SetStarsToAnimate(this.StarsContractContainers[1]);
		}
		else if (this.StarsAmount == 5)
		{
			this.ContractSprite.SetSprite("contract3");
			this.SealSprite.SetSprite("piecz2");
			this.SetStarsToAnimate(this.StarsContractContainers[2]);
		}
		else
		{
			this.ContractSprite.SetSprite("contract3");
			this.SealSprite.SetSprite("piecz2");
			this.SetStarsToAnimate(this.StarsContractContainers[3]);
		}
		this.SealSprite.gameObject.SetActive(false);
		this.SignatureAnimation.gameObject.SetActive(false);
		this.OnContractAlphaValueChange(0f);
		this.PlaySequenceOne(null);
	}

	/// <summary>
	/// Caches each child sprite of the chosen group so OnContractAlphaValueChange can fade the
	/// stars along with the contract. A child without a tk2dBaseSprite leaves a null slot, which
	/// that method skips.
	/// </summary>
	private void SetStarsToAnimate(GameObject parent)
	{
		this.starsExist = true;
		parent.SetActive(true);
		this.StarsToAnimate = new tk2dBaseSprite[parent.transform.childCount];
		for (int i = 0; i < this.StarsToAnimate.Length; i++)
		{
			this.StarsToAnimate[i] = parent.transform.GetChild(i).GetComponent<tk2dBaseSprite>();
		}
	}

	public void PlaySequenceOne(Action OnFinishCallback = null)
	{
		// The appear animator is shown and played, and HideExplosion deactivates it when its clip
		// completes.
		this.ContractAppearAnimation.gameObject.SetActive(true);
		this.ContractAppearAnimation.Play();
		this.ContractAppearAnimation.AnimationCompleted += this.HideExplosion;
		AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerContractUnfold);
		// Contract alpha goes linearly from 0 to 1 over 0.3 s after a 0.5 s delay, then
		// ContractAnim_01 runs. Storing the callback after this call still works, because the
		// first step fires frames later.
		Hashtable args = iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			0.3f,
			"delay",
			0.5f,
			"easetype",
			iTween.EaseType.linear,
			"onupdatetarget",
			base.gameObject,
			"onupdate",
			"OnContractAlphaValueChange",
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"ContractAnim_01"
		});
		iTween.ValueTo(base.gameObject, args);
		this.OnFirstSequenceFinishedCallback = OnFinishCallback;
	}

	private void ContractAnim_01()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"rotation",
			new Vector3(1f, 1f, 22.5f),
			"time",
			0.3f
		});
		// Rotation and scale run together for 0.3 s, and only the scale tween continues the chain.
		iTween.RotateTo(this.Contract, args);
		Hashtable args2 = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			new Vector3(1f, 1f, 1f),
			"time",
			0.3f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"SealAnim_01"
		});
		iTween.ScaleTo(this.Contract, args2);
	}

	private void SealAnim_01()
	{
		// The seal is activated here because Init hid it. Its alpha rises over 0.2 s after a 0.3 s
		// delay, then SealAnim_02 scales it from Init's 1.4 down to 0.9.
		this.SealSprite.gameObject.SetActive(true);
		Hashtable args = iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			0.2f,
			"delay",
			0.3f,
			"easetype",
			iTween.EaseType.linear,
			"onupdatetarget",
			base.gameObject,
			"onupdate",
			"OnSealAlphaValueChange",
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"SealAnim_02"
		});
		iTween.ValueTo(base.gameObject, args);
	}

	private void SealAnim_02()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			new Vector3(0.9f, 0.9f, 1f),
			"time",
			0.3f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_01"
		});
		iTween.ScaleTo(this.SealSprite.gameObject, args);
	}

	private void HandAnim_01()
	{
		// The hand moves from x 40 to (8, 6) in 0.5 s. The next steps are 0.03 to 0.1 s hops that
		// step x from 8.5 up to 13 with small y changes, restarting the signature animation at
		// HandAnim_01b, _02b and _02c.
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(8f, 6f, -1f),
			"time",
			0.5f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_01b"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_01b()
	{
		this.SignatureAnimation.gameObject.SetActive(true);
		this.SignatureAnimation.Play();
		// The signing sound plays only here, on the first stroke.
		AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerContractSign);
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(8.5f, 7f, -1f),
			"time",
			0.03f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_01c"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_01c()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(8.8f, 6.3f, -1f),
			"time",
			0.03f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_01d"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_01d()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(9f, 7f, -1f),
			"time",
			0.03f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_02"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_02()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(10f, 7f, -1f),
			"time",
			0.03f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_02b"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_02b()
	{
		this.SignatureAnimation.gameObject.SetActive(true);
		this.SignatureAnimation.Play();
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(10.1f, 7.5f, -1f),
			"time",
			0.03f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_02c"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_02c()
	{
		this.SignatureAnimation.gameObject.SetActive(true);
		this.SignatureAnimation.Play();
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(10.5f, 7f, -1f),
			"time",
			0.03f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_03"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_03()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(10.5f, 9f, -1f),
			"time",
			0.05f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_04"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_04()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(11f, 5f, -1f),
			"time",
			0.1f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_05"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_05()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(11.1f, 7.5f, -1f),
			"time",
			0.1f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_05b"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_05b()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(12f, 7.4f, -1f),
			"time",
			0.1f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_06"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_06()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(13f, 8.5f, -1f),
			"time",
			0.1f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnim_07"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnim_07()
	{
		Hashtable args = iTween.Hash(new object[]
		{
			"islocal",
			true,
			"position",
			new Vector3(40f, 7.7f, -1f),
			"time",
			0.5f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"HandAnimFinished"
		});
		iTween.MoveTo(this.SignatureHand, args);
	}

	private void HandAnimFinished()
	{
		// The fade-out is started but not awaited. The callback runs at once, about 0.8 s before
		// the sprites reach alpha 0 (0.5 s delay plus 0.3 s).
		Hashtable args = iTween.Hash(new object[]
		{
			"from",
			1f,
			"to",
			0f,
			"time",
			0.3f,
			"delay",
			0.5f,
			"easetype",
			iTween.EaseType.linear,
			"onupdatetarget",
			base.gameObject,
			"onupdate",
			"OnEverythingAlphaValueChange"
		});
		iTween.ValueTo(base.gameObject, args);
		UnityEngine.Debug.Log("HandAnimFinished");
		if (this.OnFirstSequenceFinishedCallback != null)
		{
			this.OnFirstSequenceFinishedCallback();
		}
	}

	private void HideExplosion(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip animationClip)
	{
		this.ContractAppearAnimation.gameObject.SetActive(false);
	}

	public void PlaySequenceTwo(Action OnFinishCallback = null)
	{
		this.OnSecondSequenceFinishedCallback = OnFinishCallback;
	}

	/// <summary>
	/// Each star gets the contract's whole colour, so stars take its RGB as well as the new alpha.
	/// </summary>
	private void OnContractAlphaValueChange(float value)
	{
		Color color = this.ContractSprite.color;
		color.a = value;
		this.ContractSprite.color = color;
		if (this.starsExist)
		{
			for (int i = 0; i < this.StarsToAnimate.Length; i++)
			{
				if (this.StarsToAnimate[i] != null)
				{
					this.StarsToAnimate[i].color = color;
				}
			}
		}
	}

	private void OnSealAlphaValueChange(float value)
	{
		Color color = this.SealSprite.color;
		color.a = value;
		this.SealSprite.color = color;
	}

	private void OnEverythingAlphaValueChange(float value)
	{
		// The children are looked up on every call. Without includeInactive, sprites on inactive
		// objects are skipped.
		tk2dSprite[] componentsInChildren = this.ContractAnimationParent.GetComponentsInChildren<tk2dSprite>();
		foreach (tk2dSprite tk2dSprite in componentsInChildren)
		{
			Color color = tk2dSprite.color;
			color.a = value;
			tk2dSprite.color = color;
		}
	}

	public void StopAnimation()
	{
		// The fades are ValueTo tweens on this GameObject, so the first Stop ends them. The others
		// end the move, scale and rotate steps wherever the chain is.
		iTween.Stop(base.gameObject);
		iTween.Stop(this.ContractAnimationParent);
		iTween.Stop(this.Contract);
		iTween.Stop(this.SignatureHand);
		iTween.Stop(this.SealSprite.gameObject);
	}

	private void Update()
	{
	}

	private Action OnFirstSequenceFinishedCallback;

	private Action OnSecondSequenceFinishedCallback;

	public GameObject ContractAnimationParent;

	public tk2dSprite ContractSprite;

	public GameObject Contract;

	public tk2dSpriteAnimator ContractAppearAnimation;

	public GameObject SignatureHand;

	public tk2dSpriteAnimator SignatureAnimation;

	public tk2dSprite SealSprite;

	public ScoutingPassType passType;

	private bool starsExist;

	public int StarsAmount = 1;

	public GameObject[] StarsContractContainers = new GameObject[4];

	private tk2dBaseSprite[] StarsToAnimate = new tk2dBaseSprite[2];
}
