/*
 * Extension that returns a widget's bounds relative to RelativeTransform, grown to take in its
 * descendant widgets.
 */
using UnityEngine;

public static class UIHelpers
{
    public static Bounds GetWholeBounds(this UIWidget widget , Transform RelativeTransform)
    {
        Bounds baseBound = widget.CalculateBounds(RelativeTransform);

        Vector3 max = baseBound.max;
        Vector3 min = baseBound.min;

        for (int i = 0; i < widget.transform.childCount; i++)
        {
            Transform child = widget.transform.GetChild(i);
            var childWidget = child.GetComponent<UIWidget>();

            if (childWidget)
            {
                // Recurses only through children that carry a UIWidget, so widgets below a child
                // without one are not included.
                var childBounds = GetWholeBounds(childWidget, RelativeTransform);

                max = Vector3.Max(max, childBounds.max);
                min = Vector3.Min(min, childBounds.min);
            }
        }

        baseBound.SetMinMax(min, max);

        return baseBound;
    }
}
