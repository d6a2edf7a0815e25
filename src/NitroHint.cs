using UnityEngine;

/// <summary>
/// Reminds the player to use nitro: once the tank has been full and unused for Delay seconds, the
/// race HUD's warning shows the NITRO_HINT text, once a fill.
/// </summary>
public class NitroHint : MonoBehaviour
{
    public float Delay = 5;
    CarMove car;
    InGameUIController controller;
    float fullSince = -1;
    bool shown;

    void Start()
    {
        car = GetComponent<CarMove>();
    }

    void Update()
    {
        if (controller == null)
        {
            controller = FindObjectOfType<InGameUIController>();
            if (controller == null)
                return;
        }
        if (car.nitroInUse || car.nitroVolume < 1)
        {
            fullSince = -1;
            shown = false;
            return;
        }
        if (fullSince < 0)
            fullSince = Time.time;
        if (!shown && Time.time - fullSince > Delay)
        {
            shown = true;
            controller.WarningLabel.text = Localization.Get("NITRO_HINT");
            controller.LastWarningTime = Time.time;
        }
    }
}
