/*
 * Shows one achievement's icon, localized title and description, and its reward, and lets the
 * player claim that reward once the achievement is unlocked. Start reads everything from the
 * Achievements singleton for the configured type. SetLock and Award both end in UpdateUI, which
 * switches between the lock overlay, the claim button and the claimed marker.
 */
using UnityEngine;

public class AchievementCard : MonoBehaviour
{
    public Achievements.NotificationType type;

    public UISprite Icon;

    public UILabel TitleLabel;

    public GameObject LockObj;

    public UILabel DescLabel;

    public GameObject ClaimButton;
    public GameObject ClaimDoneObject;

    public UISprite RewardIcon;
    public UILabel RewardLabel;

    private bool locked = true;

    private ItemMaster.ItemComplex rewardObj;

    void Start()
    {

        // Without an Achievements instance, nothing is set up and rewardObj stays unassigned.
        if (Achievements.Instance != null)
        {
            Icon.spriteName = Achievements.Instance.Icons[type];            

            // Each dictionary entry holds one string per language, picked by languageIndex.
            TitleLabel.text = Localization.dictionary[Achievements.Instance.Keys[type]][Localization.languageIndex];        
           
            DescLabel.text = Localization.dictionary[Achievements.Instance.DescKeys[type]][Localization.languageIndex];

            rewardObj = Achievements.Instance.RewardDic[type];

            SetLock();
        }
    }

    public void OnRewardButton()
    {
        // The claim is saved and the item granted before the Google Play step, so the reward does
        // not depend on being logged in.
        Award();

        //  구글 업적달성 메시지
        if (!GooglePlayWrapper.IsInitialized)
        {
            GooglePlayWrapper.Init();
        }
        if (GooglePlayWrapper.IsLoggedIn)
        {
            GooglePlayWrapper.GiveAchievement(type);
        }
    }

    void Award()
    {
        Achievements.Instance.data[type].Claimed = true;

        // Claimed is set and persisted before the item is given, so the card shows as claimed
        // afterwards.
        Achievements.Instance.Save();

        ItemMaster.GiveItem(rewardObj.itemType, rewardObj.Count);

        UpdateUI();

    }


    void SetLock()
    {
        locked = Achievements.Instance.data[type] == false;
        UpdateUI();
    }

    void UpdateUI()
    {
        RewardIcon.spriteName = ItemMaster.GetIcon(rewardObj.itemType);
        RewardLabel.text = "X" + rewardObj.Count.ToString();

        // While locked, both claim controls stay hidden whatever Claimed holds.
        if (locked)
        {
            LockObj.SetActive(true);
            ClaimButton.SetActive(false);
            ClaimDoneObject.SetActive(false);
        }
        else
        {
            LockObj.SetActive(false);
            // The claim button and the done marker are exclusive: exactly one is shown for an
            // unlocked card.
            ClaimButton.SetActive(!Achievements.Instance.data[type].Claimed);
            ClaimDoneObject.SetActive(Achievements.Instance.data[type].Claimed);
        }
    }
}
