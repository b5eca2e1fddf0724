                
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.hud;
using ProjectTower.character;
using ProjectTower.map;
using ProjectTower.particles;
using ProjectTower.npcs;
using ProjectTower.gamestate;
using ProjectTower.settings;

namespace ProjectTower.player.dialog.levels
{
    //Accept Upgrade: Yes/No
    public class AcceptUpgrade : DialogMenuLevel
    {
        //Consts
        private const int YES = 0;
        /// <summary>
        /// Button ids double as indices into item, so YES must stay 0 and NO 1 to match the order
        /// of the array built in the constructor.
        /// </summary>
        private const int NO = 1;

        //Word Wrapped Title
        private System.Text.StringBuilder[] lines;

        //Loot that we need to upgrade in the first place (copy for reference)
        private InvLoot reqLoot;
        /// <summary>
        /// Copies made in Init, so the dialog keeps showing the values it opened with even if the
        /// inventory slot changes while it is up.
        /// </summary>
        private InvLoot upgradeLoot;
        private int invIdx;
        private int reqCount;
        private int cost;

        //Constructor
        public AcceptUpgrade()
        {
            // The order of this array sets the left to right order of the horizontal buttons, and
            // an entry's position is the value stored in selected.
            item = new DialogMenuItem[]
            {
                new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208), null),   //YES
                new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209), null),    //NO
            };

            hijackDraw = true;
            horizontalButtons = true;
            title = DialogEdit.LocStrings.GetLocString(254);
            // Menu level 8 is the one Select and Cancel return to, and whose Upgrades state the
            // YES branch reads and resets.
            showParent = 8;
        }

        //Initialize the loot info (important so it doesn't break if the loot changes while menu is up)
        public void Init(InvLoot reqLoot, InvLoot compareLoot, int invIdx, int reqCount, int cost)
        {
            // Nothing here rebuilds lines, so it stays null and every lines.Length term in
            // SelectedDraw adds nothing.
            lines = null;
            this.reqLoot = new InvLoot(reqLoot);
            this.upgradeLoot = new InvLoot(compareLoot);
            this.invIdx = invIdx;
            this.reqCount = reqCount;
            this.cost = cost;
        }

        //Draw the box during Upgrades
        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            //Box width and height, with scale
            int width = (int)(480 * scale);
            // Each wrapped line adds 30 px before scaling; at scale 1 with three lines the box is
            // 270 + 90 = 360 px tall.
            int height = (int)(270 * scale + (lines != null ? lines.Length * 30f : 0f) * scale);

            //Place the rectangle in the center of the screen
            Rectangle rect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2) - width / 2,
                                           (int)(MapEdit.ScrollManager.screenSize.Y / 2) - height / 2,
                                           width,
                                           height);
            //Adjust the box if we're in coop
            rect = CoopAdjustRect(rect, p, 0);

            //Remember to draw the box!
            InterfaceRender.DrawRect(rect, alpha);

            //Draw the banners
            for (int i = 0; i < 4; i++)
            {
                // Four passes draw one corner banner each: i % 2 picks left or right, i / 2 picks
                // top or bottom, and the flips mirror the same source region into each corner.
                SpriteTools.sprite.Draw(
                InterfaceRender.interfaceTex,
                (i % 2 == 0 ? new Vector2(rect.X, (i / 2 == 0 ? rect.Y : rect.Bottom)) : new Vector2((rect.Right), (i / 2 == 0 ? rect.Y : rect.Bottom))),
                new Rectangle(128, 128, 448, 384),
                new Color(1.0f, 1.0f, 1.0f, alpha * 0.45f),
                0.0f,
                new Vector2(64 + (i % 2 != 0 ? 320 : 0), 64 + (i / 2 > 0 ? 256 : 0)),
                0.65f * scale,
                (i % 2 != 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (i / 2 > 0 ? SpriteEffects.FlipVertically : SpriteEffects.None),
                1.0f);
            }

            //Draw the title in the center of the rectangle
            Text.DrawText(title, new Vector2(rect.Center.X, (rect.Y + 40 * scale)), new Color(1.0f, 1.0f, 1.0f, alpha), 0.55f * scale, 1);

            //Draw the lines text
            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Text.DrawText(lines[i], new Vector2(rect.Center.X, (rect.Y + 100 * scale + i * 30 * scale)), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f * scale, 1, 400 * scale);
                }
            }

            ///Draw the name of the item, like in the inventory
            Rectangle nameInvRect = new Rectangle(0, 0, (int)((Text.GetStringSpace(upgradeLoot.GetName(), 0.44f, p) + 80) * scale), (int)(52 * scale));
            // The item name row sits 120 px below the top, pushed down by the wrapped lines plus a
            // 16 px gap when lines exist.
            Vector2 nameInvLoc = new Vector2(rect.Center.X, rect.Y + 120 * scale + (lines != null ? lines.Length * 30 * scale + 16 * scale : 0));
            nameInvRect.Y = (int)(nameInvLoc.Y - 26 * scale);
            nameInvRect.X = (int)(nameInvLoc.X) - nameInvRect.Width / 2;
            InterfaceRender.DrawRect(nameInvRect, alpha * 0.5f, 2);
            // Moves the anchor from the row's centre to 30 px inside its left edge so the icon and
            // name start at the left.
            nameInvLoc.X -= (nameInvRect.Width / 2 - 30 * scale);
            InterfaceRender.DrawItem(nameInvLoc, upgradeLoot, alpha, 0.45f * scale, p, CharMgr.GetPlayerCharacter(p));
            Text.DrawText(upgradeLoot.GetName(), nameInvLoc + new Vector2(20, 0) * scale, new Color(1.0f, 1.0f, 1.0f, alpha), 0.55f * scale, 0);

            //Draw the menu items and buttons
            for (int i = 0; i < item.Length; i++)
            {
                //Draw a button for item (apply xOffset for coop, and just in case, though it might not be needed)
                Vector2 loc = new Vector2(rect.X + rect.Width * ((1f + i) / (item.Length + 1f)), rect.Y + (212 * scale + (lines != null ? lines.Length * 30 * scale : 0)));

                //Horizontal buttons draw
                Text.DrawText(item[i].str[0], loc, new Color(1.0f, 1.0f, 1.0f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);

                //Check if mouse is in button
                Rectangle buttonRect = new Rectangle((int)(loc.X - 40 * scale), (int)(loc.Y - 18 * scale), (int)(80 * scale), (int)(38 * scale));
                // Hovering selects the button, and a click only queues an accept; the choice
                // itself is carried out later through Select.
                if (MouseMgr.IsMouseInRect(p, buttonRect))
                {
                    selected = i;
                    if (MouseMgr.isClick)
                    {
                        p.keyQueueAccept = true;
                    }
                }

                //Draw the box on the selected item
                if (item[i].sel > 0)
                {
                    InterfaceRender.DrawRect(buttonRect, alpha * item[i].sel * 0.85f, 1);
                }
            }
        }

        //Select yes/no
        public override void Select(Player p)
        {
            // selected holds the index of the highlighted entry in item, which matches the YES and
            // NO constants.
            switch (selected)
            {
                //Accept the upgrade
                case YES:
                    {
                        //Remember the old item for the particle effect
                        InvLoot oldLoot = new InvLoot(p.playerInv.inventory[this.invIdx]);

                        //Get the current category so we don't have to go back to index 0 upon upgrade
                        int cat = ((Upgrades)p.dialog.menuMgr.menuLevel[8]).selCategory;

                        //Use correct amount of materials
                        for (int i = 0; i < this.reqCount; i++)
                        {
                            // Takes one material per call, so reqCount calls remove the full
                            // amount; the category and index come from the copy made in Init.
                            p.playerInv.UseMaterialDef(reqLoot.category, reqLoot.catalogIdx);
                        }

                        //Decrement cost (salt)
                        p.salt -= this.cost;

                        //Upgrade the weapon/armor
                        p.playerInv.inventory[this.invIdx].upgrade++;

                        //Award the achievement for finally fully upgrading a weapon
                        if (p.playerInv.inventory[this.invIdx].upgrade >= 7)
                        {
                            // Triggers on every upgrade that leaves the level at 7 or above, not
                            // only the step that first reaches 7.
                            Achievements.AwardAchievement(35, p);
                        }

                        //Erase the title if it exists (conflict with upgrades)
                        p.playerInv.inventory[this.invIdx].title = null;

                        //Grab the new loot for the loot rotation
                        InvLoot newLoot = new InvLoot(p.playerInv.inventory[this.invIdx]);

                        //Initialize the upgrade glow effect
                        p.draw.InitUpgradeGlow(p.dialog.npcIdx, oldLoot, newLoot, 0);

                        //Play the upgrade animation
                        NPCMgr.SetSanctuaryNPCAnimation(p.dialog.npcIdx, "smith");

                        //Go to the Upgrade menu
                        //Or, "refresh it" by reinitializing
                        p.dialog.menuMgr.DoLevelTrans(8);
                        ((Upgrades)p.dialog.menuMgr.menuLevel[8]).Init(p, ((Upgrades)p.dialog.menuMgr.menuLevel[8]).returnLevel,
                            ((Upgrades)p.dialog.menuMgr.menuLevel[8]).upgradeType);
                        ((Upgrades)p.dialog.menuMgr.menuLevel[8]).page = 0;
                        // The reinitialised menu may offer fewer categories than before, so the
                        // old selection is restored only while it is still a valid index.
                        if (cat < ((Upgrades)p.dialog.menuMgr.menuLevel[8]).categories.Length)
                        {
                            ((Upgrades)p.dialog.menuMgr.menuLevel[8]).selCategory = cat;
                        }
                        //Reinitialize the loot to reload category
                        ((Upgrades)p.dialog.menuMgr.menuLevel[8]).SetLootFromCategory(p);
                    }
                    // The transition to level 8 and its reset come before the category fix-up, so
                    // SetLootFromCategory rebuilds the list from the restored category.
                    break;
                //Return to the upgrades menu
                case NO:
                    p.dialog.menuMgr.DoLevelTrans(8);
                    break;
            }

            //MUST BE CALLED LAST - FRAMEWORK BULLSHIT
            base.Select(p);
        }

        //Return to the upgrades menu
        public override void Cancel(Player p)
        {
            // Level 8 is the upgrades menu that this dialog opens over.
            p.dialog.menuMgr.DoLevelTrans(8);
            //MUST BE CALLED LAST - FRAMEWORK BULLSHIT
            base.Cancel(p);
        }
    }
}
