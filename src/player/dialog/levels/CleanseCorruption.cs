using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.hud;
using System.Text;
using ProjectTower.map;
using ProjectTower.gamestate;
using ProjectTower.character;

namespace ProjectTower.player.dialog.levels
{
    //Pay salt to cleanse corruption
    public class CleanseCorruption : DialogMenuLevel
    {
        //Consts
        private const int YES = 0;
        /// <summary>
        /// Button ids double as indices into item; in the OK only layout the single button is YES.
        /// </summary>
        private const int NO = 1;

        //Description
        private const int WORD_WRAP = 40;
        private StringBuilder[] lines;

        //Cost of cleansing all the corruption
        private int cost = 0;

        //Which level to return to
        private int returnLevel = 0;

        //Constructor
        public CleanseCorruption()
        {
            hijackDraw = true;
            horizontalButtons = true;
            title = DialogEdit.LocStrings.GetLocString(262);
        }

        //Init
        public void Init(Player p, int returnLevel)
        {
            string description = DialogEdit.LocStrings.GetLocStr(270);
            // The cost is 10 salt per point of corruption, so 7 corruption costs 70; it is fixed
            // here and not recalculated while the box is open.
            cost = p.corruption * 10;
            if (cost <= 0)
            {
                // With no corruption to remove, the dialog changes to a single OK message that
                // only closes.
                description = DialogEdit.LocStrings.GetLocStr(271);
                item = new DialogMenuItem[]
                    {
                        new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(272), null),   //OK
                    };
            }
            else
            {
                item = new DialogMenuItem[]
                {
                    new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208), null),   //YES
                    new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209), null),    //NO
                };
            }
            lines = WordWrap.Wrap(p, description, WORD_WRAP);
            this.returnLevel = returnLevel;
        }

        //Draw the cleansing box
        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            //Box width and height, with scale
            int width = (int)(480 * scale);
            int height = (int)(280 * scale);

            // The OK only version uses a smaller box without banners or title and draws its text
            // 40 px higher.
            if (cost <= 0)
            {
                width = (int)(340 * scale);
                height = (int)(150 * scale);
            }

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
            if (cost > 0)
            {
                for (int i = 0; i < 4; i++)
                {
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
            }

            //Draw the lines text
            for (int i = 0; i < lines.Length; i++)
            {
                Text.DrawText(lines[i], new Vector2(rect.Center.X, (rect.Y + 85 * scale + (i * 30) * scale + (cost <= 0 ? -40f : 0f) * scale)), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f * scale, 1);
            }

            //Draw cost if there
            Vector2 loc = new Vector2((float)rect.Center.X, (float)rect.Center.Y) + new Vector2(0, 10) * scale;
            if (cost > 0)
            {
                // A dark strip just below the centre holds the cost on the right and the salt icon
                // on the left.
                InterfaceRender.DrawRect(new Rectangle((int)(loc.X - 100 * scale), (int)(loc.Y), (int)(200 * scale), (int)(40 * scale)),
                        alpha * 0.5f, 0);
                Text.DrawScore(cost, loc + new Vector2(80, 18) * scale, new Color(1.0f, 1.0f, 1.0f, alpha), 0.6f * scale, 2);
                InterfaceRender.DrawSaltIcon(loc + new Vector2(-80, 18) * scale, 0.6f * scale, alpha);
            }

            //Draw the menu items and buttons
            for (int i = 0; i < item.Length; i++)
            {
                //Draw a button for item (apply xOffset for coop, and just in case, though it might not be needed)
                loc = new Vector2(rect.X + rect.Width * ((1f + i) / (item.Length + 1f)), rect.Bottom - 52 * scale);

                //Horizontal buttons draw
                Text.DrawText(item[i].str[0], loc, new Color(1.0f, 1.0f, 1.0f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);

                //Check if mouse is in button
                Rectangle buttonRect = new Rectangle((int)(loc.X - 40 * scale), (int)(loc.Y - 18 * scale), (int)(80 * scale), (int)(38 * scale));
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
                case YES:
                    //Pay the salt and cleanse the corruption
                    if (cost > 0)
                    {
                        // When the player cannot afford it nothing happens and the menu stays
                        // open, since the return transition runs only after paying.
                        if (p.salt >= cost)
                        {
                            p.salt -= cost;
                            p.corruption = 0;

                            // Both the zero cost OK and NO leave through the same transition to
                            // the level given in Init.
                            p.dialog.menuMgr.DoSpecialTrans(returnLevel);
                        }
                    }
                    else
                    {
                        p.dialog.menuMgr.DoSpecialTrans(returnLevel);
                    }

                    break;
                //Return to the previous menu
                case NO:
                    p.dialog.menuMgr.DoSpecialTrans(returnLevel);
                    break;
            }

            //MUST BE CALLED LAST - FRAMEWORK BULLSHIT
            base.Select(p);
        }

        //Return to the previous menu
        public override void Cancel(Player p)
        {
            p.dialog.menuMgr.DoSpecialTrans(returnLevel);
            //MUST BE CALLED LAST - FRAMEWORK BULLSHIT
            base.Cancel(p);
        }
    }
}
