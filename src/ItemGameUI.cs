/*
 * Button for one item: a click runs the assigned action if one is set. The other methods set the
 * icon, count text and background alpha.
 */
using UnityEngine;

public class ItemGameUI : MonoBehaviour
{
    public UISprite Icon;
    public UILabel CountLabel;
    public UISprite BaeSpr;
    public System.Action action;
    void Start()
    {
        BaeSpr = GetComponent<UISprite>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick()
    {
        if (action != null)
        {
            action();
        }
    }

    public void ChangeSprite(string spriteName)
    {
        Icon.spriteName = spriteName;
    }

    public void SetCount(int count)
    {
        CountLabel.text = count.ToString();
    }
    /// <summary>
    /// Calls Start itself when the background sprite is not fetched yet.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (BaeSpr == null)
        {
            Start();
        }
        BaeSpr.alpha = alpha;
    }
}
