/*
 * Garage slot that holds a count of one item type. Filled drives the mines button and the count
 * label, and at 0 it brings back the plus icon and pick-up text. Clicking an unlocked slot makes
 * it the CareerGarageUIManager's selected slot and switches that manager to showing items. Update
 * lights the selector only for that selected slot while that state holds.
 */
using UnityEngine;

public class ItemSlot : MonoBehaviour
{
    public ItemUI.Type type;
    public GameObject MinesObj;
    public UILabel CountLabel;
    public UISprite Icon;
    public UILabel TextLabel;
    public PopUp LockedPopUp;
    public GameObject Selector;
    CareerGarageUIManager Manager;
    UIButton button;
    int filled;
    string PlusIconName;
    string StartingText;
    bool Locked;
    public int Filled
    {
        get
        {
            return filled;
        }
        set
        {
            if (filled != value)
            {
                filled = value;
                UpdateUI();
            }
        }
    }
    void Awake()
    {
        // These are captured from the sprite and localization as set up, so UnLock and an emptied
        // slot can return to them.
        PlusIconName = Icon.spriteName;
        StartingText=Localization.dictionary["PICKUP_ITEM"][Localization.languageIndex];
    }
    void Start()
    {
        Manager = GameObject.FindObjectOfType<CareerGarageUIManager>();
        button = GetComponent<UIButton>();
        UpdateUI();
    }
    void Update()
    {
        if (this == Manager.SelectedItem && Manager.GetState() == CareerGarageUIManager.State.ShowItems)
            Selector.SetActive(true);
        else
            Selector.SetActive(false);
    }
    void OnClick()
    {
        // A locked slot only shows its pop-up and never becomes selected.
        if (!Locked)
        {
            Manager.SelectedItem = this;
            Manager.SetState(CareerGarageUIManager.State.ShowItems);
            Manager.UpdateSelectedSlotScale();
        }
        else
        {
            LockedPopUp.Show();
        }
    }
    /// <summary>
    /// button is fetched in Start, so this needs Start to have run.
    /// </summary>
    public void SetActivationState(bool IsActive)
    {
        button.isEnabled = IsActive;
    }
    public void ChangeIcon(string IconName)
    {
        Icon.spriteName = IconName;
        Icon.MarkAsChanged();
    }
    public void ChangeText(string text)
    {
        TextLabel.text = text;
    }
    public void Lock()
    {
        Locked = true;
        ChangeIcon("icon-lock");
        ChangeText(Localization.dictionary["LOCKED"][Localization.languageIndex]);

    }
    public void UnLock()
    {
        Locked = false;
        ChangeIcon(PlusIconName);
        ChangeText(StartingText);

    }
    void UpdateUI()
    {
        MinesObj.SetActive(Filled>0);
        CountLabel.text = filled.ToString();
        // The Locked check keeps an empty locked slot showing the lock icon and text instead of
        // the plus icon.
        if (Filled == 0 && !Locked)
        {
            ChangeIcon(PlusIconName);
            ChangeText(StartingText);

        }

    }

   
}
