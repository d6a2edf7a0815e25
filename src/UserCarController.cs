/*
 * On Awake, prepares every car in the scene that has a CarMove. It calls Start on each car's tire
 * mark controllers, and any car tagged "Player" has its CarMove enabled and restarted and becomes
 * the target of both main-camera scripts. OnDestroy removes the root object of every CarMove car.
 */
using UnityEngine;
using System.Linq;


public class UserCarController : MonoBehaviour
{


    void OnDestroy()
    {
        var cars = FindObjectsOfType<CarMove>();
        foreach (var car in cars)
        {
            // Destroys each car's whole root hierarchy, not just the CarMove object.
            Destroy(car.transform.root.gameObject);
        }
    }

    void Awake()
    {
        var cars = FindObjectsOfType<CarMove>().ToList();
        foreach (var car in cars)
        {
            var tiremark = car.GetComponentsInChildren<TireMarkController>();
            foreach (var tire in tiremark)
            {
                // Start is called directly here, in addition to any call Unity makes.
                tire.Start();
            }

            // Camera.main must carry both CameraFixed and CameraScriptNew for this branch.
            if (car.tag == "Player")
            {
                car.enabled = true;
                car.Restart();
                // With a zoom-out start, the player car begins at a speed percent of 0.2.
                if (GameManager.Instance.ZoomOutStart)
                    car.CurrentPercentOfSpeed = 0.2f;
                Camera.main.GetComponent<CameraFixed>().target = car.transform;

                if (GameManager.Instance.ZoomOutStart)
                    Camera.main.GetComponent<CameraFixed>().ZoomOut(new Vector3(2f, 2.5f, -4f), 0.3f);
                Camera.main.GetComponent<CameraScriptNew>().target = car.transform;

            }

        }
    }

}
