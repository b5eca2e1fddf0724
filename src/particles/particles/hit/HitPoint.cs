/*
 * Tests whether a point falls inside a character's hit area, widened vertically by yAdd. Giant
 * monsters are tested against each of their hit rectangles. Other characters are tested against a
 * box of the catalog's boxWidth and boxHeight anchored at c.loc, which extends upward normally and
 * downward when the character is upside down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonsterEdit.monsters;
using ProjectTower.character;
using ProjectTower.debug;
using ProjectTower.gamestate;
using ProjectTower.hud;

namespace ProjectTower.particles.particles.hit {
    public class HitPoint {
        public static bool CheckPoint(Vector2 loc, Character c, float yAdd) {
            if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].giant) {
                for (int a = 0; a < c.rects.total; a++) {
                    // Bounds are strict, with yAdd/2 truncated to an int added above and 16 plus
                    // that amount added below: yAdd 10 admits Y strictly between Top-5 and
                    // Bottom+21.
                    if (loc.X > c.rects.rect[a].X && loc.Y > c.rects.rect[a].Y - (int)(yAdd/2) && loc.X < c.rects.rect[a].Right && loc.Y < c.rects.rect[a].Bottom + 16 + (int)(yAdd / 2)) {
                        return true;
                    }
                }
                return false;
            }
            // For catalog flags equal to 8, the point shifts 50 down, or 50 up when the character
            // is upside down, before the box test.
            if (MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].flags == 8) {
                loc.Y += 50 * (c.buffs.GetUpsideDown() ? -1 : 1);
            }
            if (c.buffs.GetUpsideDown()) {
                if (loc.X > c.loc.X - MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].boxWidth / 2f && loc.X < c.loc.X + MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].boxWidth / 2f &&
                    loc.Y > c.loc.Y - yAdd && loc.Y < c.loc.Y + MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].boxHeight + yAdd) {
                    return true;
                }
            } else {
                if (loc.X > c.loc.X - MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].boxWidth / 2f && loc.X < c.loc.X + MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].boxWidth / 2f &&
                    loc.Y < c.loc.Y + yAdd && loc.Y > c.loc.Y - MonsterEdit.monsters.MonsterCatalog.catalog[c.monsterIdx].boxHeight - yAdd) {
                    return true;
                }
            }
            return false;
        }
    }
}
