/*
 * Lists the work items a sanctuary asks for, each costing a number of one material and granting
 * devotion to the sanctuary's creed. Init parses the given strings into items and skips those
 * whose completion flag the player already has. SelectedUpdate moves the selection and opens the
 * work upgrade level when the player holds enough of the material. TurnInItem spends the
 * materials, raises the creed level and records the flag, then rebuilds the list from the same
 * strings. PurgeWork clears a creed's unlock counters and completion flags.
 */
using Microsoft.Xna.Framework;
using ProjectTower.audio;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.hud;
using ProjectTower.loot;
using ProjectTower.map;
using ProjectTower.sanctuary;
using ProjectTower.settings;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProjectTower.player.dialog.levels
{
    public class WorkMenu : DialogMenuLevel
    {
        /// <summary>
        /// One entry parsed from a string of the form name/count devotion; for example, X/3 2 gives
        /// material X, count 3 and devotion 2.
        /// </summary>
        struct WorkItem
        {
            public InvLoot loot;
            public int count;
            public int devotion;
            public float alpha;
            public StringBuilder title;
            /// <summary>
            /// Position among the parsed entries; it is part of the completion flag, so two entries
            /// for the same material and count stay distinct.
            /// </summary>
            public int idx;

            public WorkItem(string s, int idx)
            {
                try
                {
                    string[] a = s.Split('/');

                    loot = new InvLoot();
                    loot.InitFromName(a[0]);

                    string[] b = a[1].Split(' ');
                    
                    count = System.Convert.ToInt32(b[0]);
                    devotion = System.Convert.ToInt32(b[1]);
                    // The title is looked up in the loot catalog in the current language.
                    title = new StringBuilder(LootEdit.loot.LootCatalog.category[loot.category].loot[loot.catalogIdx].title[Game1.language]);
                    alpha = 0;
                    this.idx = idx;
                }
                catch
                {
                    // Any parse or lookup failure leaves count at 0, which Init uses to drop the
                    // entry.
                    count = 0;
                    devotion = 0;
                    loot = null;
                    alpha = 0;
                    title = null;
                    this.idx = idx;
                }
            }
        }

        /// <summary>
        /// Items still open for the current sanctuary; rebuilt on every Init.
        /// </summary>
        WorkItem[] workItem;
        /// <summary>
        /// Vertical list offset in unscaled units, 80 per row.
        /// </summary>
        float scroll;

        public bool active;

        public int selItem;

        /// <summary>
        /// The strings passed to the last Init, kept so that TurnInItem can rebuild the list.
        /// </summary>
        List<string> reserveList;
        /// <summary>
        /// Returns a copy of the selected item's material, with count set to the amount required.
        /// </summary>
        public InvLoot GetCost(Player p)
        {
            return new InvLoot(workItem[selItem].loot) { count = workItem[selItem].count };
        }
        /// <summary>
        /// Only acts if the player's character is inside a sanctuary; the rebuild at the end runs
        /// either way.
        /// </summary>
        public void TurnInItem(Player p)
        {
            int reqCount = workItem[selItem].count;
            int hasCount = p.playerInv.GetMaterialDefCount(workItem[selItem].loot.category, workItem[selItem].loot.catalogIdx);

            Character pc = CharMgr.GetPlayerCharacter(p);

            if (pc != null)
            {
                int sanct = MapMgr.sanctuaryMgr.GetSanctuaryIn(pc);

                if (sanct > -1)
                {
                    Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanct];

                    // Removes the required material one unit per call.
                    for (int i = 0; i < reqCount; i++)
                    {
                        p.playerInv.UseMaterialDef(workItem[selItem].loot.category, workItem[selItem].loot.catalogIdx);
                    }

                    // Creed level is capped at 7; every turn-in that reaches or passes 7 awards
                    // achievement 34.
                    p.creedLevel[s.creed] += workItem[selItem].devotion;

                    if (p.creedLevel[s.creed] >= 7)
                    {
                        Achievements.AwardAchievement(34);

                        p.creedLevel[s.creed] = 7;
                    }

                    // Counts the unlock under the creed and the option selected in the work
                    // upgrade level.
                    p.creedUnlocks[s.creed, ((WorkUpgrade)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_WORK_UPGRADE]).selItem]++;

                    string title = WorkTitle(s, workItem[selItem]);

                    // The flag marks the item as done, so the rebuild by Init leaves it out.
                    p.flags.Add(title);
                }
            }

            Init(p, reserveList);
        }
        /// <summary>
        /// Builds the completion flag. Example: creed 2, material X, count 3 and idx 1 give
        /// #wi#_2_X_3_1.
        /// </summary>
        static string WorkTitle(Sanctuary sanct, WorkItem wItem)
        {
            return "#wi#" + '_' + sanct.creed.ToString() + '_' + wItem.loot.name + '_' + wItem.count.ToString() + '_' + wItem.idx.ToString();
        }

        /// <summary>
        /// Resets the creed's four unlock counters and removes the completion flags whose creed
        /// matches.
        /// </summary>
        public static void PurgeWork(Player p, int creed)
        {
            GameConsole.WriteLine("Purging " + creed.ToString() + "...");

            for (int i = 0; i < 4; i++)
            {
                p.creedUnlocks[creed, i] = 0;
            }

            int size = 0;

            while (true)
            {
                size++;

                bool removed = false;

                // Each pass removes the first matching flag and restarts the scan, since RemoveAt
                // shifts the later entries.
                for (int i = 0; i < p.flags.Count; i++)
                {
                    if (p.flags[i].StartsWith("#wi#_"))
                    {
                        // Only the single character after the prefix is read and compared with
                        // creed.
                        string a = p.flags[i].Substring("#wi#_".Length, 1);

                        try
                        {
                            if (System.Convert.ToInt32(a) == creed)
                            {
                                GameConsole.WriteLine("Purged " + p.flags[i] + ".");
                                p.flags.RemoveAt(i);

                                removed = true;

                                break;
                            }
                        }
                        catch
                        {
                            
                        }
                    }
                }

                // Passes continue while a flag is removed, up to 100 of them. A flag removed on
                // pass 101 ends the loop with an overload message, so at most 101 flags are
                // removed per call.
                if (removed)
                {
                    if (size <= 100)
                    {
                        continue;
                    }
                    GameConsole.WriteLine("Overload.");
                }

                break;
            }

            GameConsole.WriteLine("Purging complete.");
        }

        public WorkMenu()
        {
            hijackDraw = true;
            hijackUpdate = true;
        }

        /// <summary>
        /// Stores the items for later rebuilds and keeps entries only while the player's character
        /// is in a sanctuary; otherwise the list ends empty.
        /// </summary>
        public void Init(Player p, List<string> items)
        {
            reserveList = items;

            Character pc;
            int sanct;

            List<WorkItem> wis = new List<WorkItem>();

            int idx = 0;

            pc = CharMgr.GetPlayerCharacter(p);

            if (pc != null)
            {
                sanct = MapMgr.sanctuaryMgr.GetSanctuaryIn(pc);

                if (sanct > -1)
                {
                    Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanct];

                    foreach (string q in items)
                    {
                        // Strings without a slash are skipped and do not advance idx.
                        if (q.Contains('/'))
                        {
                            var wi = new WorkItem(q, idx) ;
                            // idx counts every slash entry, including failed and finished ones, so
                            // an item's flag stays the same when other items are completed.
                            idx++;

                            // Entries with count 0, including failed parses, get no title and are
                            // dropped below.
                            string title = wi.count > 0 ? WorkTitle(s, wi) : null;

                            if (!p.flags.Contains(title))
                            {
                                if (wi.count > 0)
                                {
                                    wis.Add(wi);
                                }
                            }
                        }
                    }
                }
            }

            workItem = wis.ToArray();
        }

        public override void SelectedUpdate(Player p)
        {
            // The list may shrink after a turn-in, so a selection past the end is pulled back to
            // 0.
            if (selItem >= workItem.Length)
            {
                selItem = 0;
            }

            // Input is read only while the player has a character.
            if (CharMgr.GetPlayerCharacter(p) != null)
            {
                if (p.keyUp)
                {
                    Sound.PlaySelect();

                    selItem--;
                    if (selItem < 0)
                    {
                        selItem = 0;
                    }
                }
                if (p.keyDown)
                {
                    Sound.PlaySelect();

                    selItem++;
                    if (selItem >= workItem.Length)
                    {
                        selItem = workItem.Length - 1;
                        if (selItem < 0)
                        {
                            selItem = 0;
                        }
                    }
                }

                if (p.keyBCancel)
                {
                    Sound.PlayCancel();

                    p.dialog.menuMgr.DoSpecialTrans(100);
                }

                // Accept opens the work upgrade level only when the player holds at least the
                // required count; otherwise nothing happens.
                if (p.keyAccept)
                {
                    if (selItem < workItem.Length)
                    {
                        int reqCount = workItem[selItem].count;
                        int hasCount = p.playerInv.GetMaterialDefCount(workItem[selItem].loot.category, workItem[selItem].loot.catalogIdx);

                        if (reqCount <= hasCount)
                        {
                            Sound.PlayConfirm();

                            ((WorkUpgrade)p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_WORK_UPGRADE]).Init(p);

                            p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_WORK_UPGRADE);
                        }
                    }
                }

                // The highlight fades at 10 per second, toward 1 for the selection and toward 0
                // for the others.
                for (int i = 0; i < workItem.Length; i++)
                {
                    if (i == selItem)
                    {
                        if (workItem[i].alpha < 1)
                        {
                            workItem[i].alpha += Game1.frameTime * 10f;

                            if (workItem[i].alpha > 1)
                            {
                                workItem[i].alpha = 1;
                            }
                        }
                    }
                    else
                    {
                        if (workItem[i].alpha > 0)
                        {
                            workItem[i].alpha -= Game1.frameTime * 10f;

                            if (workItem[i].alpha < 0)
                            {
                                workItem[i].alpha = 0;
                            }
                        }
                    }
                }

                float start, scr, diff, scroll2;

                // Keeps one row of margin above and below a 260-unit view. Example: selItem 2
                // gives start 160, an upper bound of 80 and a lower bound of 160 - 260 + 80 = -20.
                start = selItem * 80f;
                scr = selItem > 0 ? start - 80f : start;

                if (scroll > scr)
                {
                    scroll -= (scroll - scr) * Game1.frameTime * 10f;

                    if (scroll < scr)
                    {
                        scroll = scr;
                    }
                }

                diff = 260f;
                scroll2 = selItem < workItem.Length - 1 ? start - diff + 80f : start - diff;

                if (scroll < scroll2)
                {
                    scroll += (scroll2 - scroll) * Game1.frameTime * 10f;

                    if (scroll > scroll2)
                    {
                        scroll = scroll2;
                    }
                }
            }
        }
        /// <summary>
        /// Draws only while the menu is visible and the player's character stands in a sanctuary.
        /// </summary>
        public override void Draw(Player p, float scale)
        {
            if (alpha > 0)
            {
                Character pc = CharMgr.GetPlayerCharacter(p);
                int sanct = MapMgr.sanctuaryMgr.GetSanctuaryIn(pc);

                if (pc != null && sanct > -1)
                {
                    Rectangle dRect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2 + alpha * 10 * scale),
                        (int)(MapEdit.ScrollManager.screenSize.Y / 2 - 200 * scale),
                        (int)(520 * scale), (int)(370 * scale));

                    dRect = CoopAdjustRect(dRect, p, 0);

                    InterfaceRender.DrawRect(dRect, alpha * 0.7f);

                    InterfaceRender.DrawRect(new Rectangle(dRect.X, (int)(dRect.Bottom + 5 * scale), dRect.Width, (int)(50 * scale)), alpha);

                    Text.DrawText(InvPicker.strs[InvPicker.STRING_SELECT],
                        new Vector2(dRect.X + 20 * scale, dRect.Bottom + 30 * scale),
                        new Color(1, 1, 1, alpha), 0.45f * scale, 0, p);
                    
                    if (p.dialog.menuMgr.curLev == DialogMenuMgr.LEVEL_WORK_UPGRADE)
                    {
                        Text.DrawText(InvPicker.strs[InvPicker.STRING_UPGRADE],
                            new Vector2(dRect.X + 190 * scale, dRect.Bottom + 30 * scale),
                            new Color(1, 1, 1, alpha), 0.45f * scale, 0, p);
                    }

                    Text.DrawText(InvPicker.strs[InvPicker.STRING_CLOSE],
                        new Vector2(dRect.X + 360 * scale, dRect.Bottom + 30 * scale),
                        new Color(1, 1, 1, alpha), 0.45f * scale, 0, p);

                    Sanctuary s = MapMgr.sanctuaryMgr.sanctuaries[sanct];

                    for (int i = 0; i < workItem.Length; i++)
                    {
                        Vector2 v = new Vector2(dRect.X + 32 * scale, dRect.Y + 32 * scale + i * 80 * scale - scroll * scale);

                        float ca = 1;

                        if (v.Y < dRect.Y + 32 * scale)
                        {
                            ca -= (dRect.Y + 32 * scale - v.Y) * 0.1f;
                        }

                        if (v.Y > dRect.Y + 320 * scale)
                        {
                            ca -= (v.Y - (dRect.Y + 320 * scale)) * 0.1f;
                        }

                        Rectangle rect = new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale), (int)(488 * scale), (int)(80 * scale));

                        // Hovering a row selects it and a click queues an accept, but only while
                        // this level, not the upgrade level, is current.
                        if (p.dialog.menuMgr.curLev == DialogMenuMgr.LEVEL_WORK && MouseMgr.IsMouseInRect(p, rect))
                        {
                            selItem = i;

                            if (MouseMgr.isClick)
                            {
                                p.keyQueueAccept = true;
                            }
                        }

                        if (ca > 0)
                        {
                            InterfaceRender.DrawRect(rect, 0.2f * alpha * ca, 1);
                            InterfaceRender.DrawRect(new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale), (int)(488 * scale), (int)(40 * scale)), 0.2f * alpha * ca, 1);

                            if (workItem[i].alpha > 0)
                            {
                                InterfaceRender.DrawRect(new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale),
                                    (int)(488 * scale), (int)(80 * scale)), alpha * ca * workItem[i].alpha, 1);

                                InterfaceRender.DrawRect(new Rectangle((int)(v.X - 16 * scale), (int)(v.Y - 16 * scale),
                                    (int)(488 * scale), (int)(80 * scale)), alpha * ca * workItem[i].alpha * 0.5f, 0);
                            }

                            InterfaceRender.DrawRect(new Rectangle((int)(v.X - 12 * scale), (int)(v.Y - 12 * scale),
                                (int)(72 * scale), (int)(72 * scale)), alpha * ca * 0.5f, 2);

                            InterfaceRender.DrawCreed(s.creed, v + new Vector2(24, 24) * scale, 1.1f * scale, alpha * ca);

                            // As the upgrade level fades in, the row text fades out by the same
                            // amount.
                            if (p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_WORK_UPGRADE].alpha > 0)
                            {
                                ca -= p.dialog.menuMgr.menuLevel[DialogMenuMgr.LEVEL_WORK_UPGRADE].alpha;
                            }

                            if (ca > 0)
                            {
                                Text.DrawText(
                                    workItem[i].title,
                                    v + new Vector2(74, 4) * scale,
                                    new Color(1, 1, 1, alpha * ca),
                                    0.5f * scale, 0);

                                int reqCount = workItem[i].count;
                                int hasCount = p.playerInv.GetMaterialDefCount(workItem[i].loot.category, workItem[i].loot.catalogIdx);

                                InterfaceRender.DrawItem(v + new Vector2(333, 41) * scale,
                                    workItem[i].loot, alpha * ca, 0.4f * scale, p, pc);

                                // Held and required counts, drawn red when the player holds too
                                // few.
                                Text.DrawFraction(hasCount, workItem[i].count,
                                    v + new Vector2(308, 41) * scale,
                                    new Color(1, (hasCount >= reqCount) ? 1 : 0, (hasCount >= reqCount) ? 1 : 0, alpha * ca),
                                    0.5f * scale);

                                // Devotion reward, shown beside the creed icon.
                                InterfaceRender.DrawCreed(s.creed, v + new Vector2(432, 41) * scale, 0.45f * scale, alpha * ca);

                                Text.DrawScore(workItem[i].devotion,
                                    v + new Vector2(400, 41) * scale,
                                    new Color(1, 1, 1, alpha * ca),
                                    0.5f * scale, 0);
                            }
                        }
                    }
                }
            }
        }
    }
}
