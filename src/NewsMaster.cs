/*
 * Shows a news panel built from GetNewsUpdate.LastNews. Start hides the panel and, if news exists,
 * builds one grid unit per item and opens the panel on the first item whose id isn't in SeenNews.
 * When the drag panel reports a unit as seen, that id is saved and CurrentData drives the More
 * button. On Android the button launches the item's intent, and on other platforms it opens the
 * intent as a URL.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.Linq;
using UIExtensions;


public class NewsMaster : MonoBehaviour
{
	public class NewsData
	{
		public long id;
		public string storename;
		public string title;
		public string content;
		public string image_url;
		public string intent;
		public string extra;
		/// <summary>
		/// Action sent with the intent on Android; the VIEW action is used unless the data sets
		/// another.
		/// </summary>
		public string intentaction = "android.intent.action.VIEW";
	}
	
	public GameObject RootNewsObj;
	public GameObject ShowButton;
	public UIButton MoreButton;
	public GameObject NewsUnitPrefab;
	public GameObject NewsContent;
	public Grid Grid;
	public DraggablePanel dragPanel;
	public UIScrollView ScrollView;
	
	private NewsData[] data;
	private long IDToShow = -10;
	private NewsData CurrentData;

	
	// Use this for initialization
	void Start ()
	{
		Close();
		// Stays disabled until OnSeeNews selects an item that has an intent.
		MoreButton.isEnabled = false;
		if (GetNewsUpdate.LastNews != null && GetNewsUpdate.LastNews.NEWS != null && GetNewsUpdate.LastNews.NEWS.Length > 0)
		{
			dragPanel.OnSeenObj += OnSeeNews;
			data = GetNewsUpdate.LastNews.NEWS;
			
			bool newNewsExists = false;
			for (int i = 0; i < GetNewsUpdate.LastNews.NEWS.Length; i++)
			{
				if (!GetNewsUpdate.LastNews.SeenNews.Contains(GetNewsUpdate.LastNews.NEWS[i].id))
				{
					newNewsExists = true;
					IDToShow = GetNewsUpdate.LastNews.NEWS[i].id;
					break;
				}
			}
			
			if (newNewsExists)
			{
				Show();
			}
			
			FillInGrid();
			
		}
		else
		{
			// With no news, the button that toggles the panel is hidden.
			ShowButton.SetActive(false);
		}
	}
	
	private bool IsShown = false;
	public void Close()
	{
		IsShown = false;
		RootNewsObj.SetActive(false);
	}
	
	public void Show()
	{
		IsShown = true;
		RootNewsObj.SetActive(true);
	}
	
	public void OnNewsButton()
	{
		if (IsShown)
		{
			Close();
		}
		else
		{
			Show();
		}
	}
	
	public void OnMoreButton()
	{
		// Does nothing before any item has been seen, or when the seen item has no intent.
		if (CurrentData == null || string.IsNullOrEmpty(CurrentData.intent))
		{
			return;
		}
		
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidHelper.Instance.ImplicitIntent(CurrentData.intent, CurrentData.intentaction, CurrentData.extra);
		}
		else
		{
			Application.OpenURL(CurrentData.intent);
		}
	}
	
	private void GetNewsData()
	{
		HttpWebRequestSender.Instance.SendPostRequest("News/getnews","storename=" + VersionCheck.marketName, OnGotNews, true, false, 5000);
	}
	
	private void OnGotNews(HttpPostResponseData response)
	{
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
		{
			data = JsonConvert.DeserializeObject<NewsData[]>(response.Response);
			FillInGrid();
		}
	}
	
	private void FillInGrid()
	{
		// Old units are removed first, so a second call rebuilds the grid from data.
		TransformHelper.ClearChildren(Grid.transform);
		Transform ShownObj = null;
		
		for (int i = 0; i < data.Length; i++)
		{
			GameObject unit = Instantiate(NewsUnitPrefab);
			// Scale, position and rotation are reset after parenting so the grid's transform
			// doesn't distort the new unit.
			unit.transform.parent = Grid.transform;
			unit.transform.localScale = Vector3.one;
			unit.transform.localPosition = Vector3.zero;
			unit.transform.localEulerAngles = Vector3.zero;
			// PageUnit must exist before Init, because NewsUnitScript reads it there to wire its
			// content pieces.
			PageUnit page = unit.AddComponent<PageUnit>();
			page.draggable = dragPanel;
			unit.GetComponent<NewsUnitScript>().Init(data[i], NewsContent, ScrollView);
			if (data[i].id == IDToShow)
			{
				ShownObj = unit.transform;
			}
		}
		Grid.Reposition();
		dragPanel.SetUpIcons();
		// Arrange gets the unit matching IDToShow when one exists, and no target otherwise.
		if (ShownObj == null)
		{
			dragPanel.Arrange();
		}
		else
		{
			dragPanel.Arrange(ShownObj);
		}
	}
	
	private void OnSeeNews(GameObject SeenObj)
	{
		NewsUnitScript unit = SeenObj.GetComponent<NewsUnitScript>();
		// The file is saved only the first time an id is seen.
		if (!GetNewsUpdate.LastNews.SeenNews.Contains(unit.NewsID))
		{
			GetNewsUpdate.LastNews.SeenNews.Add(unit.NewsID);
			GetNewsUpdate.Save();
		}
		
		// First throws if data has no item with this id.
		NewsData curData = data.First(p => p.id == unit.NewsID);
		CurrentData = curData;
		if (string.IsNullOrEmpty(curData.intent))
		{
			MoreButton.isEnabled = false;
		}
		else
		{
			MoreButton.isEnabled = true;
		}
	}
}
