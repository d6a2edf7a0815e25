/*
 * In Awake, sets the CheckStar key on this object to HostageKey on hostage levels and to NoramlKey
 * otherwise.
 */
using UnityEngine;

public class ChangeCheckStarKey : MonoBehaviour
{
    public string NoramlKey;
    public string HostageKey;
    // Use this for initialization
    void Awake()
    {
        if (GameManager.Instance.careerState.HostageLevel)
        {
            GetComponent<CheckStar>().KEY = HostageKey;
        }
        else
        {
            GetComponent<CheckStar>().KEY = NoramlKey;
        }
    }


}
