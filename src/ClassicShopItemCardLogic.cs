/*
 * Shop item card whose buy buttons call the method named in FunctionName on the scene's
 * ClassicShopMenu, passing the pay type.
 */
using System;
using UnityEngine;

public class ClassicShopItemCardLogic : MonoBehaviour
{
    public UILabel PackCountLabel, PackCountUnitLabel, RemainingCountLabel, RemainingUnitLabel, RealMoneyLabel, RealMoneyUnitLabel, GameMoneyLabel;
    public GameObject GameMoneyRootObj, RemainingRootObj;

    [HideInInspector]
    public String FunctionName;


    public void BuyWithRealMoneyClick()
    {
        // SendMessage looks the method up by name, so FunctionName must match a ClassicShopMenu
        // method that takes the pay type.
        GameObject.FindObjectOfType<ClassicShopMenu>().SendMessage(FunctionName, ClassicShopBuyPopupMenu.PayTypeEnam.RealMoney);
     }

    public void BuyWithGameMoneyClick()
    {

        GameObject.FindObjectOfType<ClassicShopMenu>().SendMessage(FunctionName, ClassicShopBuyPopupMenu.PayTypeEnam.GameMoney);
        
    }
}
