/*
 * Holds a per-cell boolean grid with binary save and load, and draws a 400 by 400 window of the
 * world map texture centred on the player's character, with a crosshair over it. The player-based
 * constructor leaves the grid unset and is the only one that sets the player, which Draw needs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectTower.particles;
using ProjectTower.texturesheet;
using ProjectTower.character;
using ProjectTower.map;

namespace ProjectTower.player {
    public class PlayerMap {
        public int width, height;
        Player player;
        public bool[,] map;

        public PlayerMap(int w, int h) {
            width = w; height = h;
            map = new bool[width, height];
        }

        /// <summary>
        /// Writes width, then height, then the cells with x as the outer loop; the reader
        /// constructor must read in exactly this order.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer) {
            writer.Write(width);
            writer.Write(height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    writer.Write(map[x, y]);
        }

        /// <summary>
        /// The map stays null and the size stays 0 here, so Write on this instance writes just the
        /// two zero sizes.
        /// </summary>
        public PlayerMap(Player p) {
            this.player = p;
        }

        public void Draw() {
            Character c = character.CharMgr.GetPlayerCharacter(player);

            // Converts the character's world position into world-map pixels using a fixed offset
            // and a separate scale for each axis.
            Vector2 camPos = new Vector2(115, 80) + c.loc * new Vector2(0.03875f, 0.03895f);

            // The source window is centred on camPos and drawn at (200, 200), which puts the
            // player's point at screen (400, 400).
            SpriteTools.sprite.Draw(MapMgr.worldMap, new Vector2(200, 200), new Rectangle((int)camPos.X - 200, (int)camPos.Y - 200, 400, 400), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);

            // Two thin crossed strips meet at (400, 400) and mark the player's position.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(new Vector2(400, 400), 0, new Vector2(1, 0.1f), 0, 1, 1, 1, 1);
            Textures.tex[ParticleManager.spritesTexIdx].Draw(new Vector2(400, 400), 0, new Vector2(0.1f, 1), 0, 1, 1, 1, 1);

        }

        public PlayerMap(System.IO.BinaryReader reader) {
            width = reader.ReadInt32();
            height = reader.ReadInt32();
            map = new bool[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    this.map[x, y] = reader.ReadBoolean();
        }
    }
}
