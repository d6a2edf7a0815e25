/*
 * Buys a fixed test item through the payment helper when the buy button is pressed.
 */
using UnityEngine;

public class MyketTest : MonoBehaviour
{

    public void OnBuyButton()
    {
        PaymentHelper.BuyItem("test_item");
    }

}
