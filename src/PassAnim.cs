/*
 * Shrinks this object from LargScale to scale 1 once StartTime seconds have passed since the level
 * loaded. On the first shrinking frame it enables the sprite and the listed behaviours, and it
 * plays an attached sound when the scale lands on 1.
 */
using UnityEngine;
public class PassAnim : MonoBehaviour
{
    public UISprite sprite;
    public MonoBehaviour[] ToActive;
    public float LargScale = 10;
    public float MinSpeed = 0.5f;
    public float Tendency = 0.5f;
    public float StartTime = 6;
    private bool activated=false;
    private float current;
    private void Start()
    {
        current = LargScale;
        transform.localScale = Vector3.one * current;
        sprite = GetComponent<UISprite>();
    }
    private void Active()
    {
        if (sprite != null)
        {
            sprite.enabled = true;
        }
        activated = true;
        if (ToActive == null)
            return;
        for (int i = 0; i < ToActive.Length; i++)
        {
            ToActive[i].enabled = true;
        }
    }
    private void Update()
    {
        if (current != 1&&Time.timeSinceLevelLoad>StartTime)
        {
            if (!activated)
                Active();

            // The step per frame is (current - 1) / Tendency, at least MinSpeed, scaled by
            // timeScale. From 10 with Tendency 20 the step is 0.5, so current becomes 9.5; with
            // Tendency 0.5 the step is 18, so current snaps to 1 in one frame.
            float speed = current - 1;
            speed /= Tendency;
            speed = Mathf.Max(MinSpeed, speed);
            speed *= Time.timeScale;
            current -= speed;
            if (current < 1)
            {
                current = 1;
                if (GetComponent<AudioSource>() != null)
                    GetComponent<AudioSource>().Play();
                // Disabling the component stops Update once the scale rests at 1.
                enabled = false;
                

            }
          
            transform.localScale = Vector3.one * current;
            
        }

    }
}
