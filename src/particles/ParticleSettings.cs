namespace ProjectTower.particles
{
    /// <summary>
    /// Named particle settings of the zap, nova, rune and blunderbuss classes. A name is either a
    /// particle number (ParticleManager's table) or a cell of the sprites sheet; ranges are
    /// named by their first and last cell.
    /// </summary>
    public static class ParticleSettings
    {
        public enum SettingName
        {
            // particle numbers
            pto_BlueNovaSource = 29,
            pto_BlueNovaTrail = 42,
            pto_BlueNovaBlast = 44,
            runes_glow1 = 49,
            runes_glow2 = 50,
            blunder_trail = 109,
            lb_litbit = 183,
            zap_BlueLine2 = 184,

            // sprites sheet cells
            spell_flash0 = 200,
            spell_flash4 = 204,
            nova_seg00 = 205,
            nova_seg09 = 214,
            zap_seg0 = 215,
            zap_seg2 = 217,
            zap_lightning0 = 218,
            zap_lightning2 = 220,
            zap_BlueLine1 = 221,
            sword_runedraw = 223
        }
    }
}
