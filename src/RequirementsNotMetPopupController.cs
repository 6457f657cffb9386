/*
 * Fills a popup with the current map's unmet requirements and lays it out for one or two lines.
 * Init clears both requirement labels, writes one label per unreached requirement in list order,
 * and then positions the title and labels from that count.
 */
using UnityEngine;
using System.Collections.Generic;

public class RequirementsNotMetPopupController : MonoBehaviour
{
    public tk2dTextMesh MainLabel;
    public tk2dTextMesh[] RequirementLabels;

    public void Init()
    {
        // Clear requirement labels
        RequirementLabels[0].text = string.Empty;
        // Clearing matters when the popup is reused, since fewer unmet requirements than last time
        // would otherwise leave stale text in the unused label.
        RequirementLabels[1].text = string.Empty;

        // Set text
        List<MapRequirementEntity> requirements = SharedManager.Instance.CurrentMapData.Requirements;
        // Counts unmet requirements and picks the next free label; met ones are skipped without
        // consuming a label.
        int index = 0;
        foreach (MapRequirementEntity requirement in requirements)
        {
            if (!GameGlobals.MapRequirementReached(requirement))
            {
                RequirementLabels[index].text = GameGlobals.MapRequirementToString(requirement);
                index++;
            }
        }

        // Attain titles and both requirements
        if (index > 1)
        {
            // Two unmet requirements: title raised to y 4.125 and both labels set to y 0. Only y
            // changes; x and z are kept.
            MainLabel.gameObject.transform.localPosition = new Vector3(MainLabel.gameObject.transform.localPosition.x,
                                                                                   4.125f,
                                                                                   MainLabel.gameObject.transform.localPosition.z);
            RequirementLabels[0].gameObject.transform.localPosition = new Vector3(RequirementLabels[0].gameObject.transform.localPosition.x,
                                                                                           0.000f,
                                                                                           RequirementLabels[0].gameObject.transform.localPosition.z);
            RequirementLabels[1].gameObject.transform.localPosition = new Vector3(RequirementLabels[1].gameObject.transform.localPosition.x,
                                                                                           0.000f,
                                                                                           RequirementLabels[1].gameObject.transform.localPosition.z);
        }
        // Attain title and one requirement
        else
        {
            // One or zero unmet requirements: title at y 3.125 and the first label at y -1. The
            // second label keeps its position but is already empty; with zero unmet, both are
            // blank.
            MainLabel.gameObject.transform.localPosition = new Vector3(MainLabel.gameObject.transform.localPosition.x,
                                                                                   3.125f,
                                                                                   MainLabel.gameObject.transform.localPosition.z);
            RequirementLabels[0].gameObject.transform.localPosition = new Vector3(RequirementLabels[0].gameObject.transform.localPosition.x,
                                                                                           -1.000f,
                                                                                           RequirementLabels[0].gameObject.transform.localPosition.z);
        }
    }
}
