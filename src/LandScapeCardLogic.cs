/*
 * A selectable garage card for one item, identified by myIndex. A visible price label marks the
 * item as for sale: the card's toggle is disabled, and a click previews the part in the menu and
 * opens the buy popup. Otherwise a click goes straight to ClickLisener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LandScapeCardLogic : MonoBehaviour
{
    [HideInInspector]
    public int myIndex = 0;

    public UISprite SelectSprite;
    public UILabel PriceLabel;
    public UITexture mainTexture;

    [HideInInspector]
    public string ItemCollectionName;
    [HideInInspector]
    public string Titel;

    public LandScapeCardClickLisener ClickLisener = null;
    [HideInInspector]
    public ClassicGarageMenu Menu;
    [HideInInspector]
    public ClassicGarageMenu.Type type;
    void Start()
    {
        if (this.PriceLabel.gameObject.activeInHierarchy)
        {
            this.GetComponent<UIToggle>().enabled = false;
        }
    }

    void OnClick()
    {
        // Without a price the item can be picked directly; a null listener makes the click do
        // nothing.
        if (!this.PriceLabel.gameObject.activeInHierarchy)
        {
            if (this.ClickLisener != null)
            {
                this.ClickLisener(myIndex);
            }
        }
        else
        {
            // The preview only happens when a menu is attached, but the popup still opens without
            // one.
            if (Menu!=null)
            {
                Menu.SetStateInBuy(true);
                Menu.ShowTempCarPart(type, myIndex);
                
            }
            
            BuyCarPartsPopup.Instance.titelLabel.text = Titel;
            BuyCarPartsPopup.Instance.priceLabel.text = this.PriceLabel.text;
            // The close callback leaves buy state and, when revert is true, removes the previewed
            // part.
            BuyCarPartsPopup.Instance.Show(myIndex, ItemCollectionName, ClickLisener, (revert) =>
                {
                    if (Menu!=null)
                    {
                        Menu.SetStateInBuy(false);
                        if (revert)
                        {
                            Menu.RevertTemp(type);
                        }
                    }
                });
        }
    }
}
