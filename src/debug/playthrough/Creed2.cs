namespace ProjectTower.debug.playthrough
{
    /// <summary>
    /// Creed names of another version of the code, as the playthrough reads them: the index each
    /// creed has in Player.creedLevel (0 is no creed), in the order LootDef's creed flags take.
    /// </summary>
    public class Creed2
    {
        public enum CreedEnum { ARASH = 1, HASAN, EXILE, SARISA, TALES, REGDAR, MEDEA }
    }
}
