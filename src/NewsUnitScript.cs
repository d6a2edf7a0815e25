/*
 * Fills one news page from a NewsData item. Init stores the data, reads the PageUnit that the
 * caller must already have added, and builds the body, title and image. The body is split into
 * label pieces that forward drags to the outer scroll view and releases to the page. The image
 * downloads asynchronously while LoadingObj is shown.
 */
using UnityEngine;
using UIExtensions;

public class NewsUnitScript : MonoBehaviour
{
	public UITexture NewsTexture;
	public Grid NewsContentGrid;
	public UILabel TitleLabel;
	public GameObject LoadingObj;
	
	[HideInInspector]
	public long NewsID;
	[HideInInspector]
	public GameObject ContentPrefab;
	private NewsMaster.NewsData data;
	private UIScrollView RootView;
	private PageUnit page;
	
	// Use this for initialization
	public void Init(NewsMaster.NewsData data, GameObject ContentPrefab, UIScrollView RootView)
	{
		this.ContentPrefab = ContentPrefab;
		this.data = data;
		this.RootView = RootView;
		NewsID = data.id;
		
		page = GetComponent<PageUnit>();
		
		FillInContent();
		SetTitle();
		LoadingObj.SetActive(true);
		HttpWebRequestSender.Instance.DownloadTexture(data.image_url, OnLoadedTexture);
	}
	
	private void FillInContent()
	{
		TransformHelper.ClearChildren(NewsContentGrid.transform);
		// Pieces are separated by '#' and empty ones are dropped, e.g. "A##B#" gives "A" and "B".
		string[] pieces = data.content.Split(new char[] {'#'}, System.StringSplitOptions.RemoveEmptyEntries);
		
		// Pieces are instantiated last first, so for "A#B" the B child is created before A.
		for (int i = pieces.Length - 1; i >= 0; i--)
		{
			GameObject piece = Instantiate(ContentPrefab);
			piece.transform.parent = NewsContentGrid.transform;
			piece.transform.localScale = Vector3.one;
			piece.transform.localPosition= Vector3.zero;
			
			// Takes the first label, including inactive ones; a prefab without a UILabel throws
			// here.
			UILabel label = piece.GetComponentsInChildren<UILabel>(true)[0];
			label.text = pieces[i];
			
			
			UIDragScrollView dragScroll = piece.AddComponent<UIDragScrollView>();
			dragScroll.scrollView = RootView;
			dragScroll.gameObject.AddComponent<OnPressFalseReciever>().onPressFalse.Add(new EventDelegate(page.OnChildrennUnPressed));
			
			dragScroll = label.gameObject.AddComponent<UIDragScrollView>();
			dragScroll.scrollView = RootView;
			dragScroll.gameObject.AddComponent<OnPressFalseReciever>().onPressFalse.Add(new EventDelegate(page.OnChildrennUnPressed));
			
		}
		NewsContentGrid.Reposition();
	}
	
	private void SetTitle()
	{
		TitleLabel.text = data.title;
	}
	private void OnLoadedTexture(Texture2D texture)
	{
		// These checks skip the update if the unit was destroyed before the download finished.
		if (NewsTexture != null)
		{
			NewsTexture.mainTexture = texture;
		}
		if (LoadingObj != null)
		{
			LoadingObj.SetActive(false);
		}
	}
}
