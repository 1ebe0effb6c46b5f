using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The language table: config/Language, a tab-separated TextAsset whose first row names the
/// language of each column after the key (SystemLanguage names). A key with no text in a language
/// takes the English text; a key not in the table is shown as it is.
/// </summary>
public class LanguageConfManager
{
    private const string LanguageTablePath = "config/Language";

    private static LanguageConfManager instance;

    public static LanguageConfManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LanguageConfManager();
            }
            return instance;
        }
    }

    private readonly Dictionary<SystemLanguage, Dictionary<string, string>> table = new Dictionary<SystemLanguage, Dictionary<string, string>>();

    private LanguageConfManager()
    {
        TextAsset asset = Resources.Load<TextAsset>(LanguageTablePath);
        string[] lines = asset.text.Replace("\r", string.Empty).Split('\n');
        string[] header = lines[0].Split('\t');
        SystemLanguage[] columns = new SystemLanguage[header.Length];
        for (int c = 1; c < header.Length; c++)
        {
            columns[c] = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), header[c]);
            table[columns[c]] = new Dictionary<string, string>();
        }
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split('\t');
            for (int c = 1; c < cells.Length && c < columns.Length; c++)
            {
                if (cells[c].Length > 0)
                {
                    table[columns[c]][cells[0]] = cells[c].Replace("\\n", "\n");
                }
            }
        }
    }

    public string GetLanguageStrByKey(string key)
    {
        return GetStrByLanguage(key, LanguageMgr.Instance.CurLanguageType);
    }

    public string GetStrByLanguage(string key, SystemLanguage language)
    {
        if (key == null)
        {
            return null;
        }
        Dictionary<string, string> texts;
        string text;
        if (table.TryGetValue(language, out texts) && texts.TryGetValue(key, out text))
        {
            return text;
        }
        if (table.TryGetValue(SystemLanguage.English, out texts) && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
