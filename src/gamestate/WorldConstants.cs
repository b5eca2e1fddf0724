/*
 * Holds three shared float tuning constants: slowdown, shieldless poise and shieldless defense.
 */
namespace ProjectTower.gamestate
{
    public class WorldConstants
    {
        public const float SLOW_ADD = 0.0f;
        public const float NO_SHIELD_POISE = 0.5f;
        public const float NO_SHIELD_DEFENSE = 0.5f;
    }
}
