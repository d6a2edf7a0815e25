/*
 * A timed offer to continue after a crash. Show pauses the game, sets the label to the extra-life
 * count or the BUY key, and starts a fill that calls EndGame when it completes. SaveMeButton stops
 * the fill; with a life it spends and saves it, then runs a countdown whose end unblocks the car
 * and resumes. With no lives it opens the shop on the ExtraLife card instead. UnCrashCar later
 * unsubscribes itself when the car's blinking ends.
 */
using UnityEngine;
using System.Collections;

public class SaveMeMenu : MonoBehaviour 
{
    public UISprite TimeAnimation;
    public UILabel LifeCountLabel;
    public float countdownTime = 5;
	[HideInInspector]
	public bool IsSavedAnyone = false;
	
	private CarMove userCar;
    
    public void Awake()
    {
		FindUserCar();
    }

	private void FindUserCar()
	{
		CarMove[] cars = FindObjectsOfType<CarMove>();
		foreach (var car in cars)
		{
			// If several cars are tagged Player, the last one found is kept.
			if (car.CompareTag("Player"))
			{
				userCar = car;
			}
		}
	}
	
    public void Show()
    {
		// Started by name so that StopCoroutine("PlayAnimation") in SaveMeButton can stop it.
		StartCoroutine("PlayAnimation");
		if (ClassicItemManager.Instance.Items.ExtraLifes > 0)
		{
			LifeCountLabel.text = ClassicItemManager.Instance.Items.ExtraLifes.ToString();
			LifeCountLabel.GetComponent<UILocalize>().key = string.Empty;
			LifeCountLabel.GetComponent<UILocalize>().OnLocalize();
		}
		else
		{
			LifeCountLabel.GetComponent<UILocalize>().key = "BUY";
			LifeCountLabel.GetComponent<UILocalize>().OnLocalize();
		}
		
		GameManager.Instance.Pause();
    }
	
	public void Cloce()
	{
		this.gameObject.SetActive(false);
	}
	
	public void SaveMeButton()
	{
		StopCoroutine("PlayAnimation");
		if (ClassicItemManager.Instance.Items.ExtraLifes > 0)
		{
			ClassicItemManager.Instance.Items.ExtraLifes--;
			ClassicItemManager.Instance.SaveToFile();
			MenuManager.Instance.Show("InGameUI");
			CountdownAnimation.Instance.Show();
			// Each handler is removed before it is added, so repeated saves never subscribe it
			// twice.
			CountdownAnimation.Instance.EndEvent -= UnCrashCar;
			CountdownAnimation.Instance.EndEvent += UnCrashCar;
			CountdownAnimation.Instance.EndEvent -= GameManager.Instance.Resume;
			CountdownAnimation.Instance.EndEvent += GameManager.Instance.Resume;
			IsSavedAnyone = true;
		}
		else
		{
			ClassicShopMenu.centerCardName = "ExtraLife";
			if (!LevelChange.isLoadingLevel)
			{
				Application.LoadLevelAdditiveAsync("ClassicShop");
			}
			
		}
		Cloce();
	}
	
	private void UnCrashCar()
	{
		UserCarBlinkTillEmptySpace blink = userCar.GetComponent<UserCarBlinkTillEmptySpace>();
		if (blink == null)
		{
			blink = userCar.gameObject.AddComponent<UserCarBlinkTillEmptySpace>();
		}
		blink.BlinkAndReset();
		blink.OnBlinkingEnd -= UnRegisterUnCrashEvent;
		blink.OnBlinkingEnd += UnRegisterUnCrashEvent;
	}
	
	private void UnRegisterUnCrashEvent()
	{
		// Keeps later countdowns, such as a resume from pause, from resetting the car again.
		CountdownAnimation.Instance.EndEvent -= UnCrashCar;
	}
    
    private IEnumerator PlayAnimation()
    {
        float t = 0;
        while (true)
        {
            TimeAnimation.fillAmount = t;
            // Unscaled time keeps the fill running whatever the timeScale is; with countdownTime
            // 5, each frame adds dt/5, so the fill takes about 5 s.
            t += Time.unscaledDeltaTime * (1 / countdownTime);
            if (t > 1)
            {
                break;
            }
            
            yield return null;
        }
        TimeAnimation.fillAmount = 1;
        CancelSave();
    }
	
	public void CancelSave()
	{
		GameManager.Instance.EndGame();
	}
}
