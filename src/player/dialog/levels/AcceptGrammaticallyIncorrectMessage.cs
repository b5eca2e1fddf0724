using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.hud;
using System.Text;
using ProjectTower.map;
using ProjectTower.gamestate;
using ProjectTower.character;

namespace ProjectTower.player.dialog.levels
{
    //Accept the Grammatically Incorrect Message
    public class AcceptGrammaticallyIncorrectMessage : DialogMenuLevel
    {
        //Consts
        private const int YES = 0;
        /// <summary>
        /// Button ids double as indices into item, so YES must stay 0 and NO 1 to match the array
        /// order.
        /// </summary>
        private const int NO = 1;

        //Word Wrapped Title
        private StringBuilder[] lines;

        //Constructor
        public AcceptGrammaticallyIncorrectMessage(Player p)
        {
            item = new DialogMenuItem[]
            {
                new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(239), null),   //YES
                new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(250), null),    //NO
            };

            //Assign the boilerplate menu data
            hijackDraw = true;
            horizontalButtons = true;
            title = DialogEdit.LocStrings.GetLocString(248);
            // The text is wrapped once here using the player passed to the constructor, at a width
            // of 40 with a limit argument of 3.
            lines = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(249), 40, 3);
            // Level 9 is the message writing menu that NO and Cancel return to and whose icon YES
            // reads.
            showParent = 9;
        }

        //Custom draw - a box with the warning text and the buttons
        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            //Box width and height, with scale
            int width = (int)(480 * scale);
            int height = (int)(260 * scale);

            //Place the rectangle in the center of the screen
            Rectangle rect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2) - width / 2,
                                           (int)(MapEdit.ScrollManager.screenSize.Y / 2) - height / 2,
                                           width,
                                           height);
            //Adjust the box if we're in coop
            if (GameStateManager.coopPlayerIdx > -1)
            {
                // The coop shift is done by hand here and not through CoopAdjustRect: 140 px left
                // in split screen, 640 px left for the main online player, 320 px right for the
                // other.
                if (GameStateManager.splitScreenCoopMode)   //Split screen coop
                {
                    rect.X -= 140;
                }
                else if (p.ID == GameStateManager.mainPlayerIdx) //Online player1
                {
                    rect.X -= 640;
                }
                else
                {
                    rect.X += 320;                  //Online player2
                }
            }

            //Remember to draw the box!
            InterfaceRender.DrawRect(rect, alpha);

            //Draw the title in the center of the rectangle
            Text.DrawText(title, new Vector2(rect.Center.X, (rect.Y + 30 * scale)), new Color(1.0f, 1.0f, 1.0f, alpha), 0.55f * scale, 1, 450 * scale);

            //Draw the lines text
            for (int i = 0; i < lines.Length; i++)
            {
                Text.DrawText(lines[i], new Vector2(rect.Center.X, (rect.Y + 90 * scale + i * 30 * scale)), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f * scale, 1, 450 * scale);
            }

            //Draw the menu items and buttons
            for (int i = 0; i < item.Length; i++)
            {
                //Draw a button for item (apply xOffset for coop, and just in case, though it might not be needed)
                Vector2 loc = new Vector2(rect.X + rect.Width * ((1f + i) / (item.Length + 1f)), rect.Y + 212 * scale);

                //Horizontal buttons draw
                Text.DrawText(item[i].str[0], loc, new Color(1.0f, 1.0f, 1.0f, alpha * (0.5f + item[i].sel * 0.5f)), 0.55f * scale, 1);

                //Check if mouse is in button
                float space = Text.GetStringSpace(item[i].str[0], 0.44f, p) + 28f;
                // The hit box is sized to the measured label width plus 28 px, so wide labels stay
                // clickable; the other dialogs use a fixed 80 px box.
                Rectangle buttonRect = new Rectangle((int)(loc.X - space * 0.5f * scale + 5 * scale), (int)(loc.Y - 18 * scale), (int)(space * scale), (int)(38 * scale));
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
                    {
                        //Show the player consuming the message
                        Character playerChar = CharMgr.GetPlayerCharacter(p);
                        if (playerChar != null)
                        {
                            playerChar.anim.SetAnimation("bottle");
                            // The icon is read from the level 9 menu so the consume animation
                            // shows the message's own item.
                            playerChar.draw.consumableIdx = ((WriteMessage)p.dialog.menuMgr.menuLevel[9]).icon;
                        }

                        //Close the menu through a special transition
                        p.dialog.menuMgr.DoSpecialTrans(0);
                    }
                    // The animation is set before the special transition closes the menu.
                    break;
                case NO:
                    //Go back to writing the message
                    p.dialog.menuMgr.DoLevelTrans(9);
                    break;
            }

            //MUST BE CALLED LAST - FRAMEWORK BULLSHIT
            base.Select(p);
        }

        //Return to writing the message
        public override void Cancel(Player p)
        {
            p.dialog.menuMgr.DoLevelTrans(9);
            base.Cancel(p);
        }
    }
}
