namespace ProjectTower.hud
{
    /// <summary>
    /// The align argument of Text.DrawText.
    /// </summary>
    public static class TextAlign
    {
        public const int Left = 0;
        public const int Center = 1;
        public const int Right = 2;
    }
}
