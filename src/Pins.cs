/*
 * Spike strip. It plays UsedClip once when spawned. The first Enemy-tagged collider with a CarMove
 * to enter its trigger loses 0.6 of CurrentPercentOfSpeed and has EnemyHealth.ModifyHealth called
 * with 20. The strip then destroys itself after 2 seconds.
 */
using UnityEngine;

public class Pins : MonoBehaviour {

      public AudioClip UsedClip;
      public float DecreaseIntensity = 0.6f;
      public float HealthDamage = 20;
      private bool Runned = false;

	// Use this for initialization
      void Start()
      {
          if (UsedClip != null) { GetComponent<AudioSource>().PlayOneShot(UsedClip); }
      }

      void OnTriggerEnter(Collider other)
      {
          // Runned makes the strip single-use, so cars that enter during the 2-second delay are
          // ignored.
          if (Runned) { return; }

          CarMove carmove = other.GetComponent<CarMove>();
          if(carmove != null && other.CompareTag("Enemy"))
          {
              Runned = true;
              carmove.CurrentPercentOfSpeed -= DecreaseIntensity;
              EnemyHealth health = other.GetComponent<EnemyHealth>();
              health.ModifyHealth(HealthDamage);
              if (GetComponent<AudioSource>() != null) { GetComponent<AudioSource>().Play(); }

              Destroy(gameObject, 2);
          }
      }

}
