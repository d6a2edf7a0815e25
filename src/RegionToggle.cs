/*
 * In Awake, activates one of two objects by the static CarsDataCollection region: the
 * international one for International, the Persian one for any other value.
 */
using UnityEngine;

public class RegionToggle : MonoBehaviour
{
    public GameObject InternationalObj;
    public GameObject PersianObj;

    private void Awake()
    {
        if (CarsDataCollection.Region == ZenvoTor.Region.International)
        {
            InternationalObj.SetActive(true);
            PersianObj.SetActive(false);
        }
        else
        {
            InternationalObj.SetActive(false);
            PersianObj.SetActive(true);
        }
    }
}
