/*
 * Labels the knockout reward by league type: "1" gives 16,000, "2" gives 32,000, and any other
 * value gives 80,000.
 */
using UnityEngine;

public class KnockoutRewardMoneyLabel : MonoBehaviour {

    void Awake()
    {
        GetComponent<UILabel>().text = GameManager.Instance.KnockoutLeagueType == "1" ? "16,000" : GameManager.Instance.KnockoutLeagueType == "2" ? "32,000" : "80,000";
    }
}
