/*
 * Builds one tutorial step from a decoded JSON object, copying each key that is present into a
 * public field. Integer codes are cast to the tutorial enums without range checks. Absent actions
 * and timeToHide get sentinels: the enum's Count value and -1.
 */
using UnityEngine;
using System.Collections;
using System;

public class TutorialStepEntity
{
	public string CoachTextLocID;
	public TutorialGuideFramePosition FramePosition;
	public TutorialStepCondition Condition;
	public TutorialStepAction TutorialAction;
	public TutorialStepAction TutorialAction2;
	public TutorialStepAction[] TutorialActions;
	public String Orbs;
	public String OrbsPreposition;
	public String Highlighted;
	public float TimeToHide;
	public bool TurnOnAvailabilityAfterCondition;
	public String GuidePlace;
	/// <summary>
	/// Count serves as the "no building" value when the JSON omits BuildingToUnlock.
	/// </summary>
	public TutorialUnlockBuilding BuildingToUnlock = TutorialUnlockBuilding.Count;

	// static methods
	public static TutorialStepEntity CreateFromJSON (Hashtable json)
	{
		TutorialStepEntity step = new TutorialStepEntity ();
		
		if (json.ContainsKey ("coachText")) {
			step.CoachTextLocID = json ["coachText"].ToString();
		}

		if (json.ContainsKey ("coachTextPosition")) {
			step.FramePosition = (TutorialGuideFramePosition)(int.Parse(json ["coachTextPosition"].ToString()));
		}

		if (json.ContainsKey ("condition")) {
			step.Condition = (TutorialStepCondition)(int.Parse(json["condition"].ToString()));
		}

        // For a Hashtable, Contains behaves like ContainsKey.
        if (json.Contains("orbs_prepos")) {
            step.OrbsPreposition = json["orbs_prepos"].ToString();
        }

		if (json.ContainsKey ("orbs")) {
			step.Orbs = json["orbs"].ToString();
		}

		if (json.ContainsKey ("highlight")) {
			step.Highlighted = json["highlight"].ToString();
		}
		
		if (json.ContainsKey ("timeToHide")) {
			step.TimeToHide = float.Parse(json ["timeToHide"].ToString());
		} else {
			// -1 marks "no hide time".
			step.TimeToHide = -1;
		}

		if (json.ContainsKey ("place")) {
			step.GuidePlace = json["place"].ToString();
		}

		// The key's presence alone sets true; its value is ignored.
		if (json.ContainsKey ("turnOnAvailabilityAfterConditionReached")) {
			step.TurnOnAvailabilityAfterCondition = true;
		}

		if (json.ContainsKey ("actions")) {
			ArrayList actions = json["actions"] as ArrayList;
			step.TutorialActions = new TutorialStepAction[actions.Count];
			for(int i = 0 ; i < actions.Count ; i++) {
				// Only the "type" of each action object is read, in array order.
				step.TutorialActions [i] = (TutorialStepAction)(int.Parse((actions[i] as Hashtable)["type"].ToString ()));
			}
		} else {
			// Null, not an empty array, when "actions" is absent.
			step.TutorialActions = null;
		}

		if (json.ContainsKey ("action")) {
			step.TutorialAction = (TutorialStepAction)(int.Parse(json ["action"].ToString()));
		} else {
			// Count means "no action", as for action2 below.
			step.TutorialAction = TutorialStepAction.Count;
		}

		if (json.ContainsKey ("action2")) {
			step.TutorialAction2 = (TutorialStepAction)(int.Parse(json ["action2"].ToString()));
		} else {
			step.TutorialAction2 = TutorialStepAction.Count;
		}

		if (json.ContainsKey ("BuildingToUnlock")) {
			step.BuildingToUnlock = (TutorialUnlockBuilding)(int.Parse(json ["BuildingToUnlock"].ToString()));
		}

		return step;
	}
}
