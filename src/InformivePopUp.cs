/// <summary>
/// Shows a message popup whose text is either localized or given as is, with a button that either
/// closes the popup or runs a caller's action. The one-argument variants set closeOnButton so
/// OnButton closes. The three-argument variant also localizes the button label and stores the
/// action, and OnButton then invokes that action instead of closing.
/// </summary>
public class InformivePopUp : PopUp {
	public UILocalize LocalizeProperty;
	public UILocalize ButtonLocalize;


	System.Action OnButtonAction;
	bool closeOnButton = true;

	public void Show(string localizationKey)
	{
		LocalizeProperty.enabled = true;
		LocalizeProperty.key = localizationKey;
		LocalizeProperty.OnLocalize();
		closeOnButton = true;
		Show();
	}

	public void ShowWithExplicitText(string text)
	{
		LocalizeProperty.enabled = false;
		LocalizeProperty.GetComponent<UILabel>().text = text;
		closeOnButton = true;
		Show();
	}

	public void Show(string localizationKeyOfInfo, string LocalizationKeyOfButton, System.Action OnButtonEvent)
	{
		LocalizeProperty.enabled = true;
		LocalizeProperty.key = localizationKeyOfInfo;
		LocalizeProperty.OnLocalize();
		ButtonLocalize.enabled = true;
		ButtonLocalize.key = LocalizationKeyOfButton;
		ButtonLocalize.OnLocalize();
		OnButtonAction = OnButtonEvent;
		closeOnButton = false;
		Show();
	}

	public void OnButton()
	{
		if (closeOnButton)
			Close();
		else
			OnButtonAction();
	}
}
