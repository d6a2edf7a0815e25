using UnityEngine;

public class UpgradeCardLogics : MonoBehaviour 
{
	public UpgardeType type;
	public UISprite[] levelSprites;
	public UILabel PriceLabel;
	public AudioClip SuccessfulBuySound;
	private bool isUpgradeable = true;
	
	public void OnClick()
	{
		if (isUpgradeable)
		{
			// The price is parsed back from the label text, so the label must hold a plain number.
			UpgradePopup.Instance.Show(type, float.Parse(PriceLabel.text));
			UpgradePopup.Instance.SuccessfulSound = SuccessfulBuySound;
		}
	}
	
	public void UpdateInfo()
	{
		isUpgradeable = true;
		CarData CurrentItemCarData = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
		switch (type) 
		{
		case UpgardeType.topSpeed:
			SetLevelSpriteColor(CurrentItemCarData.userCarData.CurrentTopSpeedLevel);
			// Shows a price while the level is below the maximum; the extra == 0 test also prices
			// level 0 when the max is 0. At the max, the card is locked and the price hidden.
			if (CurrentItemCarData.userCarData.CurrentTopSpeedLevel == 0 || 
				CurrentItemCarData.userCarData.CurrentTopSpeedLevel < CurrentItemCarData.MaxTopSpeedLevel)
			{
				UpdatePrice(CurrentItemCarData.TopSpeedBasePrice, CurrentItemCarData.TopSpeedUpgradeMultiplierPrice, CurrentItemCarData.userCarData.CurrentTopSpeedLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.Acceleration:
			SetLevelSpriteColor(CurrentItemCarData.userCarData.CurrentAccelerationLevel);
			if (CurrentItemCarData.userCarData.CurrentAccelerationLevel == 0 ||
				CurrentItemCarData.userCarData.CurrentAccelerationLevel < CurrentItemCarData.MaxAccelerationLevel)
			{
				UpdatePrice(CurrentItemCarData.AccelerationBasePrice, CurrentItemCarData.AccelerationUpgradeMultiplierPrice, CurrentItemCarData.userCarData.CurrentAccelerationLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.brake:
			SetLevelSpriteColor(CurrentItemCarData.userCarData.CurrentBrakingLevel);
			if (CurrentItemCarData.userCarData.CurrentBrakingLevel == 0 ||
				CurrentItemCarData.userCarData.CurrentBrakingLevel < CurrentItemCarData.MaxBrakingLevel)
			{
				UpdatePrice(CurrentItemCarData.BrakeBasePrice, CurrentItemCarData.BrakeUpgradeMultiplierPrice, CurrentItemCarData.userCarData.CurrentBrakingLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.handling:
			SetLevelSpriteColor(CurrentItemCarData.userCarData.CurrentHandlingLevel);
			if (CurrentItemCarData.userCarData.CurrentHandlingLevel == 0 ||
				CurrentItemCarData.userCarData.CurrentHandlingLevel < CurrentItemCarData.maxHandlingLevel)
			{
				UpdatePrice(CurrentItemCarData.HandlingBasePrice, CurrentItemCarData.HandlingUpgradeMultiplierPrice, CurrentItemCarData.userCarData.CurrentHandlingLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.nitro:
			SetLevelSpriteColor(CurrentItemCarData.userCarData.CurrntNitroLevel);
			if (CurrentItemCarData.userCarData.CurrntNitroLevel == 0 ||
				CurrentItemCarData.userCarData.CurrntNitroLevel < CurrentItemCarData.MaxNitroLevel)
			{
				UpdatePrice(CurrentItemCarData.NitroBasePrice, CurrentItemCarData.NitroUpgradeMultiplierPrice, CurrentItemCarData.userCarData.CurrntNitroLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		default:
			break;
		}
		// Whether the button is enabled depends on ownership alone, so an unowned car cannot be
		// upgraded.
		GetComponent<UIButton>().isEnabled = CurrentItemCarData.userCarData.IsUserBought;
	}
	
	private void  SetLevelSpriteColor(int level)
	{
		for (int i = 0; i < levelSprites.Length; i++)
		{
			// The first level sprites are red and the rest gray. For example, level 2 makes
			// sprites 0 and 1 red.
			if (i + 1 <= level)
			{
				levelSprites[i].color = Color.red;
			}
			else
			{
				levelSprites[i].color = Color.gray;
			}
		}
	}
	
	/// <summary>
	/// Linear price: base plus base times multiplier times level. For example, base 100, multiplier
	/// 0.5 and level 2 give 200.
	/// </summary>
	private void UpdatePrice(float basePrice, float multiplier, int level)
	{
		PriceLabel.gameObject.SetActive(true);
		float price = basePrice;
		for (int i = 0; i < level; i++)
		{
			price = price + basePrice * multiplier;
		}
		PriceLabel.text = price.ToString();
	}
	
	/// <summary>
	/// Refreshes on every enable so the card shows the currently selected car.
	/// </summary>
	void OnEnable()
	{
		UpdateInfo();
	}
}
