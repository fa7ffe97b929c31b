public static class MathUtils
{
    /// <summary>
    /// Result lies in [0, b) for positive b, e.g. Mod(-1, 3) is 2, whereas -1 % 3 is -1.
    /// </summary>
    public static int Mod(int a, int b)
    {
        return ((a % b) + b) % b;
    }

    public static float Mod(float a, float b)
    {
        return ((a % b) + b) % b;
    }

    /// <summary>
    /// My game engine is broken, since it can't calculate euler angles correctly, so I had to do this function, where
    ///any angles that are really close to zero, I set to zero. Take THAT, Unity</summary>
    public static float FixEulerAngle(float myBrokenGameEnginesBrokenEulerAngle)
    {
        // Values within 0.001 of zero snap to exactly 0.
        if (UnityEngine.Mathf.Abs(myBrokenGameEnginesBrokenEulerAngle) < 0.001f)
        {
            myBrokenGameEnginesBrokenEulerAngle = 0.0f;
        }
        return myBrokenGameEnginesBrokenEulerAngle;
    }

    /// <summary>
    /// Adds 360 until non-negative, e.g. -400 becomes 320. Values of 0 or above, including those
    /// over 360, are returned unchanged.
    /// </summary>
    public static float AnglePositifier(float negative)
    {
        if (negative < 0)
        {
            negative += 360;
            negative = AnglePositifier(negative);
        }
        return negative;
    }
}
