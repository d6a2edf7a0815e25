/*
 * Receives the Myket billing callbacks as single string messages. Init results set
 * PaymentHelper.initialized, and purchases are parsed and raised through
 * MyketWrapper.Instance.OnMarketPurchase. Query, recovery and init-failure results each lower
 * SplashController.LockLevel, which SetUpIAB raised before the native Init call.
 */
using UnityEngine;

public class MyketListener : MonoBehaviour
{
    public void OnInitSuccess(string Message)
    {
        Debug.Log("Hoora, Myket Success");
        PaymentHelper.initialized = true;
    }
    public void OnInitFail(string Message)
    {
        Debug.Log("Shit, Myket Failed: " + Message);
        PaymentHelper.initialized = false;
        SplashController.LockLevel--;
    }
    public void OnBuySuccess(string Message)
    {
        Debug.Log("Myket Buy Success");
        MyketWrapper.Instance.OnMarketPurchase(new MyketWrapper.PurchaseInfo(Message));
    }

    public void OnQueryItem(string Message)
    {
        int TotalUnConsumed = int.Parse(Message);
        Debug.Log("Own UnConsumed Item: " + Message);

        // Each unconsumed item adds one lock, which its own recovery callback later removes, and
        // the decrement below releases the lock from SetUpIAB. For example, with LockLevel 1 and
        // the message "2", it becomes 2, and it reaches 0 after two recovery callbacks.
        SplashController.LockLevel += TotalUnConsumed;
        SplashController.LockLevel--;
    }

    public void OnInventoryQueryFailed(string meesage)
    {
        SplashController.LockLevel--;
    }

    public void OnRecoveryBuySuccess(string Message)
    {
        Debug.Log("Myket Recovery Done ");
        MyketWrapper.Instance.OnMarketPurchase(new MyketWrapper.PurchaseInfo(Message));
        AndroidHelper.Instance.Toast("خرید انجام شد");

        SplashController.LockLevel--;
    }
    public void OnRecoveryBuyFailed(string Message)
    {
        Debug.Log("Recovery Consume Failed: ");
        SplashController.LockLevel--;
    }
}
