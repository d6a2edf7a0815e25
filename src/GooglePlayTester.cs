/*
 * Buys a fixed test item through the payment helper when the button is pressed.
 */
using UnityEngine;
using Soomla.Store;

public class GooglePlayTester : MonoBehaviour
{
    public void OnButton()
    {
        PaymentHelper.BuyItem("test_item2");
    }
}
