using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.game;
using ProjectTower.gamestate;
using ProjectTower.menu;
using ProjectTower.player;
using ProjectTower.texturesheet;
using Xunit;

namespace ProjectTower.Tests
{
    [Collection("Game")]
    public class EndingTests
    {
        /// <summary>
        /// Game frames of 1/30 s as the program's loop runs them (the music clock that times the
        /// endings, the characters, the map, the players), until the game leaves the state or the
        /// seconds run out.
        /// </summary>
        static void Run(float seconds, int whileState)
        {
            for (int i = 0; i < seconds * 30 && GameStateManager.gameState == whileState; i++)
                GameUpdate.Update(Game1.game, new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 30.0)));
        }

        /// <summary>
        /// The characters as GameDraw draws the heroes.
        /// </summary>
        static void DrawCharacters()
        {
            SpriteTools.BeginAlpha();
            try
            {
                CharMgr.Draw();
            }
            finally
            {
                SpriteTools.End();
            }
        }

        /// <summary>
        /// From the shore before the door the hero steps back into the shaft and falls below the
        /// ending's depth: the descent ending runs to the credits, which set up the next
        /// playthrough; once they have been drawn scrolled to their end they hand back to the title.
        /// </summary>
        [Fact]
        public void HeroWalkingIntoTheShaftFallsToTheCreditsAndTheTitle()
        {
            Character c = TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            try
            {
                // A step left from before the door, then no key: over the shaft he drops.
                c.loc = new Vector2(2530f, 14848f);
                for (int i = 0; i < 120 && c.loc.Y < 15000f; i++)
                    TestGame.Frame(c.loc.X > 2460f ? new[] { Keys.A } : new Keys[0]);
                Assert.True(c.loc.Y > 15000f);

                Run(120f, GameStateManager.GAME_STATE_PLAYING);
                Assert.Equal(GameStateManager.GAME_STATE_CREDITS, GameStateManager.gameState);
                Assert.True(c.loc.Y > 52100f);
                Assert.Equal(1, p.playthroughNumber);

                Run(150f, GameStateManager.GAME_STATE_CREDITS);
                Credits.Draw(Game1.game.GraphicsDevice);
                Run(10f, GameStateManager.GAME_STATE_CREDITS);
                Assert.Equal(GameStateManager.GAME_STATE_MENU_INTRO, GameStateManager.gameState);
                Assert.Equal(MenuMgr.LEVEL_PRESSSTART, p.menuMgr.curLev);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }

        /// <summary>
        /// Talking to the placed memories and giving the helm: the take-head animation holds the
        /// NPC as the characters are drawn, fires the nameless end and runs to the credits.
        /// </summary>
        [Fact]
        public void HeroGivingTheHelmReachesTheCredits()
        {
            // The sheets with their art, as the program loads them (other tests read cells only).
            TestGame.Start();
            Textures.Init(Game1.game.Content, Game1.game.GraphicsDevice);
            Character c = TestGame.NewHeroPlaying();
            Player p = PlayerMgr.GetMainPlayer();
            try
            {
                c.loc = new Vector2(500f, 4960f);
                Run(1f, GameStateManager.GAME_STATE_PLAYING);
                Character npc = Array.Find(CharMgr.character, k => k.exists && MonsterCatalog.catalog[k.monsterIdx].name == "memories");
                c.loc = npc.loc - new Vector2(90f, 0f);
                c.face = 1;
                TestGame.Frame();
                TestGame.Frame(Keys.C);
                // Two pages, then the first option.
                for (int i = 0; i < 300 && c.anim.animName != "takehead"; i++)
                    TestGame.Frame(i % 10 == 0 ? new[] { Keys.Space } : new Keys[0]);
                Assert.Equal("takehead", c.anim.animName);
                Assert.Equal(npc.ID, c.grabbedBy);

                DrawCharacters();
                Run(4f, GameStateManager.GAME_STATE_PLAYING);
                DrawCharacters();
                Assert.Equal("takehead", c.anim.animName);
                Assert.True(p.namelessEndFrame > 0f);

                Run(70f, GameStateManager.GAME_STATE_PLAYING);
                Assert.Equal(GameStateManager.GAME_STATE_CREDITS, GameStateManager.gameState);
                Assert.Equal(1, p.playthroughNumber);
            }
            finally
            {
                TestGame.EndPlay();
            }
        }
    }
}
