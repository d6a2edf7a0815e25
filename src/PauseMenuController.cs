/*
 * Resume shows the in-game UI and a countdown whose end calls GameManager.Resume; removing the
 * handler first keeps it subscribed once.
 */
using UnityEngine;

public class PauseMenuController : FinalScoreMenu
{	
	void Awake()
	{
	}
	
	public void ResumeButton()
	{
		MenuManager.Instance.Show("InGameUI");
		CountdownAnimation.Instance.EndEvent -= new CountdownEndDelegate(GameManager.Instance.Resume);
		CountdownAnimation.Instance.EndEvent += new CountdownEndDelegate(GameManager.Instance.Resume);
		CountdownAnimation.Instance.Show ();
	}
}
