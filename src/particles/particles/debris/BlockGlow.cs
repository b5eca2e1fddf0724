/*
 * Draws a tinted glow sprite whose opacity rises and then falls as its frame counter runs down
 * from 0.5. Init copies the caller's values into the shared Particle record and sets frame to 0.5.
 * Update leaves all motion and aging to the base class. Draw picks colour multipliers from the
 * flags value and folds the remaining frame into a triangular fade.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ProjectTower.particles.particles.debris
{
    class BlockGlow:BaseParticle
    {
        /// <summary>
        /// Flags values read by Draw; any other value leaves all three colour multipliers at 1, so
        /// the sprite is untinted.
        /// </summary>
        public const int GLOW_RED = 0;
        public const int GLOW_BLUE = 1;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags,int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.owner = owner;
            p.frame = 0.5f;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {

            float frame = 1f;

            float brite2 = 1f;
            float brite3 = 1f;
            float brite4 = 1f;

            // GLOW_RED keeps the first colour multiplier at full and drops the other two to 0.2;
            // GLOW_BLUE keeps the third multiplier at full instead.
            switch (p.flags)
            {
                case GLOW_RED:
                    brite3 = 0.2f;
                    brite4 = 0.2f;
                    break;
                case GLOW_BLUE:
                    brite2 = 0.2f;
                    brite3 = 0.2f;
                    break;
            }

            frame = p.frame;

            // Folds frame into a triangle that peaks at 0.25: frame 0.4 becomes 0.1 and 0.25 stays
            // 0.25, so the final Draw argument (frame * 4) goes from 0 up to 1 and back to 0.
            if (frame > 0.25f)
                frame = 0.5f - frame;

            ProjectTower.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(MapEdit.ScrollManager.GetScreenLoc(p.loc), 126,
                new Vector2(0.4f, 1f) * MapEdit.ScrollManager.cannedDepth[0] * p.size, 0f, brite2, brite3, brite4, (frame *4) );


            
            base.Draw(p, brite);
        }
    }
}
