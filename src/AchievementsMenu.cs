/*
 * Builds a scrollable list with one entry per achievement type and lays it out in three groups:
 * completed but unclaimed entries first, then unfinished ones, then claimed ones. Start creates
 * the entries once. Refresh is called by Show and again through the popup's show callback. It
 * syncs each entry, re-sorts the shared list, places the entries and two movable group markers at
 * fixed vertical steps, sizes the scroll area, and updates the map's achievement exclamation mark.
 * Refresh relies on Start having filled the list; before that it places nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsMenu : MonoBehaviour
{
    /// <summary>
    /// Vertical distance between consecutive entries, in the content container's local units.
    /// </summary>
    [SerializeField]
    float elemHeight = 20;
    [SerializeField]
    float contentLength = 460;
    [SerializeField]
    float contentLengthCompleted = 480;
    [SerializeField]
    float contentLengthCompletedAndClaimed = 500;
    [SerializeField]
    float completedSpace = 5;

    [SerializeField]
    AchievementListElement listElemPrefab;
    /// <summary>
    /// Entries created in Start; Refresh reorders this list in place, so after each refresh its
    /// order is the display order.
    /// </summary>
    List<AchievementListElement> listElems = new List<AchievementListElement>();

    /// <summary>
    /// Group markers: completed and claimed are switched on or off, and their movable children are
    /// moved to sit between groups.
    /// </summary>
    [SerializeField]
    Transform completed;
    [SerializeField]
    Transform movableCompleted;
    [SerializeField]
    Transform claimed;
    [SerializeField]
    Transform movableClaimed;

    [SerializeField]
    tk2dUIScrollableArea scrollArea;
    [SerializeField]
    PopupController popup;

    [SerializeField]
    Transform StartPos;
    [SerializeField]
    DeactivateInvisibleChildren Deactivator;

    bool _IsVisible = false;

    // Use this for initialization
    void Start()
    {
        // Without a prefab the list stays empty, and later refreshes place nothing.
        if (listElemPrefab == null)
        {
            Debug.LogWarning("There is no listElemPrefab!", this);
            return;
        }

        // One entry per declared AchievementType value, so each new enum value adds a row.
        foreach (AchievementType type in System.Enum.GetValues(typeof(AchievementType)))
        {
            var listElem = Instantiate(listElemPrefab) as AchievementListElement;
            listElem.Setup(AchievementsManager.Instance.GetAchievementImpl(type), this);
            // Entries go under the scroll area's content container when one is assigned, so they
            // scroll with it; otherwise they go under this object.
            listElem.transform.parent = scrollArea ? scrollArea.contentContainer.transform : transform;
            listElems.Add(listElem);
        }
    }

    public bool IsVisible { get { return _IsVisible; } set { _IsVisible = value; } }

    public void Show()
    {
        IsVisible = true;
        Refresh();
        if (popup)
        {
            // Refresh is passed as the popup's show callback, so the list is laid out again once
            // the popup has shown.
            popup.Show(Refresh);
        }
    }

    public void Hide()
    {
        if (popup)
        {
            // Visibility is cleared only when the popup finishes hiding; with no popup assigned,
            // Hide leaves IsVisible unchanged.
            popup.Hide(() => IsVisible = false);
        }
    }

    public void Refresh()
    {
        foreach (var elem in listElems)
        {
            // Each entry re-reads its state first, because the comparer and the layout below both
            // read Completed and Claimed.
            elem.Sync();
        }

        // Sort order: completed-but-unclaimed entries first, then unfinished ones, then claimed
        // ones, with each group in ascending Type order.
        listElems.Sort((x, y) =>
            {
                if (x.Claimed() && y.Claimed())
                {
                    return x.Type > y.Type ? 1 : (x.Type == y.Type ? 0 : -1);
                }
                else if (x.Claimed() && !y.Claimed())
                {
                    return 1;
                }
                else if (y.Claimed() && !x.Claimed())
                {
                    return -1;
                }
                else if (x.Completed() == y.Completed() && x.Claimed() == y.Claimed())
                {
                    return x.Type > y.Type ? 1 : (x.Type == y.Type ? 0 : -1);
                }
                else if (x.Completed())
                {
                    return -1;
                }
                else if (y.Completed())
                {
                    return 1;
                }
                return x.Type > y.Type ? 1 : (x.Type == y.Type ? 0 : -1);
            }
        );

        float height = 0;
        AchievementListElement listElem;
        Vector3 startPos = StartPos ? StartPos.localPosition : Vector3.zero;
        Vector3 pos;

        bool existsCompleted = false;
        bool existsClaimed = false;
        if (!existsCompleted)
        {
            completed.gameObject.SetActive(true);
        }
        // existsCompleted counts only entries that are completed and not yet claimed.
        for (int i = 0; i < listElems.Count; i++)
        {
            listElem = listElems[i];
            if (listElem.Completed() && !listElem.Claimed())
            {
                existsCompleted = true;
            }
            if (listElem.Claimed())
            {
                existsClaimed = true;
            }
        }

        // completedFirst means the completed group is still being walked and its marker is
        // pending; claimedFirst means the claimed marker is still pending.
        bool completedFirst = existsCompleted;

        bool claimedFirst = !existsCompleted;

        // Both markers start hidden and are switched on only when the loop inserts them.
        completed.gameObject.SetActive(false);
        claimed.gameObject.SetActive(false);

        for (int i = 0; i < listElems.Count; i++)
        {
            listElem = listElems[i];
            // The first unfinished entry after the completed group gets the completed marker.
            // Example with elemHeight 20, completedSpace 5 and a zero start: two completed entries
            // sit at 0 and 20 with height 40, the marker goes to 65, height jumps to 90, and the
            // third entry is placed at 90.
            if (completedFirst && !listElem.Completed())
            {
                completed.gameObject.SetActive(true);
                completedFirst = false;
                claimedFirst = true;

                pos = startPos;
                pos.y += height + elemHeight + completedSpace;
                movableCompleted.transform.localPosition = pos;

                height += elemHeight + elemHeight + completedSpace + completedSpace;
            }
            else if (completedFirst || claimedFirst)
            {
                // The claimed marker is placed the same way before the first claimed entry, and
                // both flags are cleared so it is inserted once.
                if (listElem.Claimed())
                {
                    claimed.gameObject.SetActive(true);
                    completedFirst = false;
                    claimedFirst = false;

                    pos = startPos;
                    pos.y += height + elemHeight + completedSpace;
                    movableClaimed.transform.localPosition = pos;

                    height += elemHeight + elemHeight + completedSpace + completedSpace;
                }
            }

            pos = startPos;
            pos.y += height;
            listElem.transform.localPosition = pos;
            height += elemHeight;

            // Scale is reset to one on each refresh.
            listElem.transform.localScale = Vector3.one;
        }

        if (scrollArea)
        {
            scrollArea.ContentLength = existsCompleted ? (existsClaimed ? contentLengthCompletedAndClaimed : contentLengthCompleted) : contentLength;
        }

        // The exclamation mark stays shown while the manager reports any unclaimed achievement.
        if (AchievementsManager.Instance.GetNumberOfUnclaimed() > 0)
        {
            MapMenuManager.Instance.achievementsExclamationMark.SetBuildingState(true);
        }
        else
        {
            MapMenuManager.Instance.achievementsExclamationMark.SetBuildingState(false);
        }

        // Lets the deactivator re-check which children are visible now that entries have moved.
        Deactivator.OnScroll();
    }
}
