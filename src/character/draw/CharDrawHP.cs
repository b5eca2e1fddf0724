/*
 * Draws an overhead status readout for a character: an HP bar, an SP bar shown only in monster
 * info mode, an attack-readiness bar and a damage number, all placed above the character's
 * rectangle in screen space.
 */
using Microsoft.Xna.Framework;

namespace ProjectTower.character.draw
{
    public class CharDrawHP
    {
        Character c;
        public CharDrawHP(Character c)
        {
            this.c = c;
        }

        public void DrawHP()
        {
            Vector2 loc = MapEdit.ScrollManager.GetScreenLoc(c.loc + new Vector2(0, -c.rects.height - 50), 0);
            // Bar values are percents of the maximum, and the update's gHP value is passed as the
            // second bar value.
            hud.InterfaceRender.DrawTinyBar(loc + new Vector2(-50, 10), new Vector2(100, 5), c.hp / c.stats.GetMaxHP() * 100, c.update.gHP / c.stats.GetMaxHP() * 100, 0.9f, 0.2f, 0.2f, 1, c.update.hpAlpha, true);
            
            //Show monster SP only in monster info mode
            if (debug.DebugMgr.monsterInfoMode)
                hud.InterfaceRender.DrawTinyBar(loc + new Vector2(-50, 15), new Vector2(100, 5), c.stamina / c.stats.GetMaxSP() * 100, c.update.gSP / c.stats.GetMaxSP() * 100, 0.2f, 0.9f, 0.2f, 1f, c.update.hpAlpha, true);

            //Time until attack is ready
            int cnt;
            // Scaled by 5 and capped at 100, so 12 gives 60 and 30 gives 100. Values of -1 or
            // below hide the bar.
            float timeUntilAttack = c.anim.GetTimeTilAttack() * 5;
            if (timeUntilAttack > 100)
                timeUntilAttack = 100;
            if (timeUntilAttack > -1)
                hud.InterfaceRender.DrawTinyBar(loc + new Vector2(-50, 20), new Vector2(100, 5), timeUntilAttack,timeUntilAttack, 0.2f, 0.2f, 0.9f, 1, c.update.hpAlpha, true);

            cnt = (int)c.update.dmgVal;
            // The damage value is truncated to an int and never shown below 1.
            if (cnt < 1) cnt = 1;
            hud.Text.DrawScore(cnt, loc + new Vector2(46, -3), new Color(1, 1, 1, c.update.hpAlpha*0.8f), 0.4f, 2);
        }
    }
}
