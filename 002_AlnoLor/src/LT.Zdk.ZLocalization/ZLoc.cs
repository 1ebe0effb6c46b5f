namespace LT.Zdk.ZLocalization
{
    /// <summary>
    /// Localized text by table and key, from the game's language table. T2 fills each "{name}" of
    /// the text from args given as name, value, name, value, ...
    /// </summary>
    public static class ZLoc
    {
        public static string T(string table, string key)
        {
            return LanguageConfManager.Instance.GetLanguageStrByKey(key);
        }

        public static string T2(string table, string key, object[] args)
        {
            string text = T(table, key);
            for (int i = 0; i + 1 < args.Length; i += 2)
                text = text.Replace("{" + args[i] + "}", System.Convert.ToString(args[i + 1]));
            return text;
        }
    }
}
