/*
 * Shows one stat value and animates its rise to a new value. SetValue hides the effects and
 * records Amount as the baseline, so it must run first. PlayIncreaseAnimation then counts the text
 * up, plays the sprite effect, and floats a +N label up and out.
 */
using System.Linq;
using UnityEngine;

public class EvolveStatController : MonoBehaviour {
    
    public tk2dTextMesh StatText;
    public tk2dTextMesh StatAddedText;
    public tk2dSpriteAnimator StatIncreaseAnimation;
    private int Amount;

    private Vector3 textMeshStartPosition = new Vector3(1.4f, -1.1f, -0.06f);
    private Vector3 textMeshSecondPosition = new Vector3(1.4f, 1.7f, -0.06f);
    private Vector3 textMeshLastPosition = new Vector3(1.4f, 3.2f, -0.06f);

    public void SetValue(int value)
    {
        HideObjects();
        Amount = value;
        StatText.text = Amount.ToString();
    }

    private void HideObjects()
    {
        StatAddedText.gameObject.SetActive(false);
        StatIncreaseAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns with nothing shown when the value does not rise. For example, Amount 12 and newValue
    /// 15 show +3 and count from 12 to 15 over 1 s.
    /// </summary>
    public void PlayIncreaseAnimation(int newValue)
    {
        Debug.LogWarning("PlayIncreaseAnimation " + newValue + " oldValue " + Amount, this);
        int sum = newValue - Amount;
        if (sum <= 0)
        {
            return;
        }
        StatAddedText.text = "+" + (sum).ToString();
        StartCounter(Amount, newValue, 1f);
        StatIncreaseAnimation.Play();
        PlayTextAnimation();

    }

    /// <summary>
    /// The label starts at y -1.1, fully transparent. It rises to 1.7 in 0.3 s and fades in over
    /// 0.1 s, and the end of that fade starts the move-out.
    /// </summary>
    private void PlayTextAnimation()
    {
        StatAddedText.gameObject.SetActive(true);
        StatIncreaseAnimation.gameObject.SetActive(true);

        StatAddedText.transform.localPosition = textMeshStartPosition;


        OnTextColorChange(0f);

        var param = iTween.Hash("islocal", true,
            "position", textMeshSecondPosition,
            "time", 0.3f ,
            "easetype", iTween.EaseType.linear.ToString()
            );
        iTween.MoveTo(StatAddedText.gameObject, param);


        var param1 = iTween.Hash("from", 0,
            "to", 1,
            "time", 0.1f,
            "easetype", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "OnTextColorChange",
            "oncomplete", "TextAnimationMoveOut",
            "oncompletetarget",gameObject);
        iTween.ValueTo(gameObject, param1);
    }

    /// <summary>
    /// After a 1 s hold the effect replays. The label then rises to 3.2 in 0.3 s and fades out over
    /// 0.1 s, starting at 1.2 s.
    /// </summary>
    private void TextAnimationMoveOut()
    {
        Utils.WaitForSecondsUtils(this, 1f, () =>
        {
            StatIncreaseAnimation.Play();
        });

        var param = iTween.Hash("islocal", true,
            "position", textMeshLastPosition,
            "time", 0.3f,
            "delay", 1f,
            "easetype", iTween.EaseType.linear.ToString()
            );
        iTween.MoveTo(StatAddedText.gameObject, param);


        var param1 = iTween.Hash("from", 1,
            "to", 0,
            "time", 0.1f,
            "delay", 1.2f,
            "easetype", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "OnTextColorChange",
            "oncomplete", "AnimationFinished",
            "oncompletetarget", gameObject);
        iTween.ValueTo(gameObject, param1);
    }

    private void AnimationFinished()
    {
        
    }

    /// <summary>
    /// Applies the same alpha to the label and to the mesh in ChildrenToChangeText, so the two fade
    /// together.
    /// </summary>
    private void OnTextColorChange(float value)
    {
        Color textColor1 = StatAddedText.color;
        textColor1.a = value;
        StatAddedText.color = textColor1;
        textColor1 = StatAddedText.ChildrenToChangeText.color;
        textColor1.a = value;
        StatAddedText.ChildrenToChangeText.color = textColor1;
    }
    
    /// <summary>
    /// A time of zero or less falls back to 1.2 s. Each update writes the current value into
    /// StatText.
    /// </summary>
    private void StartCounter(int from, int to, float time)
    {
        if (time <= 0f)
        {
            time = 1.2f;
        }

        var param = iTween.Hash("from", from,
            "to", to,
            "time", time,
            "easetype", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "OnCounterUpdate");
        iTween.ValueTo(gameObject, param);
    }

    private void OnCounterUpdate(int value)
    {
        StatText.text = value.ToString();
    }

    void Start()
    {

    }

	// Update is called once per frame
	void Update () {
        
    }

}
