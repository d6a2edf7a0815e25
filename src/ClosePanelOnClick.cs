/*
 * On click, destroys this object's topmost ancestor and everything beneath it.
 */
using UnityEngine;

public class ClosePanelOnClick : MonoBehaviour
{

    public void OnClick ()
    {
        Destroy(transform.root.gameObject);
    }

}
