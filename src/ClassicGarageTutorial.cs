/*
 * Shows a one-time garage tutorial: the object stays visible only on the first visit recorded in
 * the saved car data, and nextHint steps through numbered child hints until the last one closes
 * the tutorial.
 */
using UnityEngine;

public class ClassicGarageTutorial : MonoBehaviour
{
    public int HintCount;
    private int HintId = 1;
    string hintNamePrefix = "GARAGEDEC";

    public void Start()
    {
        // Hidden by default so later visits never show it; the visited flag is saved at once, so
        // the tutorial appears only once.
        gameObject.SetActive(false);

        if (!CarsDataCollection.Instance.isVisited)
        {
            gameObject.SetActive(true);
            CarsDataCollection.Instance.isVisited = true;
            CarsDataCollection.Instance.SaveToFile();
        }
    }

    public void nextHint()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject hint = transform.GetChild(i).gameObject;
            if (hint.name == hintNamePrefix + HintId.ToString())
            {
                hint.SetActive(false);
            }
            else if (hint.name == hintNamePrefix + (HintId + 1).ToString())
            {
                hint.SetActive(true);
            }
        }

        // Example with HintCount 3: the third call raises HintId from 3 to 4, which equals
        // HintCount + 1, so the whole tutorial is hidden.
        HintId++;
        if (HintId == HintCount + 1)
        {
            this.gameObject.SetActive(false);
        }
    }
}
