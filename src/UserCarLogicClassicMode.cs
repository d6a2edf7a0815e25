/*
 * Crash handling with no extra lives. A crash marks the car crashed and starts a 3.5 s wait. The
 * wait then clears the flag and shows the "SaveMeUI" menu. A level load clears the flag and stops
 * any pending wait.
 */
using UnityEngine;
using System.Collections;

public class UserCarLogicClassicMode : UserCarBaseCollisionHandler
{

    CarMove myCar;
    protected override void Awake()
    {
        myCar = GetComponent<CarMove>();
        base.Awake();
    }
    public override void OnCrashed()
    {
        myCar.Crach();
        Crached = myCar.Crached;
        // While a wait is pending, further crashes do not queue another menu.
        if (!isRestarting)
            StartCoroutine("ResetGame");
    }

    protected override void OnLevelWasLoaded(int lvl)
    {
        base.OnLevelWasLoaded(lvl);
        ResetToDefault();
    }

    void ResetToDefault()
    {
        isRestarting = false;
        // isRestarting is cleared along with the stop, otherwise later crashes would never open
        // the menu.
        StopAllCoroutines();
    }

    bool isRestarting = false;
    IEnumerator ResetGame()
    {
        isRestarting = true;
        
        yield return new WaitForSeconds(3.5f);
        Crached = false;
        MenuManager.Instance.Show("SaveMeUI");
        isRestarting = false;
    }


}
