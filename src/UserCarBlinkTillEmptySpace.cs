/*
 * After a crash, blinks the car until the space around it is clear of colliders, then restores it.
 * BlinkAndReset moves the object to layer 8, un-crashes the car and starts a toggle loop. After at
 * least 2 s it waits each physics step until a capsule along the car finds no collider in layer
 * mask 512. It then stops toggling, restores the saved layer and raises OnBlinkingEnd.
 * RenderersStatus tracks whether the last toggle left the renderers shown, so the end step and
 * ResetToDefault can flip them back once.
 */
using UnityEngine;
using System.Collections;

public class UserCarBlinkTillEmptySpace : MonoBehaviour
{

    public delegate void OnBlinkingEndDelegate();
    /// <summary>
    /// Multicast delegate that callers add to or remove from with += and -=. It is null when no
    /// handler is attached, hence the check before it is raised.
    /// </summary>
    public OnBlinkingEndDelegate OnBlinkingEnd;
    Bounds myBounds;

    Transform myTransform;
    Renderer[] myRenders;
    bool RenderersStatus = true;
    int defaultLayer;

    CarMove myCar;

    #region Blink

    void Awake()
    {
        myCar = GetComponent<CarMove>();
        var renderers = GetComponentsInChildren<Renderer>();
        // Renderers with a HeadLightController never blink.
        myRenders = System.Array.FindAll(renderers, p => p.GetComponent<HeadLightController>() == null);
        // The world-space bounds are captured once here; only extents.z is used later, to size the
        // capsule.
        myBounds = GetComponent<Collider>().bounds;

        myTransform = this.transform;

        // The layer at Awake is the one both end paths restore.
        defaultLayer = this.gameObject.layer;
    }


    void OnLevelWasLoaded(int lvl)
    {
        ResetToDefault();
    }

    void ResetToDefault()
    {
        StopAllCoroutines();

        gameObject.layer = defaultLayer;

        if (RenderersStatus)
            return;


        // On Good quality, renderers carrying QualityActiveSelf are skipped. The blink loop and
        // the end step use the same filter, so the flip here undoes the toggles for the same set.
        if (GameSettings.Instance.data.qulityType == QualityType.Good)
        {
            for (int i = 0; i < myRenders.Length; i++)
            {
                if (myRenders[i].GetComponent<QualityActiveSelf>() != null)
                    continue;

                myRenders[i].enabled = !myRenders[i].enabled;
            }
        }
        else
        {
            for (int i = 0; i < myRenders.Length; i++)
            {
                myRenders[i].enabled = !myRenders[i].enabled;
            }
        }

        RenderersStatus = !RenderersStatus;

    }
    public void BlinkAndReset()
    {
        StartCoroutine("BlinkAndResetCo");
    }

    IEnumerator BlinkAndResetCo()
    {
        gameObject.layer = 8;
        myCar.UnCrash();
        StartCoroutine("blink");
        // The 2 s blink always runs, even if the space is already clear.
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(WaitForEmptyPlace());
        StopCoroutine("blink");

        gameObject.layer = defaultLayer;

        // Raised before the renderers are restored, in the same frame.
        if (OnBlinkingEnd != null)
            OnBlinkingEnd();

        // If the last toggle left the car visible nothing more is needed; otherwise one more flip
        // shows it.
        if (RenderersStatus)
            yield break;


        if (GameSettings.Instance.data.qulityType == QualityType.Good)
        {
            for (int i = 0; i < myRenders.Length; i++)
            {
                if (myRenders[i].GetComponent<QualityActiveSelf>() != null)
                    continue;
                myRenders[i].enabled = !myRenders[i].enabled;
            }
        }
        else
        {
            for (int i = 0; i < myRenders.Length; i++)
            {
                myRenders[i].enabled = !myRenders[i].enabled;
            }
        }

        RenderersStatus = !RenderersStatus;


    }



    IEnumerator blink()
    {
        while (true)
        {

            if (GameSettings.Instance.data.qulityType == QualityType.Good)
            {
                for (int i = 0; i < myRenders.Length; i++)
                {
                    if (myRenders[i].GetComponent<QualityActiveSelf>() != null)
                        continue;
                    myRenders[i].enabled = !myRenders[i].enabled;
                }
            }
            else
            {
                for (int i = 0; i < myRenders.Length; i++)
                {
                    myRenders[i].enabled = !myRenders[i].enabled;
                }
            }
            RenderersStatus = !RenderersStatus;
            // 0.15 s between flips, so the 2 s minimum gives about 13 flips.
            yield return new WaitForSeconds(.15f);
        }


    }



    IEnumerator WaitForEmptyPlace()
    {
        do
        {
            yield return new WaitForFixedUpdate();
        }
        // The capsule runs from extents.z + 0.5 behind the car to the same distance ahead, with
        // radius 2. Example: extents.z 2 gives ends 2.5 m each way. The do-while always waits at
        // least one fixed step.
        while (Physics.CheckCapsule(myTransform.position + (myBounds.extents.z + 0.5f) * Vector3.back,
                                    myTransform.position + (myBounds.extents.z + 0.5f) * Vector3.forward, 2f,
                                   512));
    }
    #endregion

}
