/*
 * Shows a scroll arrow at full opacity until the list nears its end, then fades it out, and hides
 * it while the area has no scrollable content. It writes the color only when the scroll value
 * changes.
 */
using UnityEngine;

public class ScrollArrowController : MonoBehaviour
{
    public tk2dUIScrollableArea ScrollableArea;
    public tk2dSprite ArrowSprite;
    
    /// <summary>
    /// Caches the last value applied; -1 marks the hidden no-content state so alpha is not
    /// rewritten every frame.
    /// </summary>
    private float LastScrollValue;
    
    void Start()
    {
    }

    private void SetAlpha(float alphaValue) 
    {
        Color color = ArrowSprite.color;
        color.a = alphaValue;
        ArrowSprite.color = color;
    }

    void Update()
    {
        // A content length of zero or less means nothing to scroll, so the arrow is hidden once
        // and kept hidden.
        if (ScrollableArea.ContentLength <= 0.0f)
        {
            if (LastScrollValue != -1.0f)
            {
                SetAlpha(0.0f);
                LastScrollValue = -1.0f;
            }
        }
        else if (LastScrollValue != ScrollableArea.Value)
        {
            LastScrollValue = ScrollableArea.Value;
            if (LastScrollValue < 0.8f)
            {
                SetAlpha(1.0f);
            }
            else
            {
                // The fade maps values from 0.8 to 1.0 onto alpha 1 to 0: 0.8 gives 1.0, 0.9 gives
                // 0.5 and 1.0 gives 0.
                SetAlpha((1.0f - LastScrollValue) * 5.0f);
            }
        }
    }
}
