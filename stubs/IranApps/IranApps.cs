// Stand-in for the IranApps in-app billing plugin: billing is never reached, so no purchase is found or made.
namespace SimpleJSON
{
    public class BuyResult
    {
        public PurchaseItem PurchaseItem;

        public PurchaseItem GetPurchaseItem()
        {
            return PurchaseItem;
        }
    }

    public class PurchaseItem
    {
        public string ProductId;
        public string DeveloperPayload;

        public string GetProductId()
        {
            return ProductId;
        }

        public string GetDeveloperPayload()
        {
            return DeveloperPayload;
        }
    }
}

public class IranAppsInAppBillingHelper
{
    // The setup result code; the store app is not on this machine.
    public int SetupInAppBilling()
    {
        return -1;
    }

    public void GetPurchases()
    {
    }
}
