/*
 * At start, reads saved news content from "NewNews.data" and posts a request for the latest news.
 * An OK response has its JSON array stored in NEWS, and the whole content is written back to the
 * same file. Any other status leaves the stored news unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class GetNewsUpdate : MonoBehaviour, IEzSaver
{
	[System.Serializable]
	public class newsContent
	{
		public List<long> SeenNews = new List<long>();
		public NewsMaster.NewsData[] NEWS;
	}
	
	public static newsContent LastNews = null;
	// Use this for initialization
	void Start ()
	{
		LastNews = this.ReadFromFile<newsContent>("NewNews.data");
		GetLatestNews();
	}
	
	public static void GetLatestNews()
	{
		HttpWebRequestSender.Instance.SendPostRequest("News/getnews", "storename=" + VersionCheck.marketName + "&version=" + VersionCheck.Version + "&version=" + VersionCheck.Version.ToString(), GetNews, true, false, 5000);
	}
	
	static void GetNews(HttpPostResponseData Data)
	{
		if(Data.StatusCode != System.Net.HttpStatusCode.OK)
		{
			return;
		}
		
		// Only NEWS is replaced, so the SeenNews ids read from the file are saved again with the
		// new news.
		LastNews.NEWS = JsonConvert.DeserializeObject<NewsMaster.NewsData[]>(Data.Response);
		GetNewsUpdate.Save();
	}
	
	public static void Save()
	{
		EzSaverExtension.WriteToFile<newsContent>(null, GetNewsUpdate.LastNews, "NewNews.data", false);
	}
}
