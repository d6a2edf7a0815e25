/*
 * Connects the in-game item buttons to the Items list by index. Init shows button i for item i,
 * sets its icon, initializes any item that is Iinitializable and binds a click action. Each click
 * runs DoTasks and, on success, lowers the stored count for that item type through the data
 * indexer. It then refreshes every button and writes the data file for the current career mode.
 * UIController.Items must have at least as many entries as Items.
 */
using UnityEngine;
using System;

public class CareerItemsInGameManager : MonoBehaviour, IEzSaver
{
    
    public BaseCareerItemsData data;

    public System.Collections.Generic.List<CareerItemBase> Items = new System.Collections.Generic.List<CareerItemBase>();

    private InGameUIController UIController;

    public void Init()
    {
        // The smoke flag is static and outlives scenes, so it is cleared here before any item can
        // be used.
        CareerSmokeItem.IsInUse = false;

        UIController = FindObjectOfType<InGameUIController>();
        for (int i = 0; i < Items.Count; i++)
        {
            UIController.Items[i].gameObject.SetActive(true);
            UIController.Items[i].ChangeSprite(Items[i].IconSpriteName);

            if(Items[i] is Iinitializable)
            {
                (Items[i] as Iinitializable).Init();
            }

            // Copying i into index gives each closure its own value. Capturing i directly would
            // make every button act on the value left after the loop.
            int index = i;
            UIController.Items[i].action = () =>
            {
                if (Items[index].DoTasks()) { UpdateData(Items[index].GetItemType()); }
                UpdateUI();
                SaveData();
            };
        }

        UpdateUI();
    }

    void UpdateUI()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            UIController.Items[i].SetCount(Items[i].Amount);
            // Items at zero or below are dimmed to 0.35 alpha and their button is disabled.
            if (Items[i].Amount <= 0)
            {
                UIController.Items[i].SetAlpha(0.35f);
                UIController.Items[i].GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    #region SaveLoad

       void LoadData()
    {
        // Police mode uses CopItemsData in its own file and every other mode uses WantedItemsData.
        // SaveData applies the same split.
        if (GameManager.Instance.careerGameMode == CareerGameMode.police)
        {
            string CopPath = "CopCareerData.data";
            data = this.ReadFromFile<CopItemsData>(CopPath);

        }

        else{
            string WantedPath = "WantedCareerData.data";
            data = this.ReadFromFile<WantedItemsData>(WantedPath);
        }
    }

    void SaveData()
    {
        if (GameManager.Instance.careerGameMode == CareerGameMode.police)
        {
            string CopPath = "CopCareerData.data";
            // This cast must match the type of data for the current mode; data of the other type
            // throws InvalidCastException.
            this.WriteToFile((CopItemsData)data, CopPath, false);

        }

        else{
            string WantedPath = "WantedCareerData.data";
            this.WriteToFile((WantedItemsData)data, WantedPath, false);
        }
    }
    void UpdateData(ItemUI.Type type)
    {
        // The decrement reads the safeInt for the type and writes it back. With CopItemsData, a
        // missing key is first added as 0.
        data[type]--;
    }

    #endregion
}
