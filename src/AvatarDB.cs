using UnityEngine;

/// <summary>
/// The avatar pictures; an avatar is saved and sent as its index in Avatars.
/// </summary>
public class AvatarDB : MonoBehaviour
{
    public Texture2D[] Avatars;

    /// <summary>
    /// An index outside the list gives the first avatar.
    /// </summary>
    public Texture2D GetAvatar(int index)
    {
        if (index < 0 || index >= Avatars.Length)
        {
            index = 0;
        }
        return Avatars[index];
    }

    public Texture2D GetAvatar(string index)
    {
        int i;
        int.TryParse(index, out i);
        return GetAvatar(i);
    }
}
