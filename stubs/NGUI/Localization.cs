// Replacement for NGUI's Localization and UILocalize: the table is Resources/Localization (CSV: KEY, then one column a language).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static Dictionary<string, string[]> mDictionary;
    static string[] mLanguages;
    static string mLanguage;
    static int mIndex;

    public static Dictionary<string, string[]> dictionary { get { Load(); return mDictionary; } }
    public static string[] knownLanguages { get { Load(); return mLanguages; } }
    public static int languageIndex { get { Load(); return mIndex; } }

    // The choice is kept in PlayerPrefs "Language"; setting it sends "OnLocalize" to every object.
    public static string language
    {
        get
        {
            Load();
            return mLanguage;
        }
        set
        {
            Load();
            int i = System.Array.IndexOf(mLanguages, value);
            if (i < 0) return;
            mIndex = i;
            mLanguage = value;
            PlayerPrefs.SetString("Language", value);
            HashSet<GameObject> sent = new HashSet<GameObject>();
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (sent.Add(b.gameObject)) b.gameObject.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public static string Get(string key)
    {
        string[] values;
        return key != null && dictionary.TryGetValue(key, out values) && mIndex < values.Length ? values[mIndex] : key;
    }

    static void Load()
    {
        // The table is read once per process and never reloaded, and no other source can be merged
        // in, as NGUI's Localization allows.
        if (mDictionary != null) return;
        mDictionary = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        List<string[]> rows = ParseCsv(asset != null && asset.text != null ? asset.text : "");
        mLanguages = rows.Count > 0 ? rows[0][1..] : new string[0];
        for (int i = 1; i < rows.Count; i++)
        {
            mDictionary[rows[i][0]] = rows[i][1..];
        }
        mIndex = System.Math.Max(0, System.Array.IndexOf(mLanguages, PlayerPrefs.GetString("Language", "")));
        mLanguage = mLanguages.Length > 0 ? mLanguages[mIndex] : "";
    }

    // Quoted fields may hold commas, line breaks and doubled quotes.
    static List<string[]> ParseCsv(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        text = text.TrimStart('\uFEFF') + "\n";
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                else quoted = false;
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',' || c == '\n')
            {
                row.Add(field.ToString());
                field.Clear();
                if (c == '\n')
                {
                    if (row.Count > 1) rows.Add(row.ToArray());
                    row.Clear();
                }
            }
            else if (c != '\r')
            {
                field.Append(c);
            }
        }
        return rows;
    }
}

// Sets its label's text to the key's text on Start and on "OnLocalize"; an empty key leaves the text alone.
public class UILocalize : MonoBehaviour
{
    public string key;

    void Start()
    {
        OnLocalize();
    }

    public void OnLocalize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
    }
}
