/*
 * In Start, sets the UITexture's texture to the wanted texture in wanted mode and to the cop
 * texture otherwise, using a UITexture on the same object when none is assigned.
 */
using UnityEngine;
public class UITextureChange : MonoBehaviour
{
    public Texture WantedTexture;
    public Texture CopTexture;
    public UITexture RefrenceTexture;
    private void Start()
    {
        if (RefrenceTexture == null)
            RefrenceTexture = GetComponent<UITexture>();
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            RefrenceTexture.mainTexture = WantedTexture;
        }
        else
        {
            RefrenceTexture.mainTexture = CopTexture;
        }
    }
}
