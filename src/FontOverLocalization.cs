using System.Linq;
using UnityEngine;

public class FontOverLocalization : MonoBehaviour 
{
	public FontOverLocalizationData[] data;

	void Start () 
	{
	}
	
	void OnLocalize () 
	{
		if(enabled)
		{
			// Matches Localization.language exactly; with no match the label keeps its current
			// font.
			FontOverLocalizationData temp = data.FirstOrDefault(q => q.Language == Localization.language);

			if(temp != null)
			GetComponent<UILabel>().trueTypeFont = temp.font;
		}
	}
}

[System.Serializable]
public class FontOverLocalizationData
{
	public string Language;
	public Font font;
}
