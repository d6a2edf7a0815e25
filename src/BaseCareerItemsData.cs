/*
 * Abstract save data for career items. It holds money and two unlock flags, and subclasses supply
 * per-type item counts through an indexer keyed by item type.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class BaseCareerItemsData
{
    safeFloat m_Money = 980;

    public safeFloat Money
    {
        get
        {
            // If the stored value fails IntegrityCheck, the getter returns 0 instead of the stored
            // amount.
            if (m_Money.IntegrityCheck())
                return m_Money;
            return 0f;
        }
        set
        {
            m_Money = value;
        }
    }

    public bool ExtraPeople = false;
    
    public bool ExtraSlot = false;

    public abstract safeInt this[ItemUI.Type type]
    {
        get;
        set;
    }

}
