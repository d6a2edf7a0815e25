using UnityEngine;

public class NGUIScreenSize {

    
    /// <summary>
    /// Screen size in NGUI units, scaled to activeHeight. With activeHeight 540 on a 1920x1080
    /// screen this gives 960x540.
    /// </summary>
    public static NGUIDisplaySize GetSize(UIRoot Root)
    {
        var NewRes = (float)Root.activeHeight / (float)Screen.height;
        return new NGUIDisplaySize()
        {
            width = Mathf.CeilToInt(Screen.width * NewRes),
            height = Mathf.CeilToInt(Screen.height * NewRes)
        };
    }

    /// <summary>
    /// Maps screen pixels to UIRoot coordinates centred on 0, and depth is dropped. Size.width/2 is
    /// integer division, so a width of 961 maps to ±480.
    /// </summary>
    public static Vector3 WorldToScreenPoint(UIRoot Root,Camera Cam,Vector3 WorldPoint)
    {
        var Size = GetSize(Root);
        var NewWorld = Cam.WorldToScreenPoint(WorldPoint);
        Vector3 Result;
        Result.x = MathHelper.ToNewRange(NewWorld.x, 0, Screen.width,-Size.width/2,Size.width/2);
        Result.y = MathHelper.ToNewRange(NewWorld.y, 0, Screen.height, -Size.height / 2, Size.height / 2);
        Result.z = 0;

        return Result;
    }
}
