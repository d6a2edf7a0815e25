namespace ZenvoTor
{
    /// <summary>
    /// The game's market region: International hides Iranian logos and uses other ad providers.
    /// </summary>
    public enum Region
    {
        International,
        Iran
    }
}
