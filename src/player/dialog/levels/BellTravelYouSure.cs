using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectTower.hud;
using System.Text;
using ProjectTower.map;
using ProjectTower.audio;
using ProjectTower.gamestate;
using ProjectTower.particles;
using ProjectTower.character;

namespace ProjectTower.player.dialog.levels
{
    //Confirm travelling by bell
    public class BellTravelYouSure : DialogMenuLevel
    {
        //Consts
        private const int YES = 0;
        private const int NO = 1;
        /// <summary>
        /// Column width passed to WordWrap for the description.
        /// </summary>
        private const int WORD_WRAP = 40;

        //Description of the bell travel
        private StringBuilder[] lines;

        //Icon of the bell that activated the menu
        private int icon;
        
        //Type of bell tower we're using
        private int type;
        public const int TYPE_NORMAL_BELL = 0;
        public const int TYPE_COOP_BELL = 1;
        /// <summary>
        /// An unknown type matches no case in Init and leaves lines as it was, which is null on
        /// first use and makes SelectedDraw fail on lines.Length.
        /// </summary>
        public const int TYPE_COOP_END_BELL = 2;

        //Constructor
        public BellTravelYouSure()
        {
            item = new DialogMenuItem[]
            {
                new DialogMenuItem(YES, DialogEdit.LocStrings.GetLocStr(208), null),   //YES
                new DialogMenuItem(NO, DialogEdit.LocStrings.GetLocStr(209), null),    //NO
            };

            //Assign the boilerplate menu data
            hijackDraw = true;
            horizontalButtons = true;
            showTitle = true;
            title = DialogEdit.LocStrings.GetLocString(255);
        }

        //Init the description for the bell type
        public void Init(Player p, int icon, int type)
        {
            this.type = type;

            switch (type)
            {
                //Ask if we want to fast travel to our respawn destination
                case TYPE_NORMAL_BELL:
                    {
                        lines = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(256), WORD_WRAP);
                    }
                    break;
                //Ask if we want to respawn to our co-op partner
                case TYPE_COOP_BELL:
                    {
                        lines = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(257), WORD_WRAP);
                    }
                    break;
                //Ask if we want to end the co-op game (that the respawned do so)
                case TYPE_COOP_END_BELL:
                    {
                        lines = WordWrap.Wrap(p, DialogEdit.LocStrings.GetLocStr(1039), WORD_WRAP);
                    }
                    break;
            }

            // SelectedDraw reads lines without a null check, so Init has to run before the first
            // draw.
            this.icon = icon;
        }

        //Draws the text on the middle of the screen + 2 options
        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            //Box width and height, with scale
            int width = (int)(480 * scale);
            int height = (int)(270 * scale);

            if (lines.Length > 2)
            {
                // The base height fits two lines; each extra line adds 30 px, so four lines give
                // 270 + 60 = 330 at scale 1.
                height += (int)((lines.Length - 2) * 30 * scale);
            }

            //Place the rectangle in the center of the screen
            Rectangle rect = new Rectangle((int)(MapEdit.ScrollManager.screenSize.X / 2) - width / 2,
                                           (int)(MapEdit.ScrollManager.screenSize.Y / 2) - height / 2,
                                           width,
                                           height);

            //Adjust the box if we're in coop
            rect = CoopAdjustRect(rect, p, 140);

            //Remember to draw the box!
            InterfaceRender.DrawRect(rect, alpha);

            //Draw the banners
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
            Text.DrawText(title, new Vector2(rect.Center.X, (rect.Y + 40 * scale)), new Color(1.0f, 1.0f, 0.6f, alpha), 0.55f * scale, 1);

            //Draw the lines text
            for (int i = 0; i < lines.Length; i++)
            {
                Text.DrawText(lines[i], new Vector2(rect.Center.X, (rect.Y + 100 * scale + i * 30 * scale)), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f * scale, 1);
            }

            //Draw the menu items and buttons
            for (int i = 0; i < item.Length; i++)
            {
                //Draw a button for item (apply xOffset for coop, and just in case, though it might not be needed)
                Vector2 loc = new Vector2(rect.X + rect.Width * ((1f + i) / (item.Length + 1f)), rect.Bottom - 58 * scale);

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

        //Accept fasttravel (teleport back to entrance/respawn position)
        public override void Select(Player p)
        {
            switch (selected)
            {
                case YES:
                    {
                        Character playerChar = CharMgr.GetPlayerCharacter(p);
                        if (playerChar != null)
                        {
                            // Fast travel state is set on the main player, and its respawn point
                            // is used even when the coop player rings the bell.
                            Player r = GameStateManager.GetMainPlayer();

                            //Holy effect here (like hijack crippling strike)
                            Sound.Play3DSound("holy", playerChar.loc);
                            // Normal bells use particle variant 66 and coop bells use 91.
                            ParticleManager.AddBackAdditiveParticle(36, new Vector2(), new Vector2(), 0, 0, (type == TYPE_NORMAL_BELL ? 66 : 91), playerChar.ID);

                            //Save the coop player's character
                            if (p.ID == GameStateManager.coopPlayerIdx)
                                p.WriteCharSave(playerChar);

                            //Play the bell animation
                            playerChar.anim.SetAnimation("bell");

                            playerChar.draw.consumableIdx = icon;
                            // Only the normal bell sets up fast travel here; for the coop bell
                            // types this method only plays the effect and animation and closes the
                            // menu.
                            if (type == TYPE_NORMAL_BELL)
                            {
                                r.fastTravelFrame = 5;
                                r.fastTravelDest = r.respawnLoc;
                                r.isFastTravel = true;
                            }

                            //Close the menu through a special transition
                            p.dialog.menuMgr.DoSpecialTrans(0);

                            //COOP sync (for normal bell only)
                            if (type == TYPE_NORMAL_BELL && GameStateManager.coopPlayerIdx > -1)
                            {
                                // The partner is given the same destination and frame count so
                                // both players travel together.
                                Player coopPlayer = PlayerMgr.GetCoopPlayer();

                                coopPlayer.fastTravelFrame = 5;
                                coopPlayer.fastTravelDest = r.respawnLoc;
                                coopPlayer.isFastTravel = true;
                            }
                        }
                        
                        // When no character is found, YES does nothing but the base call and the
                        // menu stays open.
                        break;
                    }
                case NO:
                    //Close the menu
                    Sound.PlayCancel();
                    p.dialog.menuMgr.DoSpecialTrans(0);
                    break;
            }

            //MUST BE CALLED LAST - FRAMEWORK BULLSHIT
            base.Select(p);
        }

        //Close the menu
        public override void Cancel(Player p)
        {
            Sound.PlayCancel();
            p.dialog.menuMgr.DoSpecialTrans(0);
            base.Cancel(p);
        }
    }
}
