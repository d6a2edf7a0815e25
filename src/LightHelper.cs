using UnityEngine;
using System;

public static class LightHelper
{
    /// <summary>
    /// A spot light gets a cube whose side equals range, a point light one whose side is twice the
    /// range. Directional lights throw.
    /// </summary>
    public static Bounds GetBounds(this Light light)
    {
        if (light.type == LightType.Spot)
        {
            return new Bounds(light.transform.position, light.range * Vector3.one);
        }
        else if (light.type == LightType.Point)
        {
            return new Bounds(light.transform.position, light.range * 2 * Vector3.one);
        }
        else throw new NotImplementedException("Bound for directional light is not implemented");
    }
}
