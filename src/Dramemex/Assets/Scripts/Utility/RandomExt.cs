using UnityEngine;

public static class RandomExt
{
    static System.Random random = new System.Random();

    // int version: max is exclusive unless maxInclusive
    public static int Range(int min, int max, bool maxInclusive = false)
    {
        long upper = (long)max + (maxInclusive ? 1 : 0);
        if (upper <= min)
        {
            return min;
        }
        return (int)(min + (long)(random.NextDouble() * (upper - min)));
    }

    // float version: max is inclusive
    public static float Range(float min, float max)
    {
        return min + (float)random.NextDouble() * (max - min);
    }
}
