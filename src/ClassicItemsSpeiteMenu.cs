/*
 * Shows an icon for each active boost. Timed items appear while their UTC expiry time is still in
 * the future, and the extra-life icon appears while any lives remain. The icons are checked each
 * time the menu is enabled or UpdateSprites is called.
 */
using UnityEngine;

public class ClassicItemsSpeiteMenu : MonoBehaviour
{
    public UISprite ExtraLifeSprite,
                    FullNitroVolumeSprite,
                    x2BrakeSprite,
                    x2CoinSprite,
                    x2NitroPowerSprite,
                    x2NitroVolumeSprite,
                    MoreSpeedOnStart;

    public UIGrid Grid;

    private void OnEnable()
    {
        UpdateSprites();
    }

    public void UpdateSprites()
    {
        // The item manager's clock check runs before any expiry time is read, so the comparisons
        // below see the item data as that check leaves it.
        ClassicItemManager.Instance.ClockManipulationCheck();
        var Items = ClassicItemManager.Instance.Items;
        FullNitroVolumeSprite.gameObject.SetActive(Items.FullNitroVolumeExpireTime > System.DateTime.UtcNow);
        x2BrakeSprite.gameObject.SetActive(Items.x2BrakeExpireTime > System.DateTime.UtcNow);
        x2CoinSprite.gameObject.SetActive(Items.x2CoinExpireTime > System.DateTime.UtcNow);
        x2NitroPowerSprite.gameObject.SetActive(Items.x2NitroPowerExpireTime > System.DateTime.UtcNow);
        x2NitroVolumeSprite.gameObject.SetActive(Items.x2NitroVolumeExpireTime > System.DateTime.UtcNow);
        ExtraLifeSprite.gameObject.SetActive(Items.ExtraLifes > 0);
        MoreSpeedOnStart.gameObject.SetActive(Items.MoreSpeedOnStartExpireTime > System.DateTime.UtcNow);

        // Hidden icons would leave gaps, so this flag asks the grid to rearrange its children on
        // its next update and close them up.
        Grid.repositionNow = true;
    }
}
