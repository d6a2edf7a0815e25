/*
 * Sets the sibling CharacterCard's prefab and the shown texture to the wanted assets in wanted
 * mode and to the cop assets in any other mode. It runs in Awake, so the choice is in place before
 * Start methods run.
 */
using UnityEngine;
public class CharacterCardDataChanger : MonoBehaviour
{
    public DynamicGameObject WantedPrefab;
    public DynamicGameObject CopPrefab;
    public UITexture texture;
    public Texture WantedTexture;
    public Texture CopTexture;

    private void Awake()
    {
        CharacterCard card = this.GetComponent<CharacterCard>();

        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            card.CharacterPrefab = WantedPrefab;
            texture.mainTexture = WantedTexture;
        }
        else
        {
            card.CharacterPrefab = CopPrefab;
            texture.mainTexture = CopTexture;

        }

    }
}
