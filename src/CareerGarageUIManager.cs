/*
 * Runs the career garage screen. On Start it loads the saved career data for the current mode and
 * restores item stock. It locks the extra slots not yet bought, hides seats the mission's car
 * lacks, builds the player car and shows the car view. Item slots, seat slots and cards call back
 * into it to stack items, buy with in-game money, seat characters and switch between the car,
 * items and people views. The shared data object holds money and per-type counts, and it is
 * written to disk after each purchase or market unlock. CheckWarnings and AddItemsToCar read the
 * slots to check the mission's recommendations and to copy the chosen items onto the car.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public class CareerGarageUIManager : MonoBehaviour, IEzSaver
{
    /// <summary>
    /// Cap on how many units of one item type a single slot can stack: AddItem accepts while Filled
    /// is 0 to 4 and shows the MaxSlot pop-up at 5.
    /// </summary>
    const int MaxPerSlot = 5;

    /// <summary>
    /// Slots for chosen items. The last one is the extra slot: Start locks it unless data.ExtraSlot
    /// is set, and OnMarketBuy unlocks it.
    /// </summary>
    public ItemSlot[] itemSlots;
    public GameObject ItemsObj;
    public GameObject CharactersObj;
    /// <summary>
    /// Seat slot that stays locked until the extra-people purchase is recorded in data.
    /// </summary>
    public CharacterSlot LastCharSlot;

    //FOR internal use only
    [HideInInspector]
    public ItemSlot SelectedItem;
    [HideInInspector]
    public CharacterSlot SelectedCharacterSlot;


    /// <summary>
    /// Career save for the current mode, loaded in Start; its runtime class must match the cast
    /// SaveData uses for the mode.
    /// </summary>
    public BaseCareerItemsData data;
    public UILabel MoneyLabel;

    public PopUp MaxSlot;
    public PopUp NotEnoughMoney;
    public PopUp BoughtPopUp;
    public PopUp CharacterWarningPopUp;
    public PopUp ItemsWarningPopUp;
    public PopUp SlotFull;

    public UILabel CarBrandNameLabel;
    public UILabel CarModelNameLabel;
    public UISprite CarLogo;
    public GameObject UIroot;
    public GameObject CharactersSlotRoot;
    [HideInInspector]
    public CharacterSlot[] charSlots;

    /// <summary>
    /// Current view. It starts at ShowCar, the enum's first value, and within this class it changes
    /// only through SetState, so OnSwitchState always follows.
    /// </summary>
    State state;

    /// <summary>
    /// Cached ItemUI components whose Amount mirrors the stock counts in data.
    /// </summary>
    ItemUI[] items;

    CharacterCard[] CharacterCards;

    /// <summary>
    /// Uniform scale for the selected item slot in the items view; 1.1 gives a scale of (1.1, 1.1,
    /// 1.1).
    /// </summary>
    public float SelectScale = 1.1f;
    /// <summary>
    /// Set once a character is seated on the car; CheckWarnings reads it for the character
    /// recommendation.
    /// </summary>
    bool HoldingCharacter;

    /// <summary>
    /// Order matters. The scene lookups and LoadData must run before SetInitialValues and the lock
    /// checks read data, and HandleCharacterSlotsShowing needs the charSlots found at the top.
    /// </summary>
    void Start()
    {
        items = FindObjectsOfType<ItemUI>();
        CharacterCards = FindObjectsOfType<CharacterCard>();
        charSlots = FindObjectsOfType<CharacterSlot>();
        LoadData();
        SetInitialValues();
        if (!data.ExtraSlot)
        {
            itemSlots[itemSlots.Length - 1].Lock();
        }

        if (!data.ExtraPeople)
        {
            LastCharSlot.Locked = true;
        }
        HandleCharacterSlotsShowing();
        OnSwitchState();
        SetUpPlayerCar();
        SetSlotsState();

    }


    /// <summary>
    /// Rescales the item slots every frame so the highlight follows SelectedItem and the current
    /// view.
    /// </summary>
    void Update()
    {
        UpdateSelectedSlotScale();

    }
    /// <summary>
    /// Searches the scene on every call, so callers keep the result.
    /// </summary>
    public static CareerGarageUIManager GetMenager()
    {
        return FindObjectOfType<CareerGarageUIManager>();
    }
    public State GetState()
    {
        return state;
    }
    public void CombineMeshes()
    {
        var player = GameObject.FindWithTag("Player");
        MeshCombiner.ResolveGameObject(player);

    }

    /// <summary>
    /// Called when a market purchase of a slot completes. It records the unlock in data, unlocks
    /// the matching slot at once, saves, then shows the success pop-up.
    /// </summary>
    public void OnMarketBuy(ItemBuyWithMarket.Type type)
    {
        switch (type)
        {
            case ItemBuyWithMarket.Type.CharacterSlot:
                data.ExtraPeople = true;
                LastCharSlot.Locked = false;
                SaveData();
                break;

            case ItemBuyWithMarket.Type.ItemSlot:
                data.ExtraSlot = true;
                itemSlots[itemSlots.Length - 1].UnLock();
                SaveData();
                break;
        }
        ShowPopUp(PopUpType.BuySuccess);
    }
    /// <summary>
    /// Only the selected slot gets SelectScale, and only while the items view is shown; every other
    /// slot is reset to scale 1.
    /// </summary>
    public void UpdateSelectedSlotScale()
    {
        for (int i = 0; i < itemSlots.Length; i++)
        {
            if (itemSlots[i] == SelectedItem && state == State.ShowItems)
            {
                itemSlots[i].transform.localScale = Vector3.one * SelectScale;
            }
            else
            {
                itemSlots[i].transform.localScale = Vector3.one;
            }
        }
    }
    /// <summary>
    /// A request for the view already shown is ignored, so OnSwitchState runs only on a real
    /// change.
    /// </summary>
    public void SetState(State newState)
    {
        if (state != newState)
        {
            state = newState;
            OnSwitchState();
        }
    }


    /// <summary>
    /// Puts one unit of item into a slot and returns whether it was placed. A slot already holding
    /// this type takes precedence over the selection, so one type stacks in one slot. An occupied
    /// slot of another type shows SlotFull, and a slot at MaxPerSlot shows MaxSlot. Stock is used
    /// first: with Amount 2 no money is spent and Amount drops to 1. With Amount 0, Buy charges the
    /// price and raises Amount to 1, and the decrement below brings it back to 0.
    /// </summary>
    public bool AddItem(ItemUI item, string IconName = "", string Text = null)
    {
        //look for similar slots
        var slot = Array.Find(itemSlots, p => p.Filled > 0 && p.type == item.type);
        if (slot != null)
        {
            SelectedItem = slot;
        }
        UpdateSelectedSlotScale();
        if (SelectedItem.Filled > 0 && SelectedItem.type != item.type)
        {
            ShowPopUp(PopUpType.SlotFull);
            return false;
        }
        //if thers free space or this type exist in item slots
        if (SelectedItem.Filled < MaxPerSlot)
        {

            //check if you have enough money and buy the item
            if (item.Amount <= 0 && !Buy(item))
            {
                return false;
            }
            SelectedItem.type = item.type;
            SelectedItem.Filled++;

            // A null or empty icon name or text leaves the slot's current icon or label as it is.
            if (!string.IsNullOrEmpty(IconName))
            {
                SelectedItem.ChangeIcon(IconName);
            }

            if (!string.IsNullOrEmpty(Text))
            {
                SelectedItem.ChangeText(Text);
            }

            item.Amount--;
            return true;

        }
        else
        {
            ShowPopUp(PopUpType.MaxSlot);
        }
        return false;
    }
    /// <summary>
    /// Returns one unit of the type to stock by raising Amount on the first ItemUI of that type.
    /// The cache is refilled if Start has not filled it yet.
    /// </summary>
    public bool MinesItem(ItemUI.Type type)
    {
        if (items == null || items.Length == 0)
        {
            items = FindObjectsOfType<ItemUI>();
        }
        var item = Array.Find(items, p => p.type == type);
        if (item != null)
        {
            item.Amount++;
            return true;
        }
        return true;
    }
    /// <summary>
    /// Charges item.Price from the money in data. A price above the balance shows NotEnoughMoney
    /// and changes nothing: with 3000 and price 5000 it fails, while with 5000 it succeeds and
    /// leaves 0. On success, the on-screen stock and the saved count for the type both go up by
    /// one, and the data is saved.
    /// </summary>
    public bool Buy(ItemUI item)
    {
        if (item.Price > (float)data.Money)
        {
            ShowPopUp(PopUpType.NotEnoughMoney);
            return false;
        }
        else
        {
            data.Money = (safeFloat)((float)data.Money - item.Price);
            item.Amount++;
            MoneyLabel.text = data.Money.ToString();
            data[item.type] = (safeInt)((int)data[item.type] + 1);
            SaveData();
            return true;
        }

    }
    /// <summary>
    /// Shows the given card and hides every other card found in Start.
    /// </summary>
    public void ShowCard(CharacterCard card)
    {
        for (int i = 0; i < CharacterCards.Length; i++)
        {
            if (card == CharacterCards[i])
            {
                card.Show();
            }
            else
            {
                CharacterCards[i].Hide();
            }
        }
    }
    /// <summary>
    /// Seats the card's character in SelectedCharacterSlot. Unless GiveForFree is set, the card
    /// price is checked and taken from money as in Buy. The slot is then marked purchased, which
    /// swaps its texture, the data is saved, and the character is added to the car at the card's
    /// PlaceName.
    /// </summary>
    public bool BuyCharacter(CharacterCard card, bool GiveForFree = false)
    {
        if (!GiveForFree)
        {
            if (card.Price > (float)data.Money)
            {
                ShowPopUp(PopUpType.NotEnoughMoney);
                return false;
            }
            else
            {
                data.Money = (safeFloat)((float)data.Money - card.Price);
                MoneyLabel.text = data.Money.ToString();

            }
        }

        SelectedCharacterSlot.Purchased = true;
        SelectedCharacterSlot.GunnerPrefab = card.CharacterPrefab;
        SaveData();
        AddCharacterToCar(SelectedCharacterSlot.GunnerPrefab, card.PlaceName);
        return true;
    }

    /// <summary>
    /// Returns false and shows a pop-up when the current mission recommends something that is
    /// missing. The character check comes first, so at most one warning appears per call.
    /// </summary>
    public bool CheckWarnings()
    {

        var jobs = FindObjectOfType<CareerJobs>();
        var currentMission = jobs.datas[GameManager.Instance.CareerModeWaveIndex];
        if (currentMission.CharacterRecommended && !HoldingCharacter)
        {
            ShowPopUp(PopUpType.CharacterWarning);
            return false;
        }

        if (currentMission.ItemRecommended && !HoldingItems())
        {
            ShowPopUp(PopUpType.ItemWarning);
            return false;
        }

        return true;

    }
    /// <summary>
    /// Rebuilds the car's item components from the filled slots. Old CareerItemBase components are
    /// destroyed and the in-car item manager is added or its list reset. Each filled slot then adds
    /// one component of the matching class, carrying the slot's count and icon.
    /// </summary>
    public void AddItemsToCar()
    {
        var player = GameObject.FindWithTag("Player");
        var oldItems = player.GetComponents<CareerItemBase>();
        for (int i = 0; i < oldItems.Length; i++)
        {
            Destroy(oldItems[i]);
        }
        // Reflection collects every CareerItemBase subclass in this assembly as a candidate
        // component type.
        var itemTypes = Array.FindAll(System.Reflection.Assembly.GetExecutingAssembly().GetTypes(), p => p.IsSubclassOf(typeof(CareerItemBase)));
        var ItemManagerInCar = player.GetComponent<CareerItemsInGameManager>();
        if (ItemManagerInCar == null)
        {
            ItemManagerInCar = player.AddComponent<CareerItemsInGameManager>();
        }
        else
        {
            ItemManagerInCar.Items = new List<CareerItemBase>();
        }
        ItemManagerInCar.data = data;
        for (int i = 0; i < itemSlots.Length; i++)
        {
            if (itemSlots[i].Filled <= 0)
            {
                continue;
            }
            // A candidate matches when GetItemType, called on a new instance made with Activator,
            // returns the slot's type. The first match wins, and a slot with no match adds
            // nothing.
            var type = Array.Find(itemTypes, p =>
            {
                return (ItemUI.Type)p.GetMethod("GetItemType").Invoke(Activator.CreateInstance(p), null) == itemSlots[i].type;
            });


            if (type != null)
            {
                var item = (CareerItemBase)player.AddComponent(type);
                item.Amount = itemSlots[i].Filled;
                item.IconSpriteName = itemSlots[i].Icon.spriteName;
                ItemManagerInCar.Items.Add(item);
            }

        }
    }
    /// <summary>
    /// Each pop-up type maps to one PopUp field, and the matching one is shown.
    /// </summary>
    public void ShowPopUp(PopUpType type)
    {

        switch (type)
        {
            case PopUpType.MaxSlot:
                MaxSlot.Show();
                break;
            case PopUpType.NotEnoughMoney:
                NotEnoughMoney.Show();
                break;
            case PopUpType.BuySuccess:
                BoughtPopUp.Show();
                break;
            case PopUpType.CharacterWarning:
                CharacterWarningPopUp.Show();
                break;
            case PopUpType.ItemWarning:
                ItemsWarningPopUp.Show();
                break;
            case PopUpType.SlotFull:
                SlotFull.Show();
                break;
        }
    }

    /// <summary>
    /// Police mode writes the cop file and every other mode the wanted file; data must be of the
    /// matching class or the cast throws.
    /// </summary>
    public void SaveData()
    {
        if (GameManager.Instance.careerGameMode == CareerGameMode.police)
        {
            string dataPath = "CopCareerData.data";
            this.WriteToFile((CopItemsData)data, dataPath);

        }
        else
        {
            string dataPath = "WantedCareerData.data";
            this.WriteToFile((WantedItemsData)data, dataPath);
        }

    }

    /// <summary>
    /// Does nothing while a level load is in progress; otherwise it loads the shop scene
    /// additively, keeping the garage loaded under it.
    /// </summary>
    public void ShopButtuon()
    {
        if (LevelChange.isLoadingLevel)
        {
            return;
        }

        Application.LoadLevelAdditive("CareerShop");
    }
    /// <summary>
    /// Adds the character through the car factory. Wanted mode adds Copter to the tags passed to
    /// ignore, and HoldingCharacter is set afterwards for CheckWarnings.
    /// </summary>
    void AddCharacterToCar(GameObject CharPrefab, string PlaceName)
    {
        var factory = CarFactory.GetCarFactory();
        var player = GameObject.FindWithTag("Player");

        string TagsToIgnore = "Enemy,Scort";
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            // might be copter
            TagsToIgnore = "Enemy,Scort,Copter";
        }
        factory.AddCharacter(player, PlaceName, TagsToIgnore, false, CharPrefab, false);
        HoldingCharacter = true;


    }
    /// <summary>
    /// Wanted mode reads the wanted file and any other mode reads the cop file.
    /// </summary>
    void LoadData()
    {
        string dataPath = "WantedCareerData.data";
        if (GameManager.Instance.careerGameMode == CareerGameMode.police)
        {
            dataPath = "CopCareerData.data";
        }
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            data = this.ReadFromFile<WantedItemsData>(dataPath);
        }
        else
        {
            data = this.ReadFromFile<CopItemsData>(dataPath);
        }
    }

    /// <summary>
    /// Shows the saved money and copies each type's saved count into its ItemUI, so on-screen stock
    /// starts from the save.
    /// </summary>
    void SetInitialValues()
    {
        if (items == null || items.Length == 0)
        {
            items = FindObjectsOfType<ItemUI>();
        }
        MoneyLabel.text = data.Money.ToString();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].Amount = data[items[i].type];
        }
    }
    /// <summary>
    /// The car view hides both the items panel and the characters panel.
    /// </summary>
    void DoShowCarChanges()
    {
        ItemsObj.SetActive(false);
        CharactersObj.SetActive(false);


    }

    void DoShowItemsChanges()
    {
        ItemsObj.SetActive(true);
        CharactersObj.SetActive(false);
    }

    /// <summary>
    /// Clears the item selection so no item slot stays targeted while seats are shown.
    /// </summary>
    void DoShowCharactersChanges()
    {
        SelectedItem = null;
        ItemsObj.SetActive(false);
        CharactersObj.SetActive(true);
    }
    /// <summary>
    /// Hides the seat slot for each seat that the current mission's car data disables. Each seat
    /// type needs a slot in charSlots for Find to return one.
    /// </summary>
    void HandleCharacterSlotsShowing()
    {
        var jobs = FindObjectOfType<CareerJobs>();
        var factory = CarFactory.GetCarFactory();
        var playerData = factory.CarDatas[jobs.datas[GameManager.Instance.CareerModeWaveIndex].PlayerCarIndex];
        if (!playerData.CharacterFrontRightEnabled)
        {
            Array.Find(charSlots, p => p.type == CharacterSlot.Type.FrontRight).gameObject.SetActive(false);

        }
        if (!playerData.CharacterRearLeftEnabled)
        {
            Array.Find(charSlots, p => p.type == CharacterSlot.Type.RearLeft).gameObject.SetActive(false);

        }
        if (!playerData.CharacterRearRightEnabled)
        {
            Array.Find(charSlots, p => p.type == CharacterSlot.Type.RearRight).gameObject.SetActive(false);

        }
    }
    /// <summary>
    /// Replaces any existing Player object with a new car for the current mission and puts its
    /// rigidbody to sleep. It retargets every DozdMoveMentAI at the new car and sets each one
    /// inactive, then shows the car's logo, brand and model.
    /// </summary>
    void SetUpPlayerCar()
    {
        var player = GameObject.FindWithTag("Player");
        if (player != null)
        {

            player.GetComponent<Rigidbody>().Sleep();
            Destroy(player);
        }
        var jobs = FindObjectOfType<CareerJobs>();
        var factory = CarFactory.GetCarFactory();
        player = factory.CreateCar(factory.CarDatas[jobs.datas[GameManager.Instance.CareerModeWaveIndex].PlayerCarIndex]);
        player.GetComponent<Rigidbody>().Sleep();
        var scorts = FindObjectsOfType<DozdMoveMentAI>();
        for (int i = 0; i < scorts.Length; i++)
        {
            scorts[i].Target = player.transform;
            GameManagerAgent.SetEnemyAdtiveState(scorts[i].gameObject, false, 0);
        }
        var PlayerData = factory.CarDatas[jobs.datas[GameManager.Instance.CareerModeWaveIndex].PlayerCarIndex];
        CarLogo.spriteName = PlayerData.CarLogoName;
        CarBrandNameLabel.text = PlayerData.CarBrandName;
        CarModelNameLabel.text = PlayerData.CarModelName;



    }
    /// <summary>
    /// Returns true as soon as any slot has at least one unit.
    /// </summary>
    bool HoldingItems()
    {
        for (int i = 0; i < itemSlots.Length; i++)
        {
            if (itemSlots[i].Filled > 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Hostage levels hide the whole character slot area.
    /// </summary>
    void SetSlotsState()
    {
        if (GameManager.Instance.careerState.HostageLevel)
        {

            CharactersSlotRoot.SetActive(false);
        }
    }
    /// <summary>
    /// Sets every object tagged Enemy inactive through GameManagerAgent.
    /// </summary>
    void DeActiveEnemies()
    {
        var Enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < Enemies.Length; i++)
        {
            GameManagerAgent.SetEnemyAdtiveState(Enemies[i], false, 0);
        }
    }
    /// <summary>
    /// Applies the panel changes for the current view, then refreshes the slot scales so the
    /// highlight matches.
    /// </summary>
    void OnSwitchState()
    {
        switch (state)
        {
            case State.ShowCar:
                DoShowCarChanges();
                break;
            case State.ShowItems:
                DoShowItemsChanges();
                break;
            case State.ShowPeople:
                DoShowCharactersChanges();
                break;
        }
        UpdateSelectedSlotScale();
    }
    /// <summary>
    /// Empties a slot one unit at a time, returning each unit to stock: Filled 3 gives three
    /// MinesItem calls and ends at 0. The slot's type is left unchanged.
    /// </summary>
    void ClearSlot(ItemSlot Slot)
    {
        while (Slot.Filled > 0)
        {

            MinesItem(Slot.type);
            Slot.Filled--;
        }
    }
    public enum State
    {
        ShowCar,
        ShowItems,
        ShowPeople
    }
    public enum PopUpType
    {
        MaxSlot,
        NotEnoughMoney,
        BuySuccess,
        CharacterWarning,
        ItemWarning,
        SlotFull
    }
}
