using UnityEngine;

/// <summary>
/// One mission goal row in the race HUD: its text and a mark once the goal is met.
/// </summary>
public class DutyUI : MonoBehaviour
{
    public UILabel Label;
    public GameObject Mark;

    public void SetMarkState(bool done)
    {
        Mark.SetActive(done);
    }

    public void SetText(string text)
    {
        Label.text = text;
    }
}
