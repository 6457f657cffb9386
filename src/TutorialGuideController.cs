/*
 * Positions and fills the tutorial speech bubble. Show picks a preset frame position, loads
 * localized text, puts the match timer into two countdown texts or shows the Facebook button for
 * the final text, resizes the frame to the text and then places the bubble's tail.
 * ConnectToFBButton starts a Facebook login and reports a tutorial step.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class TutorialGuideController : MonoBehaviour {
    public tk2dTextMesh Text;
    public FrameRescaleToText Frame;
    public tk2dBaseSprite additionalSprite;
    public GameObject FBButton;

    public tk2dBaseSprite FrameThing;
    public GameObject Overlay;

    public GameObject HalfOverlay;
    public GameObject HalfOverlayBottom;

    /// <summary>
    /// Local frame position for each preset; Show throws KeyNotFoundException for a preset missing
    /// here.
    /// </summary>
    private Dictionary<TutorialGuideFramePosition,Vector3> framePositions = new Dictionary<TutorialGuideFramePosition, Vector3>()
    {
        {TutorialGuideFramePosition.Top, new Vector3(4.928065f, 21.14939f, -1f)},
        {TutorialGuideFramePosition.Middle, new Vector3(5.160961f, 14.97766f, -1f)},
        {TutorialGuideFramePosition.Bottom, new Vector3(5.95f, 1.582739f, -1f)},
        {TutorialGuideFramePosition.Bottom2, new Vector3(6.688934f, 3.247347f, -1f)},
        {TutorialGuideFramePosition.Strip, new Vector3(5.160961f, 2.7f, -1f)}
    };

    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// Acts only when not logged in. The tutorial step is reported right after Login is called,
    /// without waiting for the login result.
    /// </summary>
    public void ConnectToFBButton()
    {
        if (!FacebookUnityManager.Instance.IsLoggedIn)
        {
            FacebookUnityManager.Instance.Login();
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.DoSomethingOnResultScreen, true);
        }
    }

    /// <summary>
    /// Puts the tail at the frame's left edge: half the frame width, scaled by the camera's world
    /// size at distance 1, plus a 0.04 nudge.
    /// </summary>
    private void SetBubbleThing(TutorialGuideFramePosition FramePos)
    {
        Vector3 scale = new Vector3(1,-1,1);
        var cameraHandler = CameraManager.Instance.MainCamera;
        float oneUnitConversion = cameraHandler.GetSizeAtDistance(1);
        float widthOffset = -Frame.DialogFrame.dimensions.x/2*oneUnitConversion;
        widthOffset+= 0.04f; //tyhleseci offset background faramu
        float heightOff = 0;
        // Top and Middle frames get the tail below (y -5, normal scale); the other presets put it
        // above (y 5.2) and flip it vertically.
        if(FramePos == TutorialGuideFramePosition.Top || FramePos == TutorialGuideFramePosition.Middle)
        {
            heightOff = -5f;
            scale = new Vector3(1,1,1);
        }
        else
        {
            heightOff = 5.2f;
            scale = new Vector3(1,-1,1);
        }
        Vector3 position = new Vector3(widthOffset, heightOff, -.5f);
        FrameThing.transform.localPosition = position;
        FrameThing.transform.localScale = scale;
    }

    public void Show(string locFileID, TutorialGuideFramePosition position)
    {
        Frame.transform.localPosition = framePositions[position];
        string txt = Localization.instance.Get(locFileID);
        if (locFileID == "ID_TUTORIAL_TEXT_08") //first countdown
        {
            // The localized text is a format string, and {0} gets the seconds left on the match
            // timer.
            txt = string.Format(txt,GameManager.Instance.MatchTimer.timeLeft);
        }
        else if(locFileID == "ID_TUTORIAL_TEXT_15") //second countdown
        {
            txt = string.Format(txt,GameManager.Instance.MatchTimer.timeLeft);
        }
            else if (locFileID == "ID_TUTORIAL_TEXT_34") //final text with FB connection
        {
            // The final text allows four lines, and the two blank lines leave room for the
            // Facebook button.
            Text.maxLines = 4;
            txt += "\n\n";
            if(FBButton!= null)
            {
                FBButton.SetActive(true);
            }
        }
        Text.text = txt;
        // Resize must come after the text is set, and SetBubbleThing after Resize, because it
        // reads the frame's new dimensions.
        Frame.Resize();
        SetBubbleThing(position);
    }
}
