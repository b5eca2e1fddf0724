using System;
using System.IO;
using Microsoft.Xna.Framework;
using MapEdit;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.gamestate;
using ProjectTower.particles;
using SheetEdit.TextureSheet;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class ParticleTests
    {
        static int CountLive()
        {
            int n = 0;
            foreach (ParticleManager.ParticleList list in ParticleManager.particleList)
                foreach (Particle p in list.particle)
                    if (p.exists) n++;
            return n;
        }

        /// <summary>
        /// Particles added by number run their class each update and are gone once their life
        /// runs out: a slash (0.1 to 0.2 s) and a waterfall splash (0.5 to 0.6 s).
        /// </summary>
        [Fact]
        public void AddedParticlesStepUntilTheyExpire()
        {
            ParticleManager.Init();
            Game1.frameTime = 1f / 60f;
            int slash = ParticleManager.AddNormalParticle(9, new Vector2(100, 100), new Vector2(2, 1), 0, 0.5f, 1, -1);
            int splash = ParticleManager.AddBackAdditiveParticle(135, new Vector2(100, 100), Vector2.Zero, 0.2f, 1f, 1, 1);
            Assert.True(slash > -1 && splash > -1);
            Assert.Equal(9, ParticleManager.particleList[4].particle[slash].type);
            Assert.Equal(135, ParticleManager.particleList[2].particle[splash].type);

            int steps = 0;
            while (CountLive() > 0 && steps < 600)
            {
                ParticleManager.UpdateParticles();
                steps++;
            }
            Assert.Equal(0, CountLive());
            // The splash's 0.5 to 0.6 s life sets the count, at 60 updates a second.
            Assert.InRange(steps, 30, 37);
        }

        /// <summary>
        /// In the loaded world, the map's effect scan makes the waterfall over the shore pool
        /// splash droplets (number 137) while it is on screen, as the game's update runs it.
        /// </summary>
        [Fact]
        public void WaterfallOnScreenAddsSplashes()
        {
            TestGame.Start();
            // Press start leaves one player, as in the game.
            int coop = GameStateManager.coopPlayerIdx;
            GameStateManager.coopPlayerIdx = -1;
            Vector2 scroll = ScrollManager.scroll;
            ScrollManager.scroll = new Vector2(384f, 14700f);
            // The camera's indoors share, left by whatever drew last, picks the layer scanned.
            var cam = ProjectTower.player.PlayerMgr.GetMainPlayer().camMgr;
            float indoors = cam.indoors;
            cam.indoors = 0;
            Game1.frameTime = 1f / 60f;
            for (int i = 0; i < 10; i++)
                MapMgr.map.mapUpdate.Update();
            cam.indoors = indoors;
            int splashes = 0;
            foreach (ParticleManager.ParticleList list in ParticleManager.particleList)
                foreach (Particle p in list.particle)
                    if (p.exists && p.type == 137) splashes++;
            ScrollManager.scroll = scroll;
            GameStateManager.coopPlayerIdx = coop;
            ParticleManager.Reset();
            Assert.True(splashes > 0);
        }

        /// <summary>
        /// Demon embers (46) whose aux the caller raises by 100, as CharRects does, shed their
        /// floating ash (121) into the front additive list and never into the back one.
        /// </summary>
        [Fact]
        public void RaisedEmbersShedAshInFront()
        {
            ParticleManager.Init();
            Game1.frameTime = 1f / 60f;
            for (int i = 0; i < 300; i++)
            {
                // On screen wherever the camera is: particles off screen end at once.
                int p = ParticleManager.AddAdditiveParticle(46, MapEdit.ScrollManager.scroll, new Vector2(0, -100), 0.2f);
                ParticleManager.particleList[5].particle[p].aux += 100;
            }
            int front = 0, back = 0;
            for (int step = 0; step < 60; step++)
            {
                ParticleManager.UpdateParticles();
                foreach (Particle q in ParticleManager.particleList[5].particle)
                    if (q.exists && q.type == 121) front++;
                foreach (Particle q in ParticleManager.particleList[2].particle)
                    if (q.exists && q.type == 121) back++;
            }
            ParticleManager.Reset();
            Assert.True(front > 0);
            Assert.Equal(0, back);
        }

        /// <summary>
        /// A number with no particle class adds nothing, and a full list refuses the add; both
        /// report -1, which the callers check before using the index.
        /// </summary>
        [Fact]
        public void AddReturnsMinusOneWhenNothingIsAdded()
        {
            ParticleManager.Init();
            Assert.Equal(-1, ParticleManager.AddSubtractiveParticle(0, Vector2.Zero));
            Assert.Equal(0, CountLive());

            for (int i = 0; i < ParticleManager.MAX_PARTICLES; i++)
                Assert.Equal(i, ParticleManager.AddAdditiveParticle(9, Vector2.Zero, Vector2.One));
            Assert.Equal(-1, ParticleManager.AddAdditiveParticle(9, Vector2.Zero, Vector2.One));
        }

        /// <summary>
        /// A star farm bit (105, flags 32) orbiting its caster while the front additive list is
        /// full: its trail sparkle is refused and the bit orbits on.
        /// </summary>
        [Fact]
        public void OrbitingStarBitGoesOnWhenTheListIsFull()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                Game1.frameTime = 1f / 60f;
                int bit = ParticleManager.AddAdditiveParticle(105, hero.loc, Vector2.Zero, 0, 0, 32, hero.ID);
                Assert.True(bit > -1);
                while (ParticleManager.AddAdditiveParticle(9, Vector2.Zero, Vector2.One) > -1)
                {
                }
                for (int i = 0; i < 3; i++)
                    ParticleManager.UpdateParticles();
                Assert.True(ParticleManager.particleList[5].particle[bit].exists);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A crossbow bolt (117) shot over the top of the map meets nothing, and is gone once its
        /// 5 s life runs out.
        /// </summary>
        [Fact]
        public void BoltThatMeetsNothingEndsWithItsLife()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                Game1.frameTime = 1f / 60f;
                int bolt = ParticleManager.AddNormalParticle(117, new Vector2(hero.loc.X, -10000f), new Vector2(1200f, 0), 0, 0, 0, hero.ID);
                Assert.True(bolt > -1);
                for (int i = 0; i < 6 * 60; i++)
                    ParticleManager.UpdateParticles();
                Assert.False(ParticleManager.particleList[4].particle[bolt].exists);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// A bomb (55) thrown straight up at a ceiling, with open air below, stops rising there
        /// and falls back instead of hanging under the ceiling.
        /// </summary>
        [Fact]
        public void BombThrownUpAtACeilingFallsBack()
        {
            TestGame.Start();
            Vector2 start = Vector2.Zero;
            for (int x = 0; x < MapMgr.map.xUnits && start == Vector2.Zero; x++)
            {
                for (int y = 0; y + 11 < MapMgr.map.yUnits && start == Vector2.Zero; y++)
                {
                    bool fits = CharCols.TestCol(new Vector2(x * 64 + 32, y * 32 + 16));
                    for (int k = 1; k <= 10 && fits; k++)
                        fits = !CharCols.TestCol(new Vector2(x * 64 + 32, (y + k) * 32 + 16));
                    if (fits)
                        start = new Vector2(x * 64 + 32, (y + 1) * 32 + 16);
                }
            }
            Assert.NotEqual(Vector2.Zero, start);
            Game1.frameTime = 1f / 60f;
            int bomb = ParticleManager.AddNormalParticle(55, start, new Vector2(0, -600f));
            for (int i = 0; i < 30; i++)
                ParticleManager.UpdateParticles();
            float fall = ParticleManager.particleList[4].particle[bomb].loc.Y - start.Y;
            ParticleManager.Reset();
            Assert.True(fall > 50f);
        }

        /// <summary>
        /// A second damage number from the same owner takes the running total and cuts the first
        /// to its fading tail; the new slot must not count as an older number.
        /// </summary>
        [Fact]
        public void HitNumbersFromOneOwnerAddUp()
        {
            ParticleManager.Init();
            int first = ParticleManager.AddNormalParticle(127, Vector2.Zero, Vector2.Zero, 10f, 0, 0, 3);
            int second = ParticleManager.AddNormalParticle(127, Vector2.Zero, Vector2.Zero, 20f, 0, 0, 3);
            Particle a = ParticleManager.particleList[4].particle[first];
            Particle b = ParticleManager.particleList[4].particle[second];
            Assert.Equal(0.25f, a.frame);
            Assert.Equal(30f, b.size);
            Assert.Equal(1f, b.frame);
        }

        /// <summary>
        /// Clearing a character's particles leaves the other owners' alone.
        /// </summary>
        [Fact]
        public void RemoveCharacterParticlesOnlyEndsThatOwner()
        {
            ParticleManager.Init();
            int mine = ParticleManager.AddNormalParticle(9, Vector2.Zero, Vector2.One, 0, 0, 0, 4);
            int other = ParticleManager.AddNormalParticle(9, Vector2.Zero, Vector2.One, 0, 0, 0, 5);
            ParticleManager.RemoveCharacterParticles(4);
            Assert.False(ParticleManager.particleList[4].particle[mine].exists);
            Assert.True(ParticleManager.particleList[4].particle[other].exists);
        }

        /// <summary>
        /// A part at rotation 0 fires right when its character faces right (face 1) and left
        /// otherwise, with Y up as the trigger code expects.
        /// </summary>
        [Fact]
        public void TrajFromFaceRotFollowsFacing()
        {
            Assert.Equal(1f, ParticleManager.GetTrajFromFaceRot(1, 0f).X, 4);
            Assert.Equal(-1f, ParticleManager.GetTrajFromFaceRot(0, 0f).X, 4);
            Assert.Equal(-1f, ParticleManager.GetTrajFromFaceRot(1, MathHelper.PiOver2).Y, 4);
        }

        /// <summary>
        /// The shipped sprites sheet reads through XTexture.Read and holds every cell the particle
        /// code names, each with its origin inside its rectangle.
        /// </summary>
        [Fact]
        public void ShippedSpritesSheetReadsWithItsCells()
        {
            XTexture x = new XTexture();
            x.Read(Path.Combine(AppContext.BaseDirectory, "gfx", "sprites.zsx"));
            Assert.True(x.GetCellCount() > (int)ParticleSettings.SettingName.sword_runedraw);
            for (int i = 0; i < x.GetCellCount(); i++)
            {
                Rectangle r = x.GetSpriteRect(i);
                Vector2 o = x.GetSpriteOrigin(i);
                Assert.True(r.Width > 0 && r.Height > 0);
                Assert.True(r.Contains((int)o.X, (int)o.Y));
                Assert.Same(x.GetCell(i), x.GetOriginalCell(i));
            }
        }
    }
}
