/// <summary>Experience rules: ExpToLevel(level) is what it takes to reach level from the one below, AllExpToLevel(level) the total from level 1.</summary>
public static class Constants
{
    public static float ExpToLevel(int level)
    {
        if (level <= 1) return 0;
        return 400 + 100 * (level - 2) * (level - 1) / 2f + 200 * (level - 2);
    }

    public static float AllExpToLevel(int level)
    {
        float result = 0;
        for (int i = 2; i <= level; i++) result += ExpToLevel(i);
        return result;
    }
}
