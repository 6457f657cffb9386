/*
 * Shows only the children of a scroll area's content container that lie in a vertical band, hiding
 * the rest. A child's position is its local y plus the container's local y, and it counts as
 * visible only when strictly between bottomLimit and topLimit. OnScroll just sets each child's
 * active state. The training and swap variants change only children whose state flips, set a flag
 * on the child's details controller and return how many controllers they flagged. Awake and Start
 * both call OnScroll, so ScrollableArea must be assigned before the object wakes.
 */
using UnityEngine;
public class DeactivateInvisibleChildren : MonoBehaviour {
    public tk2dUIScrollableArea ScrollableArea;
    /// <summary>
    /// With both limits left at 0, no y can satisfy y &gt; 0 and y &lt; 0, so every child is
    /// hidden.
    /// </summary>
    public float topLimit = 0;
    public float bottomLimit = 0;

    void Start () {
        OnScroll();
    }

    void Awake () {
        OnScroll();
    }

    public void OnScroll()
	{
		foreach (Transform item in ScrollableArea.contentContainer.transform) {
			// For example, container y 120 and item y -100 give 20, which is visible for limits
			// -50 and 50; a y exactly equal to a limit counts as outside.
			float y = ScrollableArea.contentContainer.transform.localPosition.y + item.localPosition.y;
			if ((y > bottomLimit) && (y < topLimit))
			{
				item.gameObject.SetActive(true);
			}
			else
			{
                item.gameObject.SetActive(false);
            }
		}
	}

    public int OnScrollTrainingGround()
    {
        int count = 0;
        foreach (Transform item in ScrollableArea.contentContainer.transform)
        {
            float y = ScrollableArea.contentContainer.transform.localPosition.y + item.localPosition.y;
            if ((y > bottomLimit) && (y < topLimit))
            {
                // Children without the controller are still toggled but add nothing to the
                // returned count.
                if (!item.gameObject.activeSelf)
                {
                    var aux = item.GetComponent<TrainingPlayerDetailsUIController>();
                    if (aux != null)
                    {
                        aux.justEnabled = true;
                        count++;
                    }
                    item.gameObject.SetActive(true);
                }
            }
            else
            {
                if (item.gameObject.activeSelf)
                {
                    var aux = item.GetComponent<TrainingPlayerDetailsUIController>();
                    if (aux != null)
                    {
                        aux.justDisabled = true;
                        count++;
                    }
                    item.gameObject.SetActive(false);
                }

            }
        }
        return count;
    }

    /// <summary>
    /// Changes no active state; counts controllers whose flag for their current band was not
    /// already set, and never clears either flag.
    /// </summary>
    public int OnFuseAnimationTrainingGround()
    {
        int count = 0;
        foreach (Transform item in ScrollableArea.contentContainer.transform)
        {
            float y = ScrollableArea.contentContainer.transform.localPosition.y + item.localPosition.y;
            if ((y > bottomLimit) && (y < topLimit))
            {
                // cuando debe estar activado
                var aux = item.GetComponent<TrainingPlayerDetailsUIController>();
                if (aux != null && !aux.justEnabled)
                {
                    aux.justEnabled = true;
                    count++;
                }
            }
            else
            {             
                var aux = item.GetComponent<TrainingPlayerDetailsUIController>();
                if (aux != null && !aux.justDisabled)
                {
                    aux.justDisabled = true;
                    count++;
                }               
            }
        }
        return count;
    }

    /// <summary>
    /// Same logic as OnScrollTrainingGround, applied to SwapPlayerDetailsUIController instead.
    /// </summary>
    public int OnScrollSwapPlayers()
    {
        int count = 0;
        foreach (Transform item in ScrollableArea.contentContainer.transform)
        {
            float y = ScrollableArea.contentContainer.transform.localPosition.y + item.localPosition.y;
            if ((y > bottomLimit) && (y < topLimit))
            {
                if (!item.gameObject.activeSelf)
                {
                    var aux = item.GetComponent<SwapPlayerDetailsUIController>();
                    if (aux != null)
                    {
                        aux.justEnabled = true;
                        count++;
                    }
                    item.gameObject.SetActive(true);
                }
            }
            else
            {
                if (item.gameObject.activeSelf)
                {
                    var aux = item.GetComponent<SwapPlayerDetailsUIController>();
                    if (aux != null)
                    {
                        aux.justDisabled = true;
                        count++;
                    }
                    item.gameObject.SetActive(false);
                }
                
            }
        }
        return count;
    }
}
