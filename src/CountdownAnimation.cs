/*
 * Shows a single countdown on a UILabel that drops by one for each second of unscaled time, so it
 * keeps running while the game is paused. When the count runs out, it fires EndEvent and hides
 * itself. Awake registers the one instance, loads the format text and deactivates the object. Show
 * resets the count and reactivates it. Stop pushes the next Update straight into the ending
 * branch.
 */
using UnityEngine;

public class CountdownAnimation : MonoBehaviour
{
	public int startNumber = 3;
	private int currentNumber = 0;
	private UILabel label;
	
	public int shiftTime;
	private float lastTime;
	public string LocalizationKey;
	private string SubstitueText = "{0}";
	public CountdownEndDelegate EndEvent;
	
	static public CountdownAnimation Instance { get; private set; }
	
	void Awake()
	{
		if(Instance == null) 
		{
			Instance = this;
			if(!string.IsNullOrEmpty(LocalizationKey))
			{
				SubstitueText = Localization.dictionary[LocalizationKey] [Localization.languageIndex];
			}
		}
		else
		{
			Debug.LogWarning("There are tow or more CountdownAnimation object in this scene.");
			Destroy(gameObject);
			return;
		}
		gameObject.SetActive(false);
		label = GetComponent<UILabel>();
	}
	
	public void Show()
	{
		OnEnable();
		// The manual OnEnable above runs before the shift. The OnEnable raised by SetActive then
		// starts from the shifted value, so startNumber 3 with shiftTime 2 counts from 5.
		startNumber += shiftTime;
		shiftTime = 0;
		gameObject.SetActive(true);
	}

	public void Stop()
	{
		currentNumber = 0;
		// Backdating lastTime by 2 s makes the next Update pass the one-second check at once. The
		// decrement then leaves the count at -1, which ends the countdown.
		lastTime = Time.unscaledTime - 2f;
	}

	void OnEnable()
	{
		currentNumber = startNumber;
		lastTime = Time.unscaledTime;
		label.text = string.Format(SubstitueText, currentNumber);
	}
	
	void Update ()
	{
		if(Time.unscaledTime - lastTime > 1f)
		{
			--currentNumber;
			label.text = string.Format(SubstitueText, currentNumber);
			lastTime = Time.unscaledTime;
			
			// With shiftTime 0, the label shows 0 in the same frame that ends the countdown.
			if(currentNumber - shiftTime <= 0)
			{
				if (EndEvent != null)
				{
					EndEvent();
				}
				
				gameObject.SetActive(false);
				return;
			}
		}

		if(currentNumber <= 0)
		{
			if (EndEvent != null)
			{
				EndEvent();
			}
			
			gameObject.SetActive(false);
		}
	}
}
