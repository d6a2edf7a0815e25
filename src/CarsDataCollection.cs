using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The classic cars, set in the garage scene. Each car's user data is saved in "ClassicCars.data"
/// under the car's key (its StoreID, else its prefab name) and read back on first use of Instance.
/// The data is saved when the object is disabled or destroyed (the garage is left) and when a
/// store purchase or a given car makes a car owned.
/// </summary>
public class CarsDataCollection : MonoBehaviour, IEzSaver
{
    const string FileName = "ClassicCars.data";

    public static ZenvoTor.Region Region = ZenvoTor.Region.Iran;

    public CarData[] CarsData;
    public int userSelectedIndex;
    // Set and saved by ClassicGarageTutorial on the first visit.
    [HideInInspector]
    public bool isVisited;

    static CarsDataCollection m_Instance;

    public static CarsDataCollection Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<CarsDataCollection>();
                if (m_Instance != null)
                {
                    m_Instance.Load();
                }
            }
            return m_Instance;
        }
    }

    public class SaveData
    {
        public bool Visited;
        public Dictionary<string, UserCarData> Cars = new Dictionary<string, UserCarData>();
    }

    static string Key(CarData car)
    {
        return string.IsNullOrEmpty(car.StoreID) ? car.MainObjectPrefab.name : car.StoreID;
    }

    void Load()
    {
        SaveData saved = this.ReadFromFile<SaveData>(FileName);
        isVisited = saved.Visited;
        foreach (CarData car in CarsData)
        {
            UserCarData user;
            if (saved.Cars.TryGetValue(Key(car), out user))
            {
                car.userCarData = user;
            }
            if (car.PayType == CarData.PriceType.RealMoney)
            {
                ShopPrices.Get("Classic", "CarPack", car.MainObjectPrefab.name, car.Price, car.StoreID);
            }
        }
        // The garage never offers the first car for sale, so it is always owned.
        CarsData[0].userCarData.IsUserBought = true;
        SaveToFile();
    }

    public void SaveToFile()
    {
        SaveData data = new SaveData();
        data.Visited = isVisited;
        foreach (CarData car in CarsData)
        {
            data.Cars[Key(car)] = car.userCarData;
        }
        this.WriteToFile<SaveData>(data, FileName, false);
    }

    void OnDisable()
    {
        if (m_Instance == this)
        {
            SaveToFile();
        }
    }

    /// <summary>
    /// Marks the car bought with this store item as owned. Without a collection in the scene
    /// (the shop opened over another level) the save file is changed directly.
    /// </summary>
    public static void BuyWithStoreID(string storeID)
    {
        if (Instance == null)
        {
            SaveData data = EzSaverExtension.ReadFromFile<SaveData>(null, FileName);
            if (!data.Cars.ContainsKey(storeID))
            {
                data.Cars[storeID] = new UserCarData();
            }
            data.Cars[storeID].IsUserBought = true;
            EzSaverExtension.WriteToFile<SaveData>(null, data, FileName, false);
            return;
        }

        foreach (CarData car in Instance.CarsData)
        {
            if (car.StoreID == storeID)
            {
                car.userCarData.IsUserBought = true;
            }
        }
        Instance.SaveToFile();
        ClassicGarageMenu garage = FindObjectOfType<ClassicGarageMenu>();
        if (garage != null)
        {
            garage.UpdateUI();
        }
    }

    /// <summary>
    /// Whether the car bought with this store item is owned, read from the save when no
    /// collection is in the scene.
    /// </summary>
    public static bool IsBoughtWithStoreID(string storeID)
    {
        if (Instance == null)
        {
            UserCarData user;
            return EzSaverExtension.ReadFromFile<SaveData>(null, FileName).Cars.TryGetValue(storeID, out user) && user.IsUserBought;
        }
        foreach (CarData car in Instance.CarsData)
        {
            if (car.StoreID == storeID)
            {
                return car.userCarData.IsUserBought;
            }
        }
        return false;
    }

    /// <summary>
    /// Selects the car with this prefab name and gives it to the player (the rating reward).
    /// </summary>
    public void selectCarByName(string name)
    {
        for (int i = 0; i < CarsData.Length; i++)
        {
            if (CarsData[i].MainObjectPrefab.name == name)
            {
                userSelectedIndex = i;
                CarsData[i].userCarData.IsUserBought = true;
                SaveToFile();
            }
        }
    }

    public bool IsNextCarAvailable()
    {
        return userSelectedIndex < CarsData.Length - 1;
    }

    public bool IsPreviousCarAvailable()
    {
        return userSelectedIndex > 0;
    }

    public bool SelectNextCar()
    {
        if (!IsNextCarAvailable())
        {
            return false;
        }
        userSelectedIndex++;
        return true;
    }

    public bool SelectPreviousCar()
    {
        if (!IsPreviousCarAvailable())
        {
            return false;
        }
        userSelectedIndex--;
        return true;
    }
}
