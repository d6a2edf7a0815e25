/*
 * Clicking removes one item from the slot when it holds any; MinesItem is asked only then and must
 * return true.
 */
using UnityEngine;

public class MinesScr : MonoBehaviour
{
    public ItemSlot Slot;
    CareerGarageUIManager Manager;
    void Start()
    {
        Manager = GameObject.FindObjectOfType<CareerGarageUIManager>();
    }

    void OnClick()
    {
        if (Slot.Filled > 0 && Manager.MinesItem(Slot.type))
        {
            Slot.Filled--;
        }
    }

}
