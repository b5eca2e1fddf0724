namespace ProjectTower.gameservices
{
    /// <summary>
    /// Language names of another version of the code, as RuneMessage reads them, at the codes
    /// Game1.language takes (ConfigMgr, LanguageOptions). Lolcat and Bork have no code in this
    /// version, which accepts 0 to 12, so they sit past that range.
    /// </summary>
    public enum LanguageIdx { Italian = 2, German = 3, Lolcat = 13, Bork = 14 }
}
