using UnityEngine;

[System.Serializable]
public class CareerItemsData
{
    public bool ExtraSlot;

    public bool ExtraPeople;

    /// <summary>
    /// Money is held as safeFloat and starts at 980.
    /// </summary>
    private safeFloat m_Money = (safeFloat)980;

    public safeFloat Money
    {
        get
        {
            // If the integrity check fails, Money reads as 0 instead of the stored value.
            if (m_Money.IntegrityCheck())
                return m_Money;
            else
                return (safeFloat)0;
        }
        set
        {
            m_Money = value;
        }
    }

    public safeInt Smoke = (safeInt)0;

    public safeInt Electric = (safeInt)0;

    public safeInt NitroPowerX2 = (safeInt)0;

    public safeInt NitroCapacityX2 = (safeInt)0;

    public safeInt MoreTime = (safeInt)0;

    public safeInt ExtraHealth = (safeInt)0;

    public safeInt Damage = (safeInt)0;

    public safeInt Mikh = (safeInt)0;
}
