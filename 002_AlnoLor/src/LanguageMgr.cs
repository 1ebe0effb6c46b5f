using UnityEngine;

/// <summary>
/// Holds the language the game shows, taken from the device language. The Chinese variants are
/// one language to the game, as the code compares against SystemLanguage.Chinese.
/// </summary>
public class LanguageMgr
{
    private static LanguageMgr instance;

    public static LanguageMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LanguageMgr();
            }
            return instance;
        }
    }

    public SystemLanguage CurLanguageType { get; private set; }

    private LanguageMgr()
    {
        SystemLanguage language = Application.systemLanguage;
        if (language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
        {
            language = SystemLanguage.Chinese;
        }
        CurLanguageType = language;
    }
}
