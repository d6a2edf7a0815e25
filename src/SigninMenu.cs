/*
 * Routes a new session by account state. A signed-in user gets this menu hidden and the main menu
 * unlocked. A validated user without an account gets a play-through id and the GuestSignin scene,
 * and one with an account starts a restore; both lock the main menu. A restore shows a connecting
 * overlay, saves user data and syncs the file with the server. afterSynk then shows the
 * nothing-to-restore panel on an OK reply without a "file" entry, or a no-connection popup on any
 * other status.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class SigninMenu : MonoBehaviour, IEzSaver
{
	public GameObject NothingToRestorePanel;
	/// <summary>
	/// Static, so it keeps its value across scenes and is left unchanged when the check hasn't
	/// validated.
	/// </summary>
	public static bool MainMenuLocked { get; private set; }
	private GameObject loading;
	
	void Awake()
	{
		if (UserManager.Instance.IsSignedin)
		{
			Close();
			MainMenuLocked = false;
		}
		if (CheckForHasAccount.IsValidated && !CheckForHasAccount.HasAccount && !UserManager.Instance.IsSignedin)
		{
			UserManager.Instance.CreatePlayThroughID(true);
			LevelChange.LoadLevelAsync("GuestSignin", true, true);
			MainMenuLocked = true;
		}
		else if (CheckForHasAccount.IsValidated && CheckForHasAccount.HasAccount && !UserManager.Instance.IsSignedin)
		{
			ResoreAccountButton();
			MainMenuLocked = true;
		}
		
	}
	
	public void NewUserButton()
	{
		LevelChange.LoadLevelAsync("GuestSignin", true, false);
	}
	
	public void ResoreAccountButton()
	{
		loading = (GameObject)Instantiate(Resources.Load("Prefabs/ConnectingUI"));
		UserManager.Instance.SaveToFile(true);
		FileHelper.SynkFileWithServer(afterSynk);
		
	}
	
	public void afterSynk(HttpPostResponseData Data)
	{
		// The sync callback can arrive after this menu is destroyed; then a destroyed object tests
		// false and nothing is done.
		if (!this) return;
		if (loading != null)
		{
			Destroy(loading);
		}
		if (Data.StatusCode == System.Net.HttpStatusCode.OK)
		{
			Dictionary<string, string> files = JsonConvert.DeserializeObject<Dictionary<string, string>>(Data.Response);
			// An OK reply that has a "file" entry takes no further action here.
			if (!files.ContainsKey("file"))
			{
				NothingToRestorePanel.SetActive(true);
				
			}
			
		}
		else //if Error
		{
			Instantiate(Resources.Load("Prefabs/NoInternetConnectionUI"));
		}
	}
	
	public void Close()
	{
		this.gameObject.SetActive(false);
	}
}
