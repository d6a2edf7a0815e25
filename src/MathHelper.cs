/*
 * Stateless helpers for colour packing and averaging, range mapping, time text, XZ-plane geometry,
 * curve inversion and rotation. The XZ intersection builds on the perp product overloads, and
 * image averaging reuses the colour average.
 */
using UnityEngine;
using System.Text;

public static class MathHelper
{
    /// <summary>
    /// Reads 0xRRGGBB from the low 24 bits, and higher bits are ignored. Example: 16711680 gives r
    /// 255, g 0, b 0, which is red with alpha 1.
    /// </summary>
    public static Color IntToColor(int value)
    {
        int r = (value >> 16) & 255;
        int g = (value >> 8) & 255;
        int b = (value & 255);

        return new Color((float)r / 255, (float)g / 255, (float)b / 255);
    }
    public static int ColorToInt(Color color)
    {
        // Inverse of IntToColor: channels are scaled to 0..255 and rounded, and alpha is dropped.
        int r = Mathf.RoundToInt(color.r * 255);
        int g = Mathf.RoundToInt(color.g * 255);
        int b = Mathf.RoundToInt(color.b * 255);

        return (r << 16) + (g << 8) + (b);
    }

    public static Color GetAvgColor(Texture2D img, params Color[] colors)
    {
        // Byte channels are summed over every pixel, divided by the pixel count, and turned into a
        // 0..1 Color with alpha 0.
        var pixels = img.GetPixels32();

        int length = pixels.Length;

        float r = 0;
        float g = 0;
        float b = 0;

        do
        {
            length--;

            r += pixels[length].r;
            g += pixels[length].g;
            b += pixels[length].b;

        } while (length > 0);

        length = pixels.Length;

        Color imageAvg = new Color32((byte)(r / length), (byte)(g / length), (byte)(b / length), 0);

        // When extra colours are given, the result lies halfway between the image average and
        // their average.
        if (colors.Length > 0)
        {
            Color colorsAvg = GetColorsAvg(colors);
            return (imageAvg + colorsAvg) * .5f;
        }

        return imageAvg;
    }

    public static Color GetColorsAvg(params Color[] colors)
    {
        int length = colors.Length;

        float r = 0;
        float g = 0;
        float b = 0;

        do
        {
            length--;

            r += colors[length].r;
            g += colors[length].g;
            b += colors[length].b;

        } while (length > 0);

        length = colors.Length;

        return new Color(r / length, g / length, b / length, 0);
    }

    public static float ToNewRange(float OldValue, float OldMin, float OldMax, float NewMin, float NewMax)
    {
        // Linear map, and OldMin and OldMax must differ. Example: 5 from 0..10 into -100..100
        // gives 5*200/10-100 = 0.
        return (OldValue - OldMin) * (NewMax - NewMin) / (OldMax - OldMin) + NewMin;
    }

    public static string FormattedTime(float seconds)
    {
        StringBuilder str = new StringBuilder();

        // The cast binds to seconds before the division, so 125.7 gives minutes 2, then 5.7
        // floored to 5, and the text "02:05".
        int minutes = (int)seconds / 60;
        seconds %= 60;
        seconds = Mathf.Floor(seconds);

        if (minutes < 10)
        {
            str.Append("0" + minutes.ToString());
        }
        else
        {
            str.Append(minutes.ToString());
        }

        str.Append(":");

        if (seconds < 10f)
        {
            str.Append("0" + seconds.ToString());
        }
        else
        {
            str.Append(seconds.ToString());
        }

        return str.ToString();
    }

