/// <summary>
/// Knockout XP rule: level 1 takes 100 XP to pass and each level 100 more than the one before, so
/// 0-99 XP is level 1, 100-299 level 2, 300-599 level 3.
/// </summary>
public static class KnockoutLevelCalculator
{
    public static float GetMaxXpOfLevel(float level)
    {
        return 100 * level;
    }

    public static float GetCurrentLevel(float totalXp)
    {
        float xp;
        return Split(totalXp, out xp);
    }

    /// <summary>
    /// XP gained within the current level.
    /// </summary>
    public static float GetCurrentXp(float totalXp)
    {
        float xp;
        Split(totalXp, out xp);
        return xp;
    }

    static float Split(float totalXp, out float xp)
    {
        float level = 1;
        xp = totalXp;
        while (xp >= GetMaxXpOfLevel(level))
        {
            xp -= GetMaxXpOfLevel(level);
            level++;
        }
        return level;
    }
}
