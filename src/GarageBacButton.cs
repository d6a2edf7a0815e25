/*
 * On click, refunds each purchased seat's card price to the career money, saving after each
 * refund, then loads the level selector for the police or wanted mode.
 */
using UnityEngine;

public class GarageBacButton : MonoBehaviour
{
    void ReturnMoenyForCharacters()
    {

        var manager = CareerGarageUIManager.GetMenager();
        var chars = FindObjectsOfType<CharacterSlot>();
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].Purchased)
            {
                // For example, two purchased seats with 5000-price cards add 10000.
                manager.data.Money = manager.data.Money + chars[i].Card.Price;
                manager.SaveData();
            }
        }

    }
    void OnClick()
    {
        ReturnMoenyForCharacters();

        if (GameManager.Instance.careerGameMode == CareerGameMode.police)
        {

            LevelChange.LoadLevelAsync("CareerCopLevelSelector", true, false);

        }
        else
        {

            LevelChange.LoadLevelAsync("CareerWantedLevelSelector", true, false);

        }
    }

}
