using UnityEngine;

/// <summary>
/// Shares the garage manager's data object, so money added here is saved to the side's file at
/// once.
/// </summary>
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

	public void AddMoney(int mon)
	{
		data.Money += mon;
		BoughtPopUp.Show ();
		UpdateUI ();
		SaveData ();
	}
	
	/// <summary>
	/// Copies the money back to the garage and refreshes its label, closes every popup, then
	/// destroys the shop.
	/// </summary>
	public void BackButton(){
		var CG = CareerGarageUIManager.GetMenager();
		if(CG!=null){
			CG.data.Money=data.Money;
			CG.MoneyLabel.text = CG.data.Money.ToString(); //update money label
		}
		foreach(var v in GameObject.FindObjectsOfType<PopUp>()){
			v.Close();
		}
		Destroy (gameObject);
	}
	
	
	 void LoadData()
	{
		var CG = CareerGarageUIManager.GetMenager();
		data = CG.data;
	}

	void SaveData(){
		if (GameManager.Instance.careerGameMode == CareerGameMode.police)
		{
			string Path="CopCareerData.data";
			this.WriteToFile<CopItemsData>((CopItemsData)data,Path);

		} 
		else{
			
			string Path="WantedCareerData.data";
			this.WriteToFile<WantedItemsData>((WantedItemsData)data,Path);	
		}
	}

	void UpdateUI()
	{
		CreditLabel.text = data.Money.ToString();
	}
}
