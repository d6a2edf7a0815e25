/*
 * Sends this object's UISprite color to the assigned menu's current car.
 */
using UnityEngine;

public class ColorButton : MonoBehaviour {

    [HideInInspector]
    public ClassicGarageMenu menu;

    public void SetColor()
    {
        menu.SetColorToCurrentCar(GetComponent<UISprite>().color);
    }

}
