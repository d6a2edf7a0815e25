/*
 * Singleton that keeps each active UIRoot's top-level object found at Start, except those carrying
 * Achievements, as a menu keyed by that object's name. It deactivates every menu but defaultMenu,
 * and Show switches to one menu while deactivating all others. Instance throws until some
 * MenuManager has run Awake, so callers need one in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour
{
	public string defaultMenu;
	[HideInInspector]
	public Dictionary<string, GameObject> Menus = new Dictionary<string, GameObject>();
	
	private static MenuManager instance;
	public static MenuManager Instance
	{
		get
		{
			if (instance != null)
			{
				return instance;
			}
			else 
			{	
				throw new System.Exception("There is no MenuManager in this scene.");
			}
		}
	}
	
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// Destroy(this) removes only this component, so its GameObject stays and the first
			// instance stays registered.
			Destroy(this);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		UIRoot[] roots = FindObjectsOfType<UIRoot>();
		for (int i = 0; i < roots.Length; i++)
		{
			if (roots[i].transform.root.GetComponent<Achievements>() != null)
			{
				continue;
			}
			
			// Add throws if two UIRoots share a root or two roots have the same name.
			Menus.Add(roots[i].transform.root.name, roots[i].transform.root.gameObject);
			if (roots[i].transform.root.name != defaultMenu)
			{
				roots[i].transform.root.gameObject.SetActive(false);
			}
		}
	}
	
	public void Show(string MenuName)
	{
		if (!Menus.ContainsKey(MenuName))
		{
			// An unknown name throws before any menu is touched, so the current menu stays
			// visible.
			throw new System.Exception(MenuName + " Menu was not found.");
		}
		
		foreach (KeyValuePair<string, GameObject> kvp in Menus)
		{
			if (kvp.Key == MenuName)
			{
				kvp.Value.SetActive(true);
				// A menu without a Show receiver is still activated, and no error is raised.
				kvp.Value.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				kvp.Value.SetActive(false);
			}
		}
	}
}
