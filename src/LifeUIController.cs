/*
 * Row of life icons built by Init and faded in and out as a group. Show fades every widget toward
 * 0.7 alpha for three seconds, and then Hide fades them to 0. RemoveALife, after a delay, plays a
 * break effect on the last icon. Showing and UnFillLife run on one static CoroutineAgent, which
 * the first Awake creates and all instances share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LifeUIController : MonoBehaviour
{
    public Transform Container;
    public GameObject LifePrefab;
    float ShowTime;
    float alpha;

    float speed=1;
    Coroutine showing;

    List<GameObject> lifes = new List<GameObject>();
    public List<UIWidget> widgets = new List<UIWidget>();

    private static CoroutineAgent agent = null;

    public void Awake()
    {
        if (agent == null)
        {
            GameObject go = new GameObject("CoroutineAgent");
            agent = go.AddComponent<CoroutineAgent>();
        }

        // The row starts hidden; Show reactivates it.
        gameObject.SetActive(false);
    }


    public void Show()
    {
        gameObject.SetActive(true);
        ShowTime = 3;
        // The running fades stop, so a second Show starts the three seconds again.
        if (showing != null)
            agent.StopCoroutine(showing);
        StopCoroutine("Hide");
        showing = agent.StartCoroutine(Showing());
    }

    void OnEnable()
    {
        
    }


    
    public void RemoveALife(float delay = 1)
    {
        // Invoke by name calls Removeing once after delay seconds; the default waits 1 second.
        Invoke("Removeing",delay);
    }


    public void Init(int Lifes)
    {
        for (int i = 0; i < Lifes; i++)
        {
            GameObject go = Instantiate(LifePrefab);
            go.transform.parent = Container;
            widgets.Add(go.GetComponent<UISprite>());
            // Depth 3 and a unit scale are set after reparenting, and the grid repositions once
            // all icons exist.
            go.GetComponent<UISprite>().depth = 3;
            go.transform.localScale = Vector3.one;
            lifes.Add(go);
        }
        Container.GetComponent<UIGrid>().repositionNow = true;

    }
    public void SetAlpha(float value)
    {
        alpha= value;
        for (int i = 0; i < widgets.Count; i++)
        {
            widgets[i].alpha = alpha;
        }
    }

    void Removeing()
    {
        if (lifes.Count > 0)
        {
            agent.StartCoroutine(UnFillLife(lifes[lifes.Count-1].GetComponent<UISprite>()));
            // The entry leaves the list at once, so a second removal targets the next icon while
            // the first still animates. Its widget stays in widgets and keeps fading with the
            // rest.
            lifes.RemoveAt(lifes.Count - 1);
            
        }
    }

    IEnumerator Showing()
    {
        while (ShowTime > 0)
        {
            // With speed 1, alpha climbs from 0 to 0.7 in 0.7 seconds and holds there for the rest
            // of the three seconds; Hide then takes 0.7 seconds more to reach 0.
            alpha = Mathf.MoveTowards(alpha, 0.7f, speed * Time.deltaTime);
            for (int i = 0; i < widgets.Count; i++)
            {
                widgets[i].alpha = alpha;
            }
            ShowTime -= Time.deltaTime;
            yield return null;
        }
        StartCoroutine("Hide");
    }

    IEnumerator Hide()
    {
        while (alpha>0)
        {
            alpha = Mathf.MoveTowards(alpha,0,speed*Time.deltaTime);
            for (int i = 0; i < widgets.Count; i++)
            {
                widgets[i].alpha = alpha;
            }
            yield return null;
        }
    }

    IEnumerator UnFillLife(UISprite sprite)
    {
        AudioSource source = sprite.GetComponent<AudioSource>();
        if(source!=null)
        source.Play();
        sprite.spriteName = "PoliceModeLifesBroken";
        yield return new WaitForSeconds(1);
        sprite.enabled = false;
    }
}
