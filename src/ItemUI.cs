/*
 * Garage entry for one item type, with a price and an amount. Start finds the
 * CareerGarageUIManager and shows the price. A click passes this entry, its icon sprite name and
 * its text to the manager's AddItem.
 */
using UnityEngine;
[System.Serializable]
public class ItemUI : MonoBehaviour
{
    [System.Serializable]
    public enum Type
    {
        mikh,
        smoke,
        electric,
        nitroPowerX2,
        nitroCapacityX2,
        pauseTime,
        healthDozd,
        Damage,
        SosVenus,
        BlockRoad,
        SosCopter,
        SosMotor,
        nitroFillItem
    }
    public Type type;
    public int Price=5000;
  
    public UILabel Label;
    public UISprite Icon;
    public UILabel Text;
    public UILabel PriceLable;
    public BuyButton buyButton;
    CareerGarageUIManager Manager;
    /// <summary>
    /// Starts at 5, and the Amount setter redraws the label only when the value changes.
    /// </summary>
    int amount=5;
    public int Amount
    {
        get
        {
            return amount;
        }
        set
        {
            if (amount != value)
            {
                amount = value;
                UpdateUI();
            }
        }
    }
    void Start()
    {
        Manager = GameObject.FindObjectOfType<CareerGarageUIManager>();
        PriceLable.text=Price.ToString();
        UpdateUI();
    }

    void OnClick()
    {
        AddtoSlot();
    }
    public void AddtoSlot()
    {
        Manager.AddItem(this, Icon.spriteName, Text.text);
    }

    void UpdateUI()
    {
        Label.text = Amount.ToString();
    }
    void Buy()
    {
        Manager.Buy(this);
    }
}
