/*
 * Sets up career level select. Start reads the cop or wanted save file, counts stars per level and
 * in total, and fills the two summary labels. It hands each CopLevelCard its stars, the total and
 * whether its level is unlocked. It then centers the scroll view, through the SetToCenter
 * coroutine, on the first level whose predecessor is not passed.
 */
using UnityEngine;
using System.Collections;
using System;

public class RestoreWaveStatues : MonoBehaviour, IEzSaver
{
    private int PassedLevels;
    private int Stars;


    public UILabel StarsLabel;
    public UILabel LevelLabel;
    public UIScrollView Scroll;

    private CareerSaveData data;

    /// <summary>
    /// Stars per level, indexed like the save elements and sized for 20 levels, as in the default
    /// data.
    /// </summary>
    private int[] StarsSpecific;
    private void Start()
    {
        StarsSpecific = new int[20];
        string fileName = "CopData";
        if (GameManager.Instance.careerGameMode == CareerGameMode.wanted)
        {
            fileName = "WantedData";
        }
        data = this.ReadFromFile<CareerSaveData>(fileName + ".data");
        // A save with no elements is replaced by 20 empty entries, which give no stars and unlock
        // only the first level.
        if (data.Elements == null)
        {
            data = GetDefaultData();
        }
        bool[] IsPassed = new bool[20];
        for (int i = 0; i < data.Elements.Length; i++)
        {
            // Each level gives up to three stars, one each for TaskDone, Time and Health, and Time
            // and Health count even when the task is not done. For example, TaskDone and Time true
            // with Health false gives 2 stars and one passed level.
            bool passed = data.Elements[i].TaskDone;
            StarsSpecific[i] = 0;
            if (passed)
            {
                PassedLevels++;
                Stars++;
                StarsSpecific[i]++;
                IsPassed[i] = true;

            }
            else
            {
                IsPassed[i] = false;
            }
            if (data.Elements[i].Time)
            {
                Stars++;
                StarsSpecific[i]+=1;
            }
            if (data.Elements[i].Health)
            {
                Stars++;
                StarsSpecific[i]+=1;
            }
        }
        SetUIProperties();
        CopLevelCard[] cards = GameObject.FindObjectsOfType<CopLevelCard>();
        bool Centered = false;
        for (int i = 0; i < data.Elements.Length; i++)
        {
            CopLevelCard card = Array.Find(cards, delegate (CopLevelCard x)
            {
                return x.WaveIndex == i;
            });
            if (card == null)
                continue;
            // The first level counts as unlocked because it has no predecessor.
            bool previousPassed = i - 1 >= 0 ? IsPassed[i - 1] : true;
            // With levels 0 to 2 passed and 3 not, this first triggers at i 4 and centers on card
            // 3, the first unpassed level.
            if (!Centered && !previousPassed && i > 0)
            {
                CopLevelCard centerCard = Array.Find(cards, delegate (CopLevelCard x)
                {
                    return x.WaveIndex == i - 1;
                });
                StartCoroutine("SetToCenter", centerCard.gameObject);
                Centered = true;
            }
            card.SetData(StarsSpecific[i], Stars, previousPassed);
        }

        // With no locked level, the view centers on the card of the highest level.
        if (!Centered && cards.Length > 0)
        {
            CopLevelCard centerCard = cards[0];
            foreach (CopLevelCard x in cards)
                if (x.WaveIndex > centerCard.WaveIndex) centerCard = x;
            StartCoroutine("SetToCenter", centerCard.gameObject);
            Centered = true;
        }
    }
    IEnumerator SetToCenter(GameObject target)
    {
        // The wait moves the centering to a later frame than Start.
        yield return new WaitForSeconds(0.01f);

        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(target);
        UIPanel panel = NGUITools.FindInParents<UIPanel>(target);
        // An enabled UICenterOnChild above the target does the centering, and a disabled one means
        // no centering. With none, a clipped panel springs so the target lands on its origin,
        // keeping the current position on any axis its scroll view cannot move.
        if (center != null)
        {
            if (center.enabled)
                center.CenterOn(target.transform);
        }
        else if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
            UIScrollView scrollView = panel.GetComponent<UIScrollView>();

            Vector3 offset = -panel.cachedTransform.InverseTransformPoint(target.transform.position);

            if (!scrollView.canMoveHorizontally)
                offset.x = panel.cachedTransform.localPosition.x;

            if (!scrollView.canMoveVertically)
                offset.y = panel.cachedTransform.localPosition.y;

            SpringPanel.Begin(panel.cachedGameObject, offset, 6f);
        }

    }

    private CareerSaveData GetDefaultData()
    {
        CareerSaveData defaults = new CareerSaveData();
        defaults.Elements = new CareerSaveDataElement[20];
        for (int i = 0; i < defaults.Elements.Length; i++)
        {
            defaults.Elements[i] = new CareerSaveDataElement();
        }
        return defaults;
    }

    void SetUIProperties()
    {
        // 20 levels at three stars each give the maximum of 60.
        StarsLabel.text = Stars.ToString() + "/60";
        LevelLabel.text = PassedLevels.ToString() + "/20";
    }

}
