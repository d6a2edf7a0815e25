/*
 * Assigns the CharacterSlot's bought, not-bought and locked textures for the current career mode,
 * using the cop set for any mode other than wanted.
 */
using UnityEngine;
public class CharacterSlotChanger : MonoBehaviour
{

    public Texture WantedNotBought;
    public Texture WantedBought;
    public Texture WantedLocked;

    public Texture CopNotbought;
    public Texture CopBought;
    public Texture CopLocked;

    public CharacterSlot RefrenceSlot;
   
    private void Awake()
    {
        // Falls back to a CharacterSlot on the same object when none is assigned in the inspector.
        if (RefrenceSlot == null)
            RefrenceSlot = GetComponent<CharacterSlot>();
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {

            // STex takes the bought texture and DTex the not-bought one.
            RefrenceSlot.STex = WantedBought;
            RefrenceSlot.DTex = WantedNotBought;
            RefrenceSlot.LockTexture = WantedLocked;
        }
        else
        {
            RefrenceSlot.STex = CopBought;
            RefrenceSlot.DTex = CopNotbought;
            RefrenceSlot.LockTexture = CopLocked;
        }
    }



}
