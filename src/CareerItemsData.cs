/*
 * Serializable set of career purchases and counters; money starts at 980.
 */
using UnityEngine;

[System.Serializable]
public class CareerItemsData
{
    public bool ExtraSlot;

    public bool ExtraPeople;

    private safeFloat m_Money = 980;

    public safeFloat Money
    {
        // Money reads as 0 whenever m_Money fails its integrity check, and the setter stores the
        // value as given.
        get
        {
            if (m_Money.IntegrityCheck())
                return m_Money;
            else
                return 0f;
        }
        set
        {
            m_Money = value;
        }
    }

    public safeInt Smoke = 0;

    public safeInt Electric = 0;

    public safeInt NitroPowerX2 = 0;

    public safeInt NitroCapacityX2 = 0;

    public safeInt MoreTime = 0;

    public safeInt ExtraHealth = 0;

    public safeInt Damage = 0;

    public safeInt Mikh = 0;
}
