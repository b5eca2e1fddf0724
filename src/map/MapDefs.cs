namespace ProjectTower.map
{
    /// <summary>
    /// Platform kinds by name. This version builds the kinds Platform.TYPE_VERTICAL to
    /// TYPE_SKIFF_RIGHT (0 to 5); pull-down platforms come after them and no map tile makes one.
    /// </summary>
    public static class MapDefs
    {
        public enum PlatformType
        {
            PullDown = 6,
            PullDownTimed = 7
        }
    }
}
