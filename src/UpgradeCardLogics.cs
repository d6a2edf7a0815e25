/*
 * A card for one upgrade type of the selected car. Each enable calls UpdateInfo, which colors the
 * level sprites, shows the next price or hides it at max level, and enables the button only if the
 * car is bought. A click opens UpgradePopup with the price read back from the label that
 * UpdatePrice wrote.
 */
using UnityEngine;

public class UpgradeCardLogics : MonoBehaviour 
{
	public UpgardeType type;
	public UISprite[] levelSprites;
	public UILabel PriceLabel;
	public AudioClip SuccessfulBuySound;
	/// <summary>
	/// Reset to true on each UpdateInfo; it is false only at max level, where clicks do nothing.
	/// </summary>
	private bool isUpgradeable = true;
	
	public void OnClick()
	{
		if (isUpgradeable)
		{
			UpgradePopup.Instance.Show(type, float.Parse(PriceLabel.text));
			UpgradePopup.Instance.SuccessfulSound = SuccessfulBuySound;
		}
	}
	
	public void UpdateInfo()
	{
		isUpgradeable = true;
		CarData carData = CarsDataCollection.Instance.CarsData[CarsDataCollection.Instance.userSelectedIndex];
		switch (type) 
		{
		case UpgardeType.topSpeed:
			SetLevelSpriteColor(carData.userCarData.CurrentTopSpeedLevel);
			// Level 0 is always priced; otherwise a level below the max is priced, and with max 5,
			// level 5 hides the price. Each case below follows this rule.
			if (carData.userCarData.CurrentTopSpeedLevel == 0 || 
				carData.userCarData.CurrentTopSpeedLevel < carData.MaxTopSpeedLevel)
			{
				UpdatePrice(carData.TopSpeedBasePrice, carData.TopSpeedUpgradeMultiplierPrice, carData.userCarData.CurrentTopSpeedLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.Acceleration:
			SetLevelSpriteColor(carData.userCarData.CurrentAccelerationLevel);
			if (carData.userCarData.CurrentAccelerationLevel == 0 ||
				carData.userCarData.CurrentAccelerationLevel < carData.MaxAccelerationLevel)
			{
				UpdatePrice(carData.AccelerationBasePrice, carData.AccelerationUpgradeMultiplierPrice, carData.userCarData.CurrentAccelerationLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.brake:
			SetLevelSpriteColor(carData.userCarData.CurrentBrakingLevel);
			if (carData.userCarData.CurrentBrakingLevel == 0 ||
				carData.userCarData.CurrentBrakingLevel < carData.MaxBrakingLevel)
			{
				UpdatePrice(carData.BrakeBasePrice, carData.BrakeUpgradeMultiplierPrice, carData.userCarData.CurrentBrakingLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.handling:
			SetLevelSpriteColor(carData.userCarData.CurrentHandlingLevel);
			if (carData.userCarData.CurrentHandlingLevel == 0 ||
				carData.userCarData.CurrentHandlingLevel < carData.maxHandlingLevel)
			{
				UpdatePrice(carData.HandlingBasePrice, carData.HandlingUpgradeMultiplierPrice, carData.userCarData.CurrentHandlingLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		case UpgardeType.nitro:
			SetLevelSpriteColor(carData.userCarData.CurrntNitroLevel);
			if (carData.userCarData.CurrntNitroLevel == 0 ||
				carData.userCarData.CurrntNitroLevel < carData.MaxNitroLevel)
			{
				UpdatePrice(carData.NitroBasePrice, carData.NitroUpgradeMultiplierPrice, carData.userCarData.CurrntNitroLevel);
			}
			else
			{
				isUpgradeable = false;
				PriceLabel.gameObject.SetActive(false);
			}
			break;
		// Any other type leaves the sprites, price and isUpgradeable unchanged.
		default:
			break;
		}
		// This depends only on ownership, so a maxed card stays enabled but its OnClick does
		// nothing.
		GetComponent<UIButton>().isEnabled = carData.userCarData.IsUserBought;
	}
	
	private void  SetLevelSpriteColor(int level)
	{
		for (int i = 0; i < levelSprites.Length; i++)
		{
			// The first level sprites turn red and the rest gray, e.g. level 2 of 5 gives two red,
			// three gray; levels past the sprite count make all of them red.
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
	
	private void UpdatePrice(float basePrice, float multiplier, int level)
	{
		// Shown again here because the max-level branch hides it.
		PriceLabel.gameObject.SetActive(true);
		float price = basePrice;
		for (int i = 0; i < level; i++)
		{
			// The loop gives base × (1 + multiplier × level); base 100, multiplier 0.5, level 2
			// gives 200.
			price = price + basePrice * multiplier;
		}
		PriceLabel.text = price.ToString();
	}
	
	void OnEnable()
	{
		UpdateInfo();
	}
}
