/*
 * Seat slot in the garage. Clicking an unlocked slot selects it and shows its card in the people
 * view, and clicking a locked slot shows LockedPopUp. Its texture is LockTexture when locked,
 * otherwise STex when purchased and DTex when not.
 */
using UnityEngine;

public class CharacterSlot : MonoBehaviour
{
    public enum Type
    {
        RearLeft=0, RearRight, FrontRight
    }
    public Type type;

    public Texture STex;
    public Texture DTex;
    public Texture LockTexture;

    public CharacterCard Card;
    public PopUp LockedPopUp;
    CareerGarageUIManager Manager;
    UITexture tex;

    bool locked;
    /// <summary>
    /// The setter refreshes the texture only when the value actually changes.
    /// </summary>
    public bool Locked
    {
        get
        {
            return locked;
        }
        set
        {
            if (locked != value)
            {
                locked = value;
                UpdateTex();
            }
        }
    }
    [HideInInspector]
    public GameObject GunnerPrefab;

    bool purchased;
    public bool Purchased
    {
        get
        {
            return purchased;
        }
        set
        {
            if (purchased != value)
            {
                purchased = value;
                UpdateTex();
            }
        }
    }

    void Start()
    {
        Manager = CareerGarageUIManager.GetMenager();
        tex = GetComponentInChildren<UITexture>();
        UpdateTex();
    }

    void OnClick()
    {
        if (!Locked)
        {
            Manager.SelectedCharacterSlot = this;
            Manager.SetState(CareerGarageUIManager.State.ShowPeople);
            Manager.ShowCard(Card);
        }
        else
        {
            LockedPopUp.Show();
        }
    }
    /// <summary>
    /// The texture is looked up here as well, because Locked or Purchased can be set by another
    /// object before this Start runs.
    /// </summary>
    void UpdateTex()
    {
        if(tex==null)
        {
            tex = GetComponentInChildren<UITexture>();
        }
        // The locked state wins over the purchased state.
        if (Locked)
        {
            tex.mainTexture = LockTexture;
        }
        else
        {
            if (Purchased)
            {
                tex.mainTexture = STex;
            }
            else
            {
                tex.mainTexture = DTex;
            }
        }
    }
}
