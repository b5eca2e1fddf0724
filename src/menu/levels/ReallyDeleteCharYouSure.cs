/*
 * Shows the second confirmation and, on Yes, deletes the character. It uses the same layout as the
 * first dialog, but widens the panel to fit the longest warning line. Yes queues a delete job for
 * the slot selected in level 15 and, under the save list's lock, marks that slot as not existing.
 * It then re-inits level 15 and returns there. No and Cancel only return to level 15.
 */
using ProjectTower.hud;
using ProjectTower.map;
using ProjectTower.player;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.gamestate;
using ProjectTower.hud.notes;
using ProjectTower.storage;
using System.Threading;

namespace ProjectTower.menu.levels
{
    public class ReallyDeleteCharYouSure : MenuLevel
    {
        public const int YES = 0, NO = 1;

        public ReallyDeleteCharYouSure(Player p)
        {
            title = DialogEdit.LocStrings.GetLocString(245);
            showTitle = true;
            item = new MenuItem[]
            {
                new MenuItem(YES, DialogEdit.LocStrings.GetLocStr(208)),
                new MenuItem(NO, DialogEdit.LocStrings.GetLocStr(209))
            };
            infos = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(246), 32, 3);
            horizontalButtons = true;
            heavyConfirm = true;
            showParent = 15;
            hijackDraw = true;
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {
            float hdFactor = MapEdit.ScrollManager.GetHdFactor();
            scale *= hdFactor;
            // The width is at least 350 base units; a warning line measuring 420 at text size 0.55
            // widens it to 420, and the result is then multiplied by scale.
            float maxWidth = 350f;
            for (int i = 0; i < infos.Length; i++)
            {
                float w = Text.GetStringSpace(infos[i], 0.55f, p, 0);
                if (w > maxWidth) maxWidth = w;
            }
            int width = (int)(maxWidth * scale);
            int height = (int)(168 * scale);
            Rectangle outer = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - width / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - height / 2, width, height);
            InterfaceRender.DrawRect(outer, alpha, 4);
            Text.DrawText(title, new Vector2(outer.Center.X, outer.Y + 30f), new Color(1, 1, 1, alpha), 0.55f * scale, 1);
            for (int i = 0; i < infos.Length; i++)
            {
                // Warning lines are 24 units apart, starting 70 units below the top.
                Text.DrawText(infos[i], new Vector2(outer.Center.X, outer.Y + i * 24f * scale + 70f * scale), new Color(1, .8f, .8f, alpha), 0.55f * scale, 1);
            }
            for (int i = 0; i < item.Length; i++)
            {
                // Buttons sit at one third and two thirds of the panel width, 132 units below the
                // top.
                Vector2 loc = new Vector2(outer.X + outer.Width * ((1f + (float)i) / ((float)item.Length + 1f)), outer.Y + 132f * scale);
                Text.DrawText(item[i].str[0], loc, new Color(1, 1, 1, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);
                Rectangle mRect = new Rectangle(
                    (int)(loc.X - 40f * scale), (int)(loc.Y - 18 * scale), (int)(80 * scale), (int)(38 * scale));
                // Hovering makes this button the selection; a click only sets p.keyQueueAccept.
                if (MouseMgr.IsMouseInRect(p, mRect))
                {
                    selected = i;
                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }
                if (item[i].sel > 0)
                {
                    InterfaceRender.DrawRect(mRect, alpha * item[i].sel * 0.85f, 1);
                }
            }
            base.SelectedDraw(p, alpha, scale, dRect);
        }

        public override void Select(Player p, int o)
        {
            switch (selected)
            {
                case YES:
                    // delete this character
                    int emptySlot = p.menuMgr.menuLevel[15].selected;
                    // The stored data is handled by the queued job, keyed by player ID and slot;
                    // the in-memory flag below is changed right away.
                    StorageJobMgr.AddJob(StorageJob.JOB_WRITE_DELETE_CHAR, p.ID, emptySlot);
                    // Waits up to 1000 ms for the lock; if it cannot get it, the exists flag stays
                    // set, but the re-init and the transition still run.
                    if (Monitor.TryEnter(Game1.charSaveList.charSaveSemaphore, 1000))
                    {
                        try
                        {
                            Game1.charSaveList.charSaveChar[emptySlot].exists = false;
                        }
                        finally
                        {
                            // Releasing in finally frees the lock even when the flag write throws,
                            // such as for a slot index outside the array.
                            Monitor.Exit(Game1.charSaveList.charSaveSemaphore);
                        }
                    }
                    ((levels.createCharacter.CharListLevel)p.menuMgr.menuLevel[15]).Init();
                    p.menuMgr.DoLevelTrans(15);
                    break;
                case NO:
                    p.menuMgr.DoLevelTrans(15);
                    break;
            }
            base.Select(p, o);
        }

        public override void Cancel(Player p, int o)
        {
            p.menuMgr.DoLevelTrans(15);
            base.Cancel(p, o);
        }
    }
}
