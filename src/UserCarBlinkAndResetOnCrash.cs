/*
 * Crash handling that lets the player carry on a number of times. Each crash costs one life, and
 * if no recovery is running it waits 2.5 s, then has UserCarBlinkTillEmptySpace blink the car
 * until there is room. When lives run out, the end of that blink swaps this component for
 * UserCarLogicClassicMode.
 */
using System.Collections;
using UnityEngine;

public class UserCarBlinkAndResetOnCrash : UserCarBaseCollisionHandler
{
    CarMove myCar;

    /// <summary>
    /// With the int.MaxValue default, lives effectively never run out unless the value is set
    /// lower.
    /// </summary>
    public int LifeCount = int.MaxValue;

    bool ShouldDestroy = false;

    protected override void Awake()
    {
        myCar = GetComponent<CarMove>();
        base.Awake();
    }

    void Start()
    {
        // Catches a LifeCount set below 1 before any crash has happened.
        CheckLife();
    }

    public override void OnCrashed()
    {
        myCar.Crach();
        // Copying CarMove's crashed state makes the base class ignore collisions meanwhile.
        Crached = myCar.Crached;

        LifeCount--;

        CheckLife();

        // A crash during a recovery still costs a life but does not start a second recovery.
        if (!IsBlinking)
        {
            IsBlinking = true;
            // Started by name so that ResetToDefault can stop it by name.
            StartCoroutine("UnCrash");
        }

    }

    bool IsBlinking = false;
    IEnumerator UnCrash()
    {
        UserCarBlinkTillEmptySpace blink = GetComponent<UserCarBlinkTillEmptySpace>();
        if (blink == null)
            blink = gameObject.AddComponent<UserCarBlinkTillEmptySpace>();

        yield return new WaitForSeconds(2.5f);
        // Clearing Crached here lets collisions register again while the car is still blinking.
        Crached = false;

        // Removed before it is added, so the handler runs once however many crashes there were.
        blink.OnBlinkingEnd -= OnBlinkingEnd;
        blink.OnBlinkingEnd += OnBlinkingEnd;
        blink.BlinkAndReset();
    }

    protected override void OnLevelWasLoaded(int lvl)
    {
        base.OnLevelWasLoaded(lvl);
        ResetToDefault();

    }
    void ResetToDefault()
    {
        IsBlinking = false;
        StopCoroutine("UnCrash");
    }

    void OnBlinkingEnd()
    {
        IsBlinking = false;
        if(ShouldDestroy)
        {
            // Unsubscribing before Destroy stops the blink component from calling back into the
            // removed handler.
            GetComponent<UserCarBlinkTillEmptySpace>().OnBlinkingEnd -= OnBlinkingEnd;
            gameObject.AddComponent<UserCarLogicClassicMode>();
            Destroy(this);
        }
    }

    void CheckLife()
    {
        if (LifeCount < 1)
        {
            ShouldDestroy = true;
        }
    }
}
