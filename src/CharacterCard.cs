/*
 * Card offering one character for a seat. Buy pays through the garage manager for the seat already
 * selected. BuyFree first finds the seat whose Card is this card and skips the charge. On success
 * the buy button hides and the garage returns to the car view.
 */
using System;
using UnityEngine;

public class CharacterCard : MonoBehaviour
{
    public int Price = 5000;
    [HideInInspector]
    public DynamicGameObject CharacterPrefab;

    public string PlaceName = "Character RR";
    public UILabel PriceLabel;
    public GameObject BuyObj;
    bool bought = false;

    CareerGarageUIManager Manager;
    // Use this for initialization
    void Start()
    {
        Manager = CareerGarageUIManager.GetMenager();
        UpdateUI();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void Buy()
    {
        if (Manager.BuyCharacter(this))
        {
            bought = true;
            UpdateUI();
            Manager.SetState(CareerGarageUIManager.State.ShowCar);
        }
    }
    /// <summary>
    /// Manager may still be null if this runs before Start, so it is looked up here when missing.
    /// </summary>
    public void BuyFree()
    {
        if (Manager == null)
        {
            Manager = CareerGarageUIManager.GetMenager();
        }
        var slot = Array.Find(Manager.charSlots, p => p.Card == this);
        Manager.SelectedCharacterSlot = slot;
        if (Manager.BuyCharacter(this,true))
        {
            bought = true;
            UpdateUI();
            Manager.SetState(CareerGarageUIManager.State.ShowCar);
        }
    }


    void UpdateUI()
    {
        PriceLabel.text = Price.ToString();
        if (bought)
        {
            BuyObj.SetActive(false);
        }
        else
        {
            BuyObj.SetActive(true);
        }
    }
}
