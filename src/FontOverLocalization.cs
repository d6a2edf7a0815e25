/*
 * On OnLocalize, if enabled, sets the UILabel's true-type font to that of the first data entry
 * whose Language equals the current language. If no entry matches, the font is left unchanged.
 */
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
			FontOverLocalizationData match = data.FirstOrDefault(q => q.Language == Localization.language);

			if(match != null)
			GetComponent<UILabel>().trueTypeFont = match.font;
		}
	}
}

[System.Serializable]
public class FontOverLocalizationData
{
	public string Language;
	public Font font;
}
