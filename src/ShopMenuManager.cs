/*
 * Shop screen that works on the career data held by the garage manager. Start takes that data and
 * shows the credit. AddMoney adds to it, shows the bought pop-up and saves it to the mode's file.
 * BackButton copies the money to the garage manager, closes every pop-up and destroys the shop.
 */
using UnityEngine;

public class ShopMenuManager : MonoBehaviour,IEzSaver
{
	public UILabel CreditLabel;
	public PopUp BoughtPopUp;
	public BaseCareerItemsData data;
	
	void Start()
	{
		LoadData ();
		UpdateUI();
	}

	public void AddMoney(int amount)
	{
		data.Money += amount;
		BoughtPopUp.Show ();
		UpdateUI ();
		SaveData ();
	}
	
	public void BackButton(){
		var garageManager = CareerGarageUIManager.GetMenager();
		if(garageManager!=null){
			garageManager.data.Money=data.Money;
			garageManager.MoneyLabel.text = garageManager.data.Money.ToString(); //update money label
		}
		foreach(var popUp in GameObject.FindObjectsOfType<PopUp>()){
			popUp.Close();
		}
		Destroy (gameObject);
	}
	
	
	 void LoadData()
	{
		data = CareerGarageUIManager.GetMenager().data;
	}

	void SaveData(){
		if (GameManager.Instance.careerGameMode == CareerGameMode.police)
		{
			// The cast needs data to be of the mode's concrete type: CopItemsData in police mode
			// and WantedItemsData otherwise.
			this.WriteToFile<CopItemsData>((CopItemsData)data,"CopCareerData.data");

		} 
		else{
			
			this.WriteToFile<WantedItemsData>((WantedItemsData)data,"WantedCareerData.data");	
		}
	}

	void UpdateUI()
	{
		CreditLabel.text = data.Money.ToString();
	}
}
