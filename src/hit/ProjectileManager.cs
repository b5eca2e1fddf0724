namespace ProjectTower.hit
{
    /// <summary>
    /// Names that the hit code uses for projectiles, written for a particle system in which every
    /// projectile was one particle kind told apart by its flags. This version gives each
    /// projectile its own particle number (an arrow is 11, a bolt 117), so no particle is of the
    /// PROJECTILES, POW_RETURN or POW_RETURN_PLAT kind (numbers no particle has) and the branches
    /// that test for them don't run; the slash arc is particle 3, as HitManager.AddArc adds it.
    /// </summary>
    public static class ProjectileManager
    {
        public enum Kind { ARCS = 3, PROJECTILES = -1, POW_RETURN = -2, POW_RETURN_PLAT = -3 }

        /// <summary>
        /// Flags of a PROJECTILES particle.
        /// </summary>
        public enum Type
        {
            SALT_TORNADO_POIL, SALT_TORNADO_POIL_FINISH, GRIM_DEVOUR, GRIM_DEVOUR_ALT, SALT_DEVOUR, BULLET, BULLET_PLAT, CIRCLE_G,
            CIRCLE_R, FIRE_SPARK, GRAB_FIRE_BULLET, RETURN_RECOLLECTOR, SEIKO_MAGIC_TEST, SHARD_1, SHARD_1_PLAT, SHARD_2
        }
    }

    /// <summary>
    /// Weapon kinds tested only for POW_RETURN particles (see ProjectileManager); no weapon in
    /// this version's catalog has these types.
    /// </summary>
    public static class WeaponDef
    {
        public enum WeaponTypes { UCHIGATANA = -1, CHIMERA_DEF = -2, YANAGI = -3, FIRE_DRAKE_SWORD = -4 }
    }
}
