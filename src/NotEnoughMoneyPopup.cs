/*
 * A popup that is hidden and shown by panel alpha, so it stays active. Buy sets the shop to open
 * on Credits, then uses an open shop or loads the shop scene.
 */
using UnityEngine;

public class NotEnoughMoneyPopup : MonoBehaviour 
{	
	void Awake()
	{
		Close();
	}
	
	public void Close()
	{
		GetComponent<UIPanel>().alpha = 0;
	}
	
	public void Show()
	{	
		GetComponent<UIPanel>().alpha = 1;
	}
	
	public void BuyMoreButton()
	{
		ClassicShopMenu shop = FindObjectOfType<ClassicShopMenu>();
		ClassicShopMenu.ExpectedMenu = ClassicShopMenu.Menus.Credits;
		if (shop != null)
		{
			shop.ShowExpectedMenu();
		}
		else
		{
			if (!LevelChange.isLoadingLevel)
			{
				Application.LoadLevelAdditiveAsync("ClassicShop");
			}
		}
		
		Close();
	}
}
