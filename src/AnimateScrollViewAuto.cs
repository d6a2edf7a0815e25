/*
 * Once StartScrolling runs, waits delay seconds, then moves this object's local position toward
 * TargetPos at speed units per second and invokes OnFinished once it is within 0.02 of the target.
 */
using UnityEngine;
using System.Collections;

public class AnimateScrollViewAuto :MonoBehaviour
{
    public float speed = 5;
    public Vector3 TargetPos;
    public float delay = 1;
    public UnityEngine.UI.Button.ButtonClickedEvent OnFinished;



    public void StartScrolling()
    {
        StartCoroutine(AnimatePos());
    }
    

    IEnumerator AnimatePos()
    {
        // The delay counts down in unscaled time and is never restored, so a later StartScrolling
        // starts moving at once.
        while(delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            yield return null;
        }

        
        while(true)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition , TargetPos , speed * Time.deltaTime);
            if (Vector3.Distance(transform.localPosition, TargetPos) < 0.02f)
            {
                if(OnFinished != null)
                    OnFinished.Invoke();

                break;
            }
            yield return null;
        }
    }
}
