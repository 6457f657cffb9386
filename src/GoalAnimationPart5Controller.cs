/*
 * Runs the final stage, picking one of three numbered clips at random and showing the ball only
 * when it went in. SetupSkeleton chooses and activates the man or woman figure, and the face
 * methods reach that figure through _IsWoman. Finished stops tweens, calls back and deactivates
 * the object.
 */
using UnityEngine;

public class GoalAnimationPart5Controller : MonoBehaviour {
    public PlayerSkeletonController RightMan;
    public PlayerSkeletonController RightWoman;
    public tk2dSprite MarksSprite;
    private bool _IsWoman;
    public GameObject Ball;

    private System.Action animationCallback = null;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Play(bool BallInGoal, System.Action callback) {
		animationCallback = callback;

        // Random.Range with ints excludes the upper bound, so a goal gives 1 to 3 and a miss gives
        // 2 or 3. Clip 01 therefore plays only after a goal.
        int animNumber = Random.Range(BallInGoal ? 1 : 2 ,4);
        animation.Play(string.Format("GoalAnimation_Part5_0{0}", animNumber));
        Ball.SetActive(BallInGoal);

        AudioManager.Instance.PlaySFX("Goal_Ball_Bounce");

        // Clip 01 also gets a random goalkeeper reaction sound, scheduled through
        // Utils.WaitForSecondsUtils with 1f on this component. Random.Range(0, Length) can pick
        // any index of the array.
        if (animNumber == 1) {
            Utils.WaitForSecondsUtils(this, 1f, () => {
                AudioManager.Instance.PlaySFX(SoundEffects.GoalkeeperReaction[Random.Range(0, SoundEffects.GoalkeeperReaction.Length)]);
            });
        }        
    }

    /// <summary>
    /// Call this before the face methods, so _IsWoman matches the active figure.
    /// </summary>
    public void SetupSkeleton(PlayerSkeletonController skeleton, bool isWoman = false) {
        _IsWoman = isWoman;
        if (!isWoman) {
            RightWoman.gameObject.SetActive(false);
            RightMan.gameObject.SetActive(true);
            RightMan.SetupBasingOnOtherSkeleton(skeleton);
        }
        else
        {
            RightMan.gameObject.SetActive(false);
            RightWoman.gameObject.SetActive(true);
            RightWoman.SetupBasingOnOtherSkeleton(skeleton);
        }
    }

    public void Finished() {

        iTween.Stop(this.gameObject);
        if (animationCallback != null) {
            animationCallback();
        }
		gameObject.SetActive(false);
    }

    public void SetFaceSad() {
        if (_IsWoman) {
            RightWoman.FaceSad();
        }
        else {
            RightMan.FaceSad();
        }
    }

    public void SetfaceHappy() {
        if (_IsWoman) {
            RightWoman.FaceHappy();
        }
        else {
            RightMan.FaceHappy();
        }
    }

    public void SetFaceDefault() {
        if (_IsWoman) {
            RightWoman.FaceDefault();
        }
        else {
            RightMan.FaceDefault();
        }
    }

    public void SetFaceSuprised() {
        if (_IsWoman) {
            RightWoman.FaceSuprised();
        }
        else {
            RightMan.FaceSuprised();
        }
    }
}
