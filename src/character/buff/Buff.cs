namespace ProjectTower.character.buff
{
    /// <summary>
    /// Buff names of another version of the code, as the playthrough reads them. Its ghost buff,
    /// which keeps the hero from harm while hopped or warped, is this version's invincibility.
    /// </summary>
    public class Buff
    {
        public enum BuffFlag { BUFF_GHOST = CharBuffs.CHAR_BUFF_INVINCIBLE }
    }
}
