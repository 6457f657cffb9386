/*
 * While Active, logs the scroll value every frame and snaps this object's world position to the
 * origin when the value is below leftBorder, or to (1, 1, 1) when it is above rightBorder. Between
 * the borders the position is left unchanged.
 */
using UnityEngine;

public class ScrollableListItemAnchor : MonoBehaviour
{

    public bool Active = false;
    public tk2dUIScrollableArea scrollableArea;

    public float leftBorder = 0.2f;
    public float rightBorder = 0.6f;
	// Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!Active)
        {
            return;
        }
        Debug.Log("scrollabelAreaValue" + scrollableArea.Value);

        // The two checks are independent. If leftBorder were set above rightBorder, both could
        // fire and the second would win.
        if (scrollableArea.Value < leftBorder)
        {
            transform.position = Vector3.zero;
        }

        if (scrollableArea.Value > rightBorder)
        {
            transform.position = Vector3.one;
        }
    }
}
