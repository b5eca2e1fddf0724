using System;
using System.IO;
using MapEdit;
using MapEdit.map;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.character;
using ProjectTower.director;
using ProjectTower.gamestate;
using ProjectTower.map;
using ProjectTower.map.entities;
using ProjectTower.map.triggers;
using ProjectTower.player;
using ProjectTower.texturesheet;
using SheetEdit.TextureSheet;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class MapTests
    {
        /// <summary>
        /// The shipped sheets' cells, as Textures.Init reads them (the art needs a device).
        /// </summary>
        static void ReadSheets()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            string[] files = Directory.GetFiles("gfx", "*.zsx");
            Array.Sort(files, StringComparer.Ordinal);
            Textures.tex = new XTexture[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                Textures.tex[i] = new XTexture();
                Textures.tex[i].name = Path.GetFileNameWithoutExtension(files[i]);
                Textures.tex[i].Read(files[i]);
            }
        }

        static Map ReadShipped(string path)
        {
            ReadSheets();
            Map map = new Map();
            map.Read(path);
            return map;
        }

        static Seg Find(Layer layer, string texture)
        {
            return Array.Find(layer.seg, s => s.texture == texture);
        }

        /// <summary>
        /// Both modes' maps read: the grid and its areas, the pieces on their sheets, the people and
        /// monsters with their script lines, and the sequences.
        /// </summary>
        [Theory]
        [InlineData("/enhanced/fortress")]
        [InlineData("/classic/fortress")]
        public void ShippedMapReadsItsCollisionAndSegments(string path)
        {
            Map map = ReadShipped(path);

            Assert.Equal(1560, map.xUnits);
            Assert.Equal(1640, map.yUnits);
            Assert.Equal(1, map.col[14, 464].col);   // the shore floor
            Assert.Equal(10, map.col[1, 300].col);   // the ladder
            Assert.Equal(5, map.col[30, 458].col);   // a one-way ledge
            Assert.Equal(1, map.col[40, 460].col);   // the closed door
            Assert.Equal(5, map.col[52, 150].layer); // the sanctuary level's area
            Assert.Equal(0, map.col[14, 450].layer);

            Assert.Equal(Textures.GetTextureIdx("dungeon"), map.layer[5].seg[0].textureIdx);
            Assert.True(map.layer[5].seg[0].textureIdx > -1);
            Seg crate = Find(map.layer[5], "smashables");
            Assert.NotNull(crate);
            Assert.Equal(Textures.GetTextureIdx("smashables"), crate.textureIdx);

            Assert.Equal(new[] { "oldman", "chest", "marauder", "dread", "masterless", "dark_gatekeeper", "wisewoman", "nomad", "choppy", "shipcaptain", "memories", "chest", "boatman", "rightboatman" }, Array.ConvertAll(map.layer[19].seg, s => s.texture));
            Assert.Equal("flag chest_shore\nchest salt1\nchest msg_bottle\nchest statue_sellsword\nchest torches\nchest red_spark/2\nchest amber_flame", map.layer[19].seg[1].strFlag);
            Assert.Equal("boss dread", map.layer[19].seg[3].strFlag);
            Assert.Equal("", map.layer[19].seg[0].strFlag);

            Assert.Equal(new[] { "door_shore", "bodiespit1", "bodiespit2" }, Array.ConvertAll(map.sequenceMgr.sequences, s => s.name));
            Assert.Equal(1, map.sequenceMgr.sequences[0].sequenceType);
            Assert.Equal(1f, map.sequenceMgr.sequences[0].duration);
            // The effect scan's chunks list the segments that lie in them.
            Assert.Equal(new[] { 0, 1, 2, 9, 12 }, map.mapGrid.chunk[0, 9].layer[19]);
            Assert.Equal(new[] { 3 }, map.mapGrid.chunk[1, 9].layer[19]);
        }

        /// <summary>
        /// The places the code puts the hero have ground under them: the home sanctuary of a new
        /// game and the shore it respawns on; the ladder is climbable from the shore floor.
        /// </summary>
        [Fact]
        public void HeroStartsAndRespawnsOnGround()
        {
            MapMgr.map = ReadShipped("/enhanced/fortress");

            Assert.Equal(4960f, CharCols.GetGround(new Vector2(3377f, 4951f)));
            Assert.Equal(14848f, CharCols.GetGround(new Vector2(900f, 14800f)));
            Assert.True(CharCols.TestCol(new Vector2(900f, 14850f), true, 0));
            Assert.False(CharCols.TestCol(new Vector2(900f, 14840f), true, 0));
            // A ladder cell just above the shore floor and one a full square above the feet.
            Assert.Equal(10, CharCols.GetCol(new Vector2(96f, 14848f - 4f)));
            Assert.Equal(10, CharCols.GetCol(new Vector2(96f, 14848f - 64f)));
            // The one-way ledge holds only while falling.
            Assert.True(CharCols.TestCol(new Vector2(1900f, 14660f), true, 0));
            Assert.False(CharCols.TestCol(new Vector2(1900f, 14660f), false, 0));
        }

        /// <summary>
        /// The way from a new game's sanctuary level to the shore: dodge on the ladder slides the
        /// hero down to its foot, where he steps off onto the shore floor; caught on the pool's far
        /// ledge he pulls himself up onto the shore.
        /// </summary>
        [Fact]
        public void HeroSlidesDownTheLadderAndClimbsOutOverThePool()
        {
            Character c = TestGame.NewHeroPlaying();
            try
            {
                c.loc = new Vector2(130f, 14848f - 64f * 20f);
                c.state = Character.STATE_AIR;
                c.anim.SetAnimation("ladder");
                TestGame.Frame(Keys.LeftShift);
                Assert.Equal("slidedstart", c.anim.animName);
                for (int i = 0; i < 600 && (c.state != Character.STATE_GROUND || c.anim.animName == "slidedoff"); i++)
                    TestGame.Frame();
                Assert.Equal(new Vector2(130f, 14848f), c.loc);
                Assert.Equal(Character.STATE_GROUND, c.state);

                // As a grab of the pool's far ledge leaves him (CharMovement): he pulls himself up.
                c.loc = new Vector2(544f, 14848f);
                c.anim.SetAnimation("ledge");
                for (int i = 0; i < 200 && c.anim.animName == "ledge"; i++)
                    TestGame.Frame();
                Assert.NotEqual("ledge", c.anim.animName);
                Assert.Equal(Character.STATE_GROUND, c.state);
                Assert.Equal(14848f, c.loc.Y);
                Assert.True(c.loc.X > 512f);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// The shore's chest, used from its front, plays its open: that drops what it holds (the
        /// salt, the message bottle, the statue, the torches, the sparks and the amber) as a pickup
        /// and hands the hero back.
        /// </summary>
        [Fact]
        public void ChestOpensAndDropsWhatItHolds()
        {
            Character hero = TestGame.NewHeroPlaying();
            try
            {
                TestGame.StandAtShoreChest(hero);
                TestGame.Frame(Keys.C);
                Assert.True(hero.grabbing > -1);
                for (int i = 0; i < 120; i++)
                    TestGame.Frame();
                ProjectTower.map.pickups.Pickup drop = Array.Find(MapMgr.pickupMgr.pickup, pu => pu.exists);
                Assert.NotNull(drop);
                Assert.Equal(6, drop.loot.Length);
                Assert.Equal(-1, hero.grabbing);
                drop.exists = false;
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// The door: read as the world's map, its marker is a door trigger and the boss marker's
        /// flag waits for an arena; firing the door's sequence opens the wall only once the door
        /// has slid up, a second fire does nothing, and a reset closes it again.
        /// </summary>
        [Fact]
        public void DoorSequenceOpensTheWallWhenDone()
        {
            ReadSheets();
            MapMgr.entityMgr = new MapEntityMgr();
            MapMgr.map = new Map();
            Map map = MapMgr.map;
            map.Read("/enhanced/fortress");
            Assert.Equal(Trigger.TYPE_DOOR, map.triggerMgr.GetTriggerType(0));
            Assert.Equal(-1, map.triggerMgr.bossFlagToArenaIdx["boss dread"]);

            Seg door = map.layer[5].seg[9];
            Vector2 closed = door.loc;
            map.sequenceMgr.Fire("door_shore");
            Assert.Equal(1, map.sequenceMgr.sequences[0].playState);

            map.sequenceMgr.sequences[0].Update(map, 0.5f);
            Assert.Equal(1, map.col[40, 460].col);
            Assert.Equal(closed.Y - 96f, door.loc.Y, 3);

            map.sequenceMgr.sequences[0].Update(map, 0.6f);
            for (int y = 458; y < 464; y++)
                Assert.Equal(0, map.col[40, y].col);
            Assert.Equal(1, map.col[40, 457].col);
            Assert.Equal(closed.Y - 192f, door.loc.Y, 3);

            map.sequenceMgr.Fire("door_shore");
            Assert.Equal(1f, map.sequenceMgr.sequences[0].frame);

            map.Reset();
            Assert.Equal(0, map.sequenceMgr.sequences[0].playState);
            Assert.Equal(1, map.col[40, 460].col);
            Assert.Equal(closed, door.loc);
        }

        /// <summary>
        /// The boss arena: in a new game dread's "boss dread" line binds the shore's arena to the
        /// flag "dread"; once the camera is near, the arena's scan links the boss and holds the hero
        /// standing in it (not one outside); the boss's vanquish sets the flag "dread".
        /// </summary>
        [Fact]
        public void DreadsArenaLinksTheBossAndItsVanquishSetsTheFlag()
        {
            TestGame.Start();
            Player p = PlayerMgr.GetMainPlayer();
            NewGameManager.NewGame(p);
            Vector2 scroll = p.camMgr.scroll;
            try
            {
                TriggerMgr t = MapMgr.map.triggerMgr;
                int a = t.bossFlagToArenaIdx["boss dread"];
                Assert.Equal("dread", t.arena[a].bossFlag[0]);
                Vector2 inArena = new Vector2(3300f, 14838f);
                Assert.Equal(-1, t.GetActiveArenaIdx(inArena));

                p.camMgr.scroll = new Vector2(3300f, 14700f);
                MapMgr.reserveEntities.Update();   // the boss waits in reserve until the camera nears
                Game1.frameTime = 1f / 60f;
                t.arena[a].Update();
                Assert.Equal(a, t.GetActiveArenaIdx(inArena));
                Assert.Equal(-1, t.GetActiveArenaIdx(new Vector2(2500f, 14838f)));
                Character boss = CharMgr.character[t.GetArenaBossIdx(a, 0)];
                Assert.Equal("dread", MonsterEdit.monsters.MonsterCatalog.catalog[boss.monsterIdx].name);

                Assert.False(PlayerMgr.GetMainPlayerFlag("dread"));
                t.VanquishBoss(boss.mapIdx);
                Assert.True(PlayerMgr.GetMainPlayerFlag("dread"));
            }
            finally
            {
                p.camMgr.scroll = scroll;
            }
        }

        /// <summary>
        /// The pool's surface is the water level while the pool is on screen, and there is none
        /// when the camera is away from it.
        /// </summary>
        [Fact]
        public void WaterLevelIsThePoolSurfaceWhenInView()
        {
            Map map = ReadShipped("/enhanced/fortress");
            ScrollManager.screenSize = new Vector2(1280, 720);
            ScrollManager.zoom = -10f;
            ScrollManager.UpdateCannedValues();

            ScrollManager.scroll = new Vector2(900f, 14700f);
            Water.Update(map.layer[5], 5, map, null);
            Assert.Equal(14848, Water.waterLev);

            ScrollManager.scroll = new Vector2(3377f, 4900f);
            Water.Update(map.layer[5], 5, map, null);
            Assert.Equal(-1, Water.waterLev);
        }
    }
}
