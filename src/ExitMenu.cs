/*
 * Quits the app, optionally after having the scene's MainMenu rate the app, or hides this menu.
 */
using UnityEngine;

public class ExitMenu : MonoBehaviour {

	public void ExitWithoutRate ()
    {
        Application.Quit();
    }

    public void RateAndExit()
    {
        MainMenu menu = FindObjectOfType<MainMenu>();
        menu.Give = false;
        menu.RateApp();

        Application.Quit();
    }

    public void Cloce()
    {
        gameObject.SetActive(false);
    }

}
