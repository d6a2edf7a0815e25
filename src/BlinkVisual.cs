/*
 * Toggles a car's renderers on and off for a set time, then leaves them visible. Awake caches the
 * renderers once. Blink restarts the Blinking coroutine, which moves the object to the Water layer
 * while it runs and back to Traffic at the end. Reset cancels a running blink and restores the
 * same end state. RenderersVisible is the shared flag that both paths read and flip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class BlinkVisual : MonoBehaviour
{


    List<Renderer> renderers;

    public float EachBlinkDelay = 0.2f;


    bool RenderersVisible = true;

    void Awake()
    {
        // Renderers on objects with a HeadLightController, and renderers whose name contains
        // "shadow" in any letter case, are left out, so blinking never touches them.
        renderers = GetComponentsInChildren<Renderer>().Where((r) => r.GetComponent<HeadLightController>() == null && 
                                                     !r.name.ToLower().Contains("shadow")).ToList();

    }

    public void Blink(float BlinkTime)
    {
        // Stopping first means a second Blink call restarts the timer rather than running two
        // toggle loops that would fight each other.
        StopAllCoroutines();
        StartCoroutine(Blinking(BlinkTime));
    }

    public void Reset()
    {
        StopAllCoroutines();
        gameObject.layer = LayerMask.NameToLayer("Traffic");

        // When the renderers are already visible, restoring the layer is all that is needed.
        if (RenderersVisible)
            return;
        RenderersVisible = !RenderersVisible;
        for (int i = 0; i < renderers.Count; i++)
        {

            renderers[i].enabled = RenderersVisible;
        }
    }
    IEnumerator Blinking(float BlinkTime)
    {
        float t = 0;


        gameObject.layer = LayerMask.NameToLayer("Water");//Avoids ray casting problems when switching rapidly between blinks.

        while (t < BlinkTime)
        {

            RenderersVisible = !RenderersVisible;
            for (int i = 0; i < renderers.Count; i++)
            {

                renderers[i].enabled = RenderersVisible;
            }
            // t advances only while timeScale is above zero, so a paused game does not use up
            // blink time. Example: BlinkTime 2 with a delay of 0.2 gives roughly ten toggles.
            t += EachBlinkDelay * (Time.timeScale > 0 ? 1 : 0);
            yield return new WaitForSeconds(EachBlinkDelay);
        }

        // After an odd number of toggles the renderers end hidden, so they are flipped back on
        // once here.
        if (!RenderersVisible)
        {
            RenderersVisible = !RenderersVisible;
            for (int i = 0; i < renderers.Count; i++)
            {

                renderers[i].enabled = RenderersVisible;
            }
        }
        gameObject.layer = LayerMask.NameToLayer("Traffic");

    }
}