    public static float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        // Example: fwd (0,0,1), targetDir (1,0,0) and up (0,1,0) give cross (0,1,0), so 1.
        // Parallel vectors give 0.
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);

        if (dir > 0f)
        {
            return 1.0f;
        }
        else if (dir < 0f)
        {
            return -1.0f;
        }
        else
        {
            return 0.0f;
        }
    }

    public static float AngleXZ(Vector3 from, Vector3 to)
    {
        // Degrees in -180..180 of the XZ vector from to towards from. From (0,0,1) with to at the
        // origin gives 90.
        return Mathf.Atan2(from.z - to.z, from.x - to.x) * 180 / Mathf.PI;
    }


    public static float PerpProductXZ(Vector3 v1, Vector3 v2)
    {
        return PerpProduct(v1.x, v1.z, v2.x, v2.z);
    }

    public static float PerpProduct(Vector2 v1, Vector2 v2)
    {
        return PerpProduct(v1.x, v1.y, v2.x, v2.y);
    }

    public static float PerpProduct(float v1_x, float v1_y,
                   float v2_x, float v2_y)
    {
        // 2D cross product: (1,0) and (0,1) give 1, and swapping them gives -1.
        return v1_x * v2_y - v1_y * v2_x;
    }


    public static Vector3 IntersectionPointXZ(Vector3 v1Pos, Vector3 v1Dir,
                                Vector3 v2Pos, Vector3 v2Dir)
    {
        Vector3 offset;
        offset.x = v2Pos.x - v1Pos.x;
        offset.z = v2Pos.z - v1Pos.z;
        offset.y = 0f;

        // Solves v1Pos + t*v1Dir = v2Pos + s*v2Dir in XZ, and the directions must not be parallel.
        // Example: origin along (1,0,0) and (2,0,-1) along (0,0,1) give a 2, b 1, t 2, point
        // (2,0,0).
        var a = PerpProductXZ(offset, v2Dir);
        var b = PerpProductXZ(v1Dir, v2Dir);

        var t = a / b;
        Vector3 result;
        result.x = v1Pos.x + v1Dir.x * t;
        result.z = v1Pos.z + v1Dir.z * t;
        result.y = 0f;
        return result;

    }


    public static float LerpOverThanRange(float v0, float v1, float t)
    {
        // t is not clamped, so 0, 10 and t 2 give 20.
        return (1 - t) * v0 + t * v1;
    }

    public static float CurveBinarySearchForTime(AnimationCurve curve, float expectedValue,int iterationCount,float maxDistanceFromExpectedValue,float CurveMultipler = 1)
    {
        float mid;

        float high = 1;
        float low = 0;

        float value;
        float maxValue = expectedValue + Mathf.Abs(maxDistanceFromExpectedValue);
        float minValue = expectedValue - Mathf.Abs(maxDistanceFromExpectedValue);

        // Halves 0..1 and relies on the scaled curve rising over that span. For a linear 0..1
        // curve, target 0.3 and tolerance 0.02, the mids are 0.5, 0.25, 0.375, then 0.3125, which
        // is returned.
        do
        {
            mid = (high + low) *.5f;
            value = (curve.Evaluate(mid) * CurveMultipler);
            if (value <= maxValue && value >= minValue) return mid;
            if (value < expectedValue)
            {
                low = mid;
            }
            else if (value > expectedValue)
            {
                high = mid;
            }
            iterationCount--;
        } while (iterationCount != 0);
        Debug.LogError("Can not find Value closect is: " + value);

        return float.NaN;
    }
    public static float MaxValue(params float[] values)
    {
        // Picks the largest absolute value and keeps its sign, and ties keep the earlier value.
        // Example: 3, -5, 4 gives -5.
        float largest = values[0];
        if (values.Length > 1)
        {
            for (int i = 1; i < values.Length; i++)
            {
                if (Mathf.Abs(largest) < Mathf.Abs(values[i])) largest = values[i];
            }
        }
        return largest;
    }

    public static void RotateInOtherSpace(this Transform target, float x, float y, float z, Transform space)
    {
        Vector3 up = space.TransformVector(Vector3.up);
        Vector3 right = space.TransformVector(Vector3.right);
        Vector3 forward = space.TransformVector(Vector3.forward);
        // Left-multiplying applies y about space's up first, then x, then z, on top of the current
        // world rotation.
        target.rotation = Quaternion.AngleAxis(z, forward) * Quaternion.AngleAxis(x, right) * Quaternion.AngleAxis(y, up) * target.rotation;
    }

    public static Vector3 AbsVector(Vector3 vector3)
    {
        vector3.x = Mathf.Abs(vector3.x);
        vector3.y = Mathf.Abs(vector3.y);
        vector3.z = Mathf.Abs(vector3.z);
        return vector3;
    }

}
