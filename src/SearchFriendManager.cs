/*
 * Shows friend search results. UpdateData empties the grid, then adds one FriendAddUnit per
 * result. Each unit scales down from double size and fades in, and the grid animates the units
 * into place.
 */
using UnityEngine;

public class SearchFriendManager : MonoBehaviour
{
    public UIGrid Grid;
    public GameObject UIUnitPrefab;
   
    AvatarDB avatarDB;

    void Start()
    {
        avatarDB = FindObjectOfType<AvatarDB>();
    }

    /// <summary>
    /// Walks the children from last to first and destroys every existing row; Destroy takes effect
    /// at the end of the frame.
    /// </summary>
    void ClearList()
    {
        Transform parent = Grid.transform;
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }

    public void UpdateData(FriendMenu.FriendResponse<FriendMenu.FriendUnit> data)
    {
        if (Grid == null)
        {
            return;
        }

        ClearList();

        // UpdateData can be called before Start has run, so the AvatarDB lookup is done here on
        // demand.
        if(avatarDB == null)
        {
            Start();
        }

        for (int i = 0; i < data.data.Length; i++)
        {
            GameObject unit = Instantiate(UIUnitPrefab);
            unit.transform.SetParent(Grid.transform);
            unit.transform.localScale = Vector3.one;
            unit.transform.localPosition = Vector3.zero;

            TweenScale scaleTween = unit.AddComponent<TweenScale>();
            scaleTween.from = Vector3.one * 2.0f;
            scaleTween.to = Vector3.one;
            scaleTween.delay = 0.1f;
            scaleTween.duration = 0.6f;

            TweenAlpha alphaTween = unit.AddComponent<TweenAlpha>();
            alphaTween.from = 0f;
            alphaTween.to = 1f;
            alphaTween.delay = 0f;
            alphaTween.duration = 0.7f;

            
            // The third argument is one-based: the first result gets 1.
            unit.GetComponent<FriendAddUnit>().Init(data.data[i], avatarDB, i+1);
        }

        Grid.animateSmoothly = true;
        Grid.repositionNow = true;
    }
}
