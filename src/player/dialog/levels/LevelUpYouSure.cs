/*
 * Shows a confirmation box for buying one or more levels with salt. Init must run before drawing:
 * it resets the level count to 1, computes the cost of one level and picks a yes/no layout when
 * the player can afford it, or a single-button layout when they cannot. While selected, the Y and
 * X keys lower and raise the level count, and each change recomputes the cached salt cost that
 * SelectedDraw and Select both read. Select hands the chosen count to the player only on YES, and
 * every exit path calls DoLevelTrans(4).
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.hud;
using ProjectTower.player;
using MapEdit;

namespace ProjectTower.player.dialog.levels
{
    public class LevelUpYouSure : DialogMenuLevel
    {
        /// <summary>
        /// These are the ids given to each DialogMenuItem, and Select compares them against
        /// selected.
        /// </summary>
        const int YES = 0;
        const int NO = 1;

        const int WORD_WRAP = 40;

        /// <summary>
        /// Cached cost of raising p.stats.level by levelCount; it must be recomputed whenever
        /// levelCount changes.
        /// </summary>
        int saltCost;
        /// <summary>
        /// Number of levels being bought; SelectedUpdate keeps it at least 1.
        /// </summary>
        int levelCount;
        System.Text.StringBuilder lines;
        System.Text.StringBuilder q;
        /// <summary>
        /// Set by Init; picks between the quantity layout and the title-only layout in
        /// SelectedDraw.
        /// </summary>
        bool canLevel;

        public LevelUpYouSure()
        {
            // These default items are replaced by Init.
            item = new DialogMenuItem[] {
                    new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                    new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
                };

            hijackDraw = true;
            horizontalButtons = true;
            title = DialogEdit.LocStrings.GetLocString(268);
            showParent = -1;
        }

        /// <summary>
        /// Because levelCount is reset here, a quantity chosen in an earlier opening does not carry
        /// over.
        /// </summary>
        public void Init(Player p)
        {
            levelCount = 1;
            showParent = -1;
            saltCost = LevelMgr.GetLevelSaltDifference(p.stats.level, p.stats.level + levelCount);

            // For example, a one-level cost of 500 with 300 salt gives the single-button layout.
            if (saltCost > p.salt)
            {
                title = DialogEdit.LocStrings.GetLocString(267);
                item = new DialogMenuItem[] {
                    new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(272))
                };
                canLevel = false;
            }
            else
            {
                // The two text pieces drawn on either side of the target-level box.
                infos = new System.Text.StringBuilder[] {
                    new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(269) + " "),
                    new System.Text.StringBuilder(DialogEdit.LocStrings.GetLocStr(1107))
                };
                lines = DialogEdit.LocStrings.GetLocString(273);
                q = new System.Text.StringBuilder("?");

                item = new DialogMenuItem[] {
                    new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                    new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
                };
                canLevel = true;
            }
        }


        public override void SelectedUpdate(Player p)
        {
            if (p.keyYToggle)
            {
                // At a count of 1, pressing Y only plays the cancel sound.
                if (levelCount > 1)
                {
                    ProjectTower.audio.Sound.PlaySelect();
                    p.draw.ClickQuantity(0);
                    levelCount--;
                    saltCost = LevelMgr.GetLevelSaltDifference(p.stats.level, p.stats.level + levelCount);
                }
                else
                {
                    ProjectTower.audio.Sound.PlayCancel();
                }
            }
            if (p.keyXInfo)
            {
                // The check uses the cost of one more level. From level 10 with levelCount 2, it
                // checks the cost from 10 to 13 and also requires 13 to stay below 549.
                if (LevelMgr.GetLevelSaltDifference(p.stats.level, p.stats.level + levelCount + 1) <= p.salt &&
                    p.stats.level + levelCount + 1 < 549)
                {
                    ProjectTower.audio.Sound.PlaySelect();
                    p.draw.ClickQuantity(1);
                    levelCount++;
                    // The cost is refreshed after the increment so the drawn cost and Select see
                    // the new count.
                    saltCost = LevelMgr.GetLevelSaltDifference(p.stats.level, p.stats.level + levelCount);
                }
                else
                {
                    ProjectTower.audio.Sound.PlayCancel();
                }
            }

            // Runs after the quantity change so the base menu handling works on the updated state.
            base.SelectedUpdate(p);
        }

        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            // A 480 by 200 box, scaled and centred on the screen, then passed through
            // CoopAdjustRect.
            int wd = (int)(480f * scale);
            int ht = (int)(200f * scale);
            Rectangle rect = new Rectangle((int)ScrollManager.screenSize.X / 2 - wd / 2, (int)ScrollManager.screenSize.Y / 2 - ht / 2, wd, ht);
            rect = CoopAdjustRect(rect, p, 140);

            ProjectTower.hud.InterfaceRender.DrawRect(rect, alpha);

            // Draw corners.
            for (int i = 0; i < 4; ++i)
            {
                // i%2 selects the right edge and a horizontal flip, and i/2 selects the bottom
                // edge and a vertical flip. The origin shifts by 320 or 256 so each flipped corner
                // lines up, giving top-left, top-right, bottom-left and bottom-right for i = 0 to
                // 3.
                SpriteTools.sprite.Draw(ProjectTower.hud.InterfaceRender.interfaceTex,
                    new Microsoft.Xna.Framework.Vector2(i % 2 == 0 ? rect.X : rect.Right, i / 2 == 0 ? rect.Y : rect.Bottom),
                    new Rectangle(128, 128, 448, 384), new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha * 0.45f), 0,
                    new Microsoft.Xna.Framework.Vector2(64f + (i % 2 != 0 ? 320 : 0), 64f + (i / 2 > 0 ? 256 : 0)),
                    0.65f * scale,
                    (i % 2 != 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (i / 2 > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None), 1);
            }
            if (canLevel)
            {
                const float TEXT_SCALE = 0.55f;
                Vector2 pos = new Vector2(rect.Center.X, rect.Y) + Vector2.Zero;
                Vector2 newPos = pos;

                // Moves the row left by half of both measured text widths plus 100, which roughly
                // centres it under the box's centre line.
                newPos.X += (Text.GetStringSpace(infos[0], 0.44f, p, 0) + 100f + Text.GetStringSpace(infos[1], 0.44f, p, 0)) * (0.5f * -scale);
                newPos.Y += 40f * scale;

                ProjectTower.hud.Text.DrawText(infos[0], newPos, new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha), 0.55f * scale, 0);
                newPos.X += Text.GetStringSpace(infos[0], 0.44f, p, 0) * scale + 18f * scale;
                // Draw our box.
                ProjectTower.hud.InterfaceRender.DrawQuantityBox(p, false, newPos, scale, alpha);
                ProjectTower.hud.Text.DrawScore(p.stats.level + levelCount, newPos + new Vector2(14f, 0f) * scale, new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha), TEXT_SCALE * scale, 0);
                float xOff = 0f;
                // Widens the gap for two- and three-digit target levels, so a target of 105 gives
                // an xOff of 20.
                if (p.stats.level + levelCount > 9)
                {
                    xOff = 10f;
                }
                if (p.stats.level + levelCount > 99)
                {
                    xOff = 20f;
                }
                ProjectTower.hud.InterfaceRender.DrawQuantityBox(p, true, newPos + new Vector2(47f + xOff, 0f) * scale, scale, alpha);
                newPos.X += (70f + xOff) * scale;
                ProjectTower.hud.Text.DrawText(infos[1], newPos, new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha), scale * 0.55f, 0);
            }
            else
            {
                ProjectTower.hud.Text.DrawText(title, new Vector2(rect.Center.X, rect.Y + 40f * scale), new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha), 0.55f * scale, 1);
            }

            float yOffset = 64f;
            ProjectTower.hud.InterfaceRender.DrawRect(new Rectangle(rect.Center.X - (int)(80f * scale), rect.Y + (int)(yOffset * scale),
                (int)(160f * scale), (int)(48f * scale)), alpha * 0.5f, 1);

            ProjectTower.hud.InterfaceRender.DrawSaltIcon(new Microsoft.Xna.Framework.Vector2(rect.Center.X - 50f * scale, rect.Y + (yOffset + 24f) * scale), 0.5f * scale, alpha);

            // Green and blue drop to 0 when the cost exceeds the salt held, tinting the number
            // red; otherwise it is near-white.
            float gray = (saltCost > p.salt ? 0f : 0.9f);
            ProjectTower.hud.Text.DrawScore(saltCost, new Vector2(rect.Center.X + 60f * scale, rect.Y + yOffset * scale + 24f * scale), 
                new Microsoft.Xna.Framework.Color(0.9f, gray, gray, alpha), 0.55f * scale, 2);


            for (int i = 0; i < item.Length; ++i)
            {
                // Options are spread evenly across the width, so two items sit at one third and
                // two thirds.
                Vector2 optionPos = new Vector2(rect.X + rect.Width * ((1 + i) / ((float)item.Length + 1)), rect.Bottom - 50f * scale);

                ProjectTower.hud.Text.DrawText(item[i].str[0], optionPos, new Microsoft.Xna.Framework.Color(1f, 1f, 1f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1, 70f * scale);

                Rectangle mouseRect = new Rectangle((int)(optionPos.X - 50f * scale), (int)(optionPos.Y - 18f * scale), (int)(100f * scale), (int)(38f * scale));
                // Hovering sets the selection, and a click queues an accept instead of selecting
                // at once.
                if (ProjectTower.hud.MouseMgr.IsMouseInRect(p, mouseRect))
                {
                    selected = i;
                    if (ProjectTower.hud.MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }
                if (item[i].sel > 0f)
                {
                    // The highlight fades in with the item's sel value.
                    ProjectTower.hud.InterfaceRender.DrawRect(mouseRect, alpha * item[i].sel * 0.85f, 1);
                }
            }
        }

        public override void Select(Player p)
        {
            // When the cost cannot be paid, any selection just closes the dialog.
            if (saltCost > p.salt)
            {
                p.dialog.menuMgr.DoLevelTrans(4);
            }
            else
            {
                switch (selected)
                {
                    case YES:
                        // The chosen count and levelupFrame go to the player; this dialog does not
                        // deduct salt itself.
                        p.levelupCount = levelCount;
                        p.levelupFrame = 5f;
                        ProjectTower.audio.Sound.PlaySnd("level");
                        p.dialog.menuMgr.DoLevelTrans(4);
                        break;
                    case NO:
                        p.dialog.menuMgr.DoLevelTrans(4);
                        break;
                }
            }

            base.Select(p);
        }

        public override void Cancel(Player p)
        {
            // Cancelling uses the same transition as every path in Select.
            p.dialog.menuMgr.DoLevelTrans(4);
            base.Cancel(p);
        }
    }
}
