namespace LootEdit
{
    /// <summary>
    /// Language names by language index, as Game1.language and the 13 text slots count them.
    /// </summary>
    public static class TranslationMgr
    {
        static readonly string[] langStr = { "English", "French", "Italian", "German", "Spanish", "Portuguese", "Japanese", "Chinese (Simplified)", "Korean", "Russian", "Polish", "Chinese (Traditional)", "Turkish" };

        public static string GetLangStrFromIdx(int idx)
        {
            return langStr[idx];
        }
    }
}
