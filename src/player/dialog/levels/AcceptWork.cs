using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.hud;
using System.Text;
using ProjectTower.map;
using ProjectTower.gamestate;
using ProjectTower.character;

namespace ProjectTower.player.dialog.levels
{
    //Properly accept work for a menu
    public class AcceptWork : DialogMenuLevel
    {
        //Consts
        private const int YES = 0;
        /// <summary>
        /// Button ids double as indices into item, so YES must stay 0 and NO 1 to match the array
        /// order.
        /// </summary>
        private const int NO = 1;

        //Items needed to work
        private InvLoot costLoot;
        //Result of work
        private InvLoot outLoot;

        //Description
        private StringBuilder[] desc;
        /// <summary>
        /// Column width passed to WordWrap for the sanctuary intro.
        /// </summary>
        const int WORD_WRAP = 40;

        //Constructor
        public AcceptWork()
        {
            item = new DialogMenuItem[]
            {
                new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208), null),   //YES
                new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209), null),    //NO
            };

            //Assign the boilerplate menu data
            hijackDraw = true;
            horizontalButtons = true;
            // This class builds its own StringBuilder from GetLocStr rather than calling
            // GetLocString as the other dialogs do.
            title = new StringBuilder(DialogEdit.LocStrings.GetLocStr(1104));
        }

        //Get the loot information from the work menus
        public void Init(Player p)
        {
            // Cost and output are taken from levels 17 and 23 as they stand when Init runs, and
            // SelectedDraw dereferences both, so Init must be called before this level is drawn.
            costLoot = ((WorkMenu)p.dialog.menuMgr.menuLevel[17]).GetCost(p);
            outLoot = ((WorkUpgrade)p.dialog.menuMgr.menuLevel[23]).GetOutLoot(p);

            //Also get the NPC's intro
            if (CharMgr.GetPlayerCharacter(p) != null)
            {
                // A result of -1 means the character is in no sanctuary; desc is then left
                // unchanged, so text from an earlier Init can still be shown.
                int sanctuary = MapMgr.sanctuaryMgr.GetSanctuaryIn(CharMgr.GetPlayerCharacter(p));

                if (sanctuary > -1)
                {
                    int sanctuaryIntro = MapMgr.sanctuaryMgr.sanctuaries[sanctuary].creed;
                    string intro = DialogEdit.LocStrings.GetLocStr(1075);
                    // The sanctuary's creed offsets into PlayerStats.strs from 34, and that entry
                    // replaces the [x] token in the intro text.
                    intro = intro.Replace("[x]", PlayerStats.strs[34 + sanctuaryIntro].ToString());
                    desc = WordWrap.Wrap(p, intro, WORD_WRAP);
                }
            }
        }

        //Custom draw - a box that shows cost for the Work
        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            //Box width and height, with scale
            int width = (int)(420 * scale);
            int height = (int)(300 * scale);

            //Place the rectangle in the center of the screen
            Rectangle rect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2) - width / 2,
                                           (int)(MapEdit.ScrollManager.screenSize.Y / 2) - height / 2,
                                           width,
                                           height);

            //Adjust the box if we're in coop
            rect = CoopAdjustRect(rect, p, 0);

            //Remember to draw the box!
            InterfaceRender.DrawRect(rect, alpha);

            //Draw the title in the center of the rectangle
            Text.DrawText(title, new Vector2(rect.Center.X, (rect.Y + 30 * scale)), new Color(1.0f, 1.0f, 1.0f, alpha), 0.55f * scale, 1);

            //Draw the description if it exists
            if (desc != null)
            {
                for (int i = 0; i < desc.Length; i++)
                {
                    Text.DrawText(desc[i], new Vector2(rect.Center.X, (rect.Y + 80 * scale + i * 30 * scale)), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f * scale, 1);
                }
            }

            //Draw the load as how it would appear in the inventory
            //Similar to an "upgrade"
            float y = 180f;
            float xfp = 90f;
            Character target = CharMgr.GetPlayerCharacter(p);
            // Cost on the left and output on the right, 90 px either side of the centre, with an
            // arrow drawn between them at the same height.
            InterfaceRender.DrawItem(new Vector2(rect.Center.X - xfp * scale, rect.Y + y * scale), costLoot, alpha, 0.6f * scale, p, target, false, costLoot.count);
            InterfaceRender.DrawItem(new Vector2(rect.Center.X + xfp * scale, rect.Y + y * scale), outLoot, alpha, 0.6f * scale, p, target, false, outLoot.count);
            InterfaceRender.DrawArrow(new Vector2(rect.Center.X, rect.Y + y * scale), 1, alpha, 1f * scale);

            //Draw the menu items and buttons
            for (int i = 0; i < item.Length; i++)
            {
                //Draw a button for item (apply xOffset for coop, and just in case, though it might not be needed)
                Vector2 loc = new Vector2(rect.X + rect.Width * ((1f + i) / (item.Length + 1f)), rect.Y + 262 * scale);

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
            switch (selected)
            {
                // The exchange is done by the work menu's TurnInItem, and both choices return to
                // level 17.
                case YES:
                    //If we have the item and want to exchange it
                    WorkMenu workMenu = (WorkMenu)p.dialog.menuMgr.menuLevel[17];

                    //Remove from the player's inventory (count for multiple items)
                    workMenu.TurnInItem(p);
                    
                    //Return to the work menu
                    p.dialog.menuMgr.DoLevelTrans(17);

                    break;
                case NO:
                    p.dialog.menuMgr.DoLevelTrans(17);
                    break;
            }

            //MUST BE CALLED LAST - FRAMEWORK BULLSHIT
            base.Select(p);
        }

        //Return to the work menu
        public override void Cancel(Player p)
        {
            p.dialog.menuMgr.DoLevelTrans(17);
            base.Cancel(p);
        }
    }
}
