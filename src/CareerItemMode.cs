/*
 * In Awake, this object is deactivated when its Mode flags lack the current career mode. Wanted
 * mode requires the Wanted flag, every other mode requires Cop, and hostage levels also require
 * Hostage.
 */
using UnityEngine;
using System;

public class CareerItemMode : MonoBehaviour {

    [Flags]
    public enum Mode
    {
        /// <summary>
        /// These are bit flags, so Both is 3 and All is 7. On a hostage level, Both still
        /// deactivates the object because the Hostage bit (4) is missing.
        /// </summary>
        Wanted = 1 << 0 ,
        Cop = 1 << 1,
        Both = Wanted | Cop,
        Hostage = 4,
        All = Both | Hostage
    }

    public Mode mode = Mode.Both;

	void Awake () {

        if(GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            if((mode & Mode.Wanted) != Mode.Wanted)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if ((mode & Mode.Cop) != Mode.Cop)
            {
                gameObject.SetActive(false);
            }
        }

        if(GameManager.Instance.careerState.HostageLevel)
        {
            if ((mode & Mode.Hostage) != Mode.Hostage) { gameObject.SetActive(false); }
        }
	}
}
