/*
 * Runs a gold coin pickup through three phases set by its frame and grounded flag. Above frame 10
 * it hangs still and is not drawn. On crossing 10 it pops out with a random upward velocity, then
 * falls and spins under gravity while shedding sparkles. Once it touches ground it rests until a
 * player character comes near. The pickup credits the amount held in flags to that player and
 * every other player character, spawns glows and removes the coin.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectTower.texturesheet;
using ProjectTower.audio;
using ProjectTower.player;
using ProjectTower.character;
using MapEdit;

namespace ProjectTower.particles.particles.pickup
{
    class Gold : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int owner)
        {
            p.loc       = loc;
            p.traj      = traj;
            p.size      = size;
            p.rotation  = Rand.GetRandomFloat(0f, (float) Math.PI * 2f);
            p.flags     = flags;
            p.owner     = owner;
            // Frame starts between 10 and 10 plus size, so the hidden wait grows with size.
            p.frame     = Rand.GetRandomFloat(10f, 10f + size);
            p.rDir      = Rand.GetRandomFloat(-1f, 1f) * 10f;
            p.grounded  = false;

            base.Init(p, loc, traj, size, rotation, flags, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            var origLoc     = p.loc;
            var origFrame   = p.frame;

            // Zeroing traj keeps the coin in place while it is hidden and after it lands.
            if (p.frame > 10f || p.grounded)
            {
                p.traj.X = p.traj.Y = 0f;
            }
            else
            {
                p.traj.Y += frameTime * 2500f;
                p.rotation += p.rDir * frameTime;
            }

            base.Update(p, frameTime);

            if (!p.exists)
                return;

            if (!p.grounded)
            {
                // Sparkles fire whenever frame * 60 crosses an integer. For example, frame going
                // from 9.51 to 9.49 changes the value from 570 to 569.
                if ((int) (origFrame * 60f) != (int) (p.frame * 60f) &&
                    p.frame < 10f)
                {
                    int nIdx = ParticleManager.AddAdditiveParticle
                    (
                        114,
                        p.loc + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                        Rand.GetRandomVec2(-10f, -10f, -100f, 0f),
                        Rand.GetRandomFloat(0f, 0.5f),
                        0f,
                        -1,
                        -1
                    );

                    // A negative index means no particle was added. Otherwise the new particle's
                    // frame is set through particleList[5].
                    if (nIdx > -1)
                        ParticleManager.particleList[5].particle[nIdx].frame = Rand.GetRandomFloat(0.2f, 0.25f);
                }
            }
            else
            {
                if ((int) (origFrame * 30f) != (int) (p.frame * 30f) &&
                    Rand.CoinToss(0.1f))
                {
                    ParticleManager.AddAdditiveParticle
                    (
                        114,
                        p.loc + Rand.GetRandomVec2(-10f, 10f, -5f, 5f),
                        Vector2.Zero,
                        Rand.GetRandomFloat(0f, 0.5f),
                        0f,
                        -1,
                        -1
                    );
                }
            }

            if (origFrame > 10f &&
                p.frame <= 10f)
            {
                // This happens on the single update where frame falls through 10. X is -40 to 40
                // and Y is -800 to 0.
                p.traj = Rand.GetRandomVec2(-40f, 40f, -800f, 0f);
            }

            if (!p.grounded)
            {
                // On hitting solid ground, the coin steps back to its previous location and sits
                // at the ground height with up to 4 units of jitter.
                if (CharCols.TestCol(p.loc, true, 0f))
                {
                    p.loc = origLoc;
                    p.loc.Y = CharCols.GetGround(p.loc) +
                              Rand.GetRandomFloat(-4f, 4f);
                    p.rotation = 0f;
                    p.grounded = true;
                }
            }
            else
            {
                // Only existing characters with a playerIdx of 0 or more can collect the coin.
                for (int i = 0; i < CharMgr.character.Length; i++)
                {
                    if (!CharMgr.character[i].exists ||
                        CharMgr.character[i].playerIdx <= -1)
                        continue;

                    var dist = CharMgr.character[i].loc - p.loc;

                    // Collection needs the character within 50 either side in X, with the Y
                    // difference (character minus coin) strictly between -50 and 150.
                    if (dist.X <= -50f ||
                        dist.X >= 50f ||
                        dist.Y <= -50f ||
                        dist.Y >= 150f)
                        continue;

                    var player = CharMgr.character[i].GetPlayer();

                    if (player == null)
                        continue;

                    DrawAndGiveGold(player, p);

                    // Every other player character gets the same full amount, not a share.
                    // Characters with the collector's playerIdx are skipped.
                    for (int j = 0; j < CharMgr.character.Length; j++)
                    {
                        if (!CharMgr.character[j].exists ||
                            CharMgr.character[j].playerIdx <= -1 ||
                            CharMgr.character[j].playerIdx == CharMgr.character[i].playerIdx)
                            continue;

                        var player2 = CharMgr.character[j].GetPlayer();

                        if (player2 == null)
                            continue;

                        DrawAndGiveGold(player2, p);
                    }

                    // Only the first character in range triggers the pickup, and then the coin is
                    // removed.
                    p.exists = false;
                    break;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.frame < 10f)
            {
                float alpha = 1f;

                // The coin fades in over the first 0.1 below frame 10; frame 9.95 gives alpha 0.5.
                if (p.frame > 9.9f)
                {
                    alpha = (10f - p.frame) * 10f;
                }

                // Below frame 0.5, alpha is frame * 2, so frame 0.25 gives 0.5.
                if ((int) (p.frame * 2f) < 1)
                    alpha = p.frame * 2f;

                Textures.tex[ParticleManager.spritesTexIdx].Draw
                (
                    ScrollManager.GetScreenLoc(p.loc, 0),
                    113,
                    new Vector2(1f, 0.45f) * ScrollManager.cannedDepth[0] * 0.9f,
                    p.rotation,
                    1f,
                    1f,
                    0.25f,
                    alpha
                );

                // A second, larger sprite is drawn at a tenth of the coin's alpha.
                Textures.tex[ParticleManager.spritesTexIdx].Draw
                (
                    ScrollManager.GetScreenLoc(p.loc, 0),
                    0,
                    new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * 2f,
                    p.rotation,
                    1f,
                    1f,
                    0.5f,
                    0.1f * alpha
                );
            }

            base.Draw(p, brite);
        }

        /// <summary>
        /// Credits a player with the coin's flags amount, keeps a running floating total and spawns
        /// five glows at the coin.
        /// </summary>
        static void DrawAndGiveGold(Player player, Particle p)
        {
            // Give the player their gold.
            player.gold += p.flags;

            // Prevent duplicate floating texts.
            if (player.drawGoldAddFrame <= 0)
            {
                // When drawGoldAddFrame has run out, the total restarts. While it is still above
                // 0, pickups of 5 and 7 show as 12.
                player.drawGoldAdd = p.flags;
            }
            else
            {
                player.drawGoldAdd += p.flags;
            }

            player.drawGoldAddFrame = 3f;

            // Spawn a bunch of glows.
            for (int i = 0; i < 5; i++)
            {
                int nIdx = ParticleManager.AddAdditiveParticle
                (
                    114,
                    p.loc + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f,
                    Rand.GetRandomVec2(0f, 0f, -100f, 0f),
                    Rand.GetRandomFloat(0f, 0.85f),
                    0f,
                    -1,
                    -1
                );

                if (nIdx > -1)
                    ParticleManager.particleList[5].particle[nIdx].frame = Rand.GetRandomFloat(0.2f, 0.25f);
            }
        }
    };
}
