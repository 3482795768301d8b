using UnityEngine;

public class AnchorModifier : MonoBehaviour
{
    /// <summary>
    /// Sets the anchors of the given RectTransform to the provided values without moving the RectTransform.
    /// </summary>
    /// <param name="rt">The RectTransform to modify.</param>
    /// <param name="minAnchor">The new minimum anchor value.</param>
    /// <param name="maxAnchor">The new maximum anchor value.</param>
    public static void SetAnchorsWithoutMoving(RectTransform rt, Vector2 minAnchor, Vector2 maxAnchor)
    {
        Vector2 originalPosition = rt.position;
        Vector2 originalSize = rt.rect.size;
        // Requires a parent that has a RectTransform, because the parent's size scales the anchor
        // span.
        Vector2 parentSize = rt.parent.GetComponent<RectTransform>().rect.size;

        Vector2 anchoredPosition = rt.anchoredPosition;

        // Set the new anchors
        rt.anchorMin = minAnchor;
        rt.anchorMax = maxAnchor;
        
        // Create the new anchoredPosition, taking the aspect ratio into account
        Vector2 newAnchoredPosition = anchoredPosition;
        // Shifts by half the anchor span in parent units. For example, anchors x from 0 to 1 in an
        // 800-wide parent add 400 to x.
        newAnchoredPosition.x += (rt.anchorMax.x - rt.anchorMin.x) * parentSize.x / 2;
        newAnchoredPosition.y += (rt.anchorMax.y - rt.anchorMin.y) * parentSize.y / 2;
        // sizeDelta is the size minus the anchor span. For example, width 200 with span 1 in an
        // 800-wide parent gives sizeDelta.x = -600.
        rt.anchoredPosition = newAnchoredPosition;
        
        // Reset the size to the original value (sizeDelta is relative to the stretched anchors)
        rt.sizeDelta = originalSize - new Vector2((rt.anchorMax.x - rt.anchorMin.x) * parentSize.x, (rt.anchorMax.y - rt.anchorMin.y) * parentSize.y);

        // Ensure the position hasn't changed
        if (Vector2.Distance(originalPosition, rt.position) > 0.01f)
        {
            // If the rect still moved by more than 0.01, its world position is set back directly.
            rt.position = originalPosition;
        }
    }

    /// <summary>
    /// Stretches across the parent's full width while keeping the vertical anchors.
    /// </summary>
    public void ModifyAnchors()
    {
        // Find the current rectransform component
        RectTransform rt = GetComponent<RectTransform>();

        // Define the min and max anchors, changing only the Y values.
        Vector2 newMinAnchor = new Vector2(0, rt.anchorMin.y);
        Vector2 newMaxAnchor = new Vector2(1, rt.anchorMax.y);
        
        SetAnchorsWithoutMoving(rt, newMinAnchor, newMaxAnchor);
    }
}
