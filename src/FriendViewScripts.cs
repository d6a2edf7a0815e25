using System.Collections;
using UnityEngine;

/// <summary>
/// One participant row of a challenge: avatar, name, best record, a crown for the top record and
/// a border for the player's own row.
/// </summary>
public class FriendViewScripts : MonoBehaviour
{
    public UITexture Avatar;
    public UILabel NameLabel;
    public UILabel ScoreLabel;
    public GameObject ScoreRootObject;
    public GameObject TopObject;
    public GameObject Border;
    [HideInInspector]
    public long UserId;

    float shownScore;

    public void Init(ChallengeMenu.PartcipandtData data, AvatarDB avatarDB, bool isTop)
    {
        UserId = data.user_id;
        NameLabel.text = data.nickname;
        Avatar.mainTexture = avatarDB.GetAvatar(data.avatar);
        ScoreRootObject.SetActive(data.highestrecord != null);
        shownScore = data.highestrecord ?? 0;
        ScoreLabel.text = shownScore.ToString("#,0");
        TopObject.SetActive(isTop);
    }

    public void ShowBorder()
    {
        Border.SetActive(true);
    }

    /// <summary>
    /// Counts the shown score up to score over seconds of unscaled time, playing source meanwhile.
    /// </summary>
    public void AnimateScoreTo(float score, float seconds, AudioSource source)
    {
        StopAllCoroutines();
        StartCoroutine(Animate(shownScore, score, seconds, source));
    }

    IEnumerator Animate(float from, float to, float seconds, AudioSource source)
    {
        ScoreRootObject.SetActive(true);
        if (source != null)
            source.Play();
        for (float t = 0; t < seconds; t += Time.unscaledDeltaTime)
        {
            ScoreLabel.text = Mathf.Lerp(from, to, t / seconds).ToString("#,0");
            yield return null;
        }
        shownScore = to;
        ScoreLabel.text = to.ToString("#,0");
        if (source != null)
            source.Stop();
    }
}
