using UnityEngine;

public class NGUIScreenSize {

    
    /// <summary>
    /// Screen size in NGUI units, scaled to activeHeight. With activeHeight 540 on a 1920x1080
    /// screen this gives 960x540.
    /// </summary>
    public static NGUIDisplaySize GetSize(UIRoot Root)
    {
        var scale = (float)Root.activeHeight / (float)Screen.height;
        return new NGUIDisplaySize()
        {
            width = Mathf.CeilToInt(Screen.width * scale),
            height = Mathf.CeilToInt(Screen.height * scale)
        };
    }

    /// <summary>
    /// Maps screen pixels to UIRoot coordinates centred on 0, and depth is dropped. size.width/2 is
    /// integer division, so a width of 961 maps to ±480.
    /// </summary>
    public static Vector3 WorldToScreenPoint(UIRoot Root,Camera Cam,Vector3 WorldPoint)
    {
        var size = GetSize(Root);
        var screenPoint = Cam.WorldToScreenPoint(WorldPoint);
        Vector3 result;
        result.x = MathHelper.ToNewRange(screenPoint.x, 0, Screen.width,-size.width/2,size.width/2);
        result.y = MathHelper.ToNewRange(screenPoint.y, 0, Screen.height, -size.height / 2, size.height / 2);
        result.z = 0;

        return result;
    }
}
