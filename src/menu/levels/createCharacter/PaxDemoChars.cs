/*
 * Offers four fixed demo characters, loaded from files instead of the player's saves, in one
 * column split into two captioned pairs, with a Cancel entry at the bottom. Init reads the four
 * files and fills the item labels, SelectedUpdate animates the loaded characters, and SelectedDraw
 * lays out slots, captions and portraits. Select loads the picked character the same way
 * CharListLevel does, through the main player's dataIdx and special transition 1. Init must run
 * before the others, since they index charSaveChar, which is allocated only there.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.player;
using ProjectTower.hud;
using MapEdit;
using ProjectTower.character.draw;
using ProjectTower.texturesheet;
using System.IO;
using ProjectTower.storage;
using ProjectTower.gamestate;

namespace ProjectTower.menu.levels.createCharacter
{
    public class PaxDemoChars : MenuLevel
    {
        /// <summary>
        /// Number of demo characters; items 0 to 3 map onto charSaveChar and item 4 is Cancel.
        /// </summary>
        const int TOTAL_CHARS = 4;
        public CharSaveChar[] charSaveChar;
        StringBuilder[] classes;
        StringBuilder[] captions;

        public PaxDemoChars()
        {
            // Four slot items plus a final Cancel item; the last index is treated as Cancel in
            // drawing and Select.
            this.item = new MenuItem[5];

            for (int i = 0; i < this.item.Length; i++)
            {
                if (i == this.item.Length - 1)
                {
                    this.item[i] = new MenuItem(i, "Cancel");
                }
                else
                {
                    this.item[i] = new MenuItem(i, "Empty Slot");
                }
            }

            this.hijackDraw = true;
            this.title = new StringBuilder("Character Roster");

            // Indexed by slot, so classes[i] labels demo character i and needs at least
            // TOTAL_CHARS entries.
            classes = new StringBuilder[]
            {
                new StringBuilder("Fierce Berzerker"), new StringBuilder("Calm Cleric"), new StringBuilder("Iron Swordsman"), new StringBuilder("Dark Reaper")
            };

            // One caption per pair of slots, drawn above slots 0 and 2.
            captions = new StringBuilder[]
            {
                new StringBuilder("Beginner"), new StringBuilder("Intermediate")
            };
        }

        public void Init()
        {
            charSaveChar = new CharSaveChar[TOTAL_CHARS];
            for (int i = 0; i < charSaveChar.Length; i++)
            {
                // Each slot reads its own file, demo0.dsv to demo3.dsv, and File.Open throws if
                // one is missing.
                BinaryReader iStream = new BinaryReader(
                    File.Open("./character/demo/demo" + i + ".dsv", FileMode.Open, FileAccess.Read));
                charSaveChar[i] = new CharSaveChar(i);

                // The character is read only when the leading 32-bit value is 29; otherwise the
                // slot keeps its freshly constructed state.
                if (iStream.ReadInt32() == 29)
                {
                    charSaveChar[i].Read(iStream);
                }
                iStream.Close();
            }


            for (int i = 0; i < TOTAL_CHARS; i++)
            {
                if (charSaveChar[i].exists)
                {
                    item[i].str = new StringBuilder[]
                    {
                        new StringBuilder(charSaveChar[i].p.name), new StringBuilder("Level " + charSaveChar[i].p.stats.level)
                    };
                }
            }
        }

        public override void SelectedDraw(Player p, float alpha, float scale, Rectangle dRect)
        {

            CharRobeVertexBufferDraw.SetProjection(ScrollManager.screenSize);
            CharCapeVertexBufferDraw.SetProjection(ScrollManager.screenSize);
            int width = 426;
            int height = 600;
            
            Rectangle editRect = new Rectangle((int)ScrollManager.screenSize.X / 2 - width / 2,
                                        (int)ScrollManager.screenSize.Y / 2 - height / 2, width, height);

            InterfaceRender.DrawRect(editRect, alpha);

            Text.DrawText(this.title, new Vector2(editRect.Center.X, editRect.Y + 30), new Color(1, 1, 1, alpha), 0.55f);

            for (int i = 0; i < item.Length; i++)
            {
                // Slots stack in one column with an extra 40 units per pair to make room for the
                // captions: slot 0 starts 96 units below the box top, slot 1 at 198, slot 2 at 340
                // and slot 3 at 442.
                Vector2 perPos = new Vector2(editRect.X + 16 + ((i/5)*310), editRect.Y + 56 + (i % 5)*102 + ( (i/2)+1 )*40);

                // Captions go above the first slot of each pair, with arrows at both ends of the
                // measured caption width.
                if (i % 2 == 0 && i / 2 < 2)
                {
                    Vector2 captionLoc = new Vector2(editRect.Center.X, perPos.Y - 20);
                    Text.DrawText(captions[i / 2], captionLoc, new Color(.5f, .5f, .5f, alpha), .55f);
                    InterfaceRender.DrawArrow(captionLoc+new Vector2(Text.GetStringSpace(captions[i/2], .55f, p,0)*-0.5f,0), 0, alpha*0.5f, 0.5f);
                    InterfaceRender.DrawArrow(captionLoc + new Vector2(Text.GetStringSpace(captions[i / 2], .55f, p, 0) * 0.5f, 0), 1, alpha * 0.5f, 0.5f);
                }

                if (i == this.item.Length-1)
                {
                    // The Cancel item is moved to the bottom centre of the box instead of its grid
                    // position.
                    perPos = new Vector2(editRect.Center.X, editRect.Bottom - 30);
                    Text.DrawText(item[i].str[0], perPos, new Color(1, 1, 1, alpha * (.5f + item[i].sel * .5f)), .55f);
                
                }
                
                else if (charSaveChar[i].exists)
                {
                    
                    Text.DrawText(item[i].str[0], perPos + new Vector2(60,24), new Color(1, 1, 1, alpha * (.5f + item[i].sel * .5f)), .55f, 0);
                    Text.DrawText(item[i].str[1], perPos + new Vector2(60,48), new Color(1, 1, 1, alpha * (.5f + item[i].sel * .5f)), .55f, 0);
                    Text.DrawText(classes[i], perPos + new Vector2(60,72), new Color(1, 1, 1, alpha * (.5f + item[i].sel * .5f)), .55f, 0);
                
                }
                else
                {
                    
                    Text.DrawText(item[i].str[0], perPos + new Vector2(140,36), new Color(1, 1,1, alpha * (.5f + item[i].sel * .5f)), .55f);
                }

                if (i < item.Length-1)
                {
                    InterfaceRender.DrawRect(new Rectangle((int)perPos.X, (int)perPos.Y, 390, 96), (alpha * item[i].sel * 0.85f) + 0.1f, 1);

                }

                else if (item[i].sel > 0)
                {
                    InterfaceRender.DrawRect(new Rectangle((int)perPos.X-48, (int)perPos.Y-16, 96, 38), alpha * item[i].sel * 0.85f, 1);
                }

                // Portraits are drawn only for slots, not Cancel, and only once the level is
                // nearly faded in.
                if (i < item.Length - 1 && alpha > 0.8f)
                {
                    if (charSaveChar[i].exists)
                    {
                        charSaveChar[i].c.equipment.active = true;

                        charSaveChar[i].c.draw.Draw(perPos+new Vector2(40, 90), 0.75f, false);
                        
                    }
                    
                }
            }
            base.SelectedDraw(p, alpha, scale, dRect);
        }


        /// <summary>
        /// The last item returns to level 1; a slot with a character sets the main player's dataIdx
        /// to it and starts special transition 1, and an empty slot does nothing beyond the base
        /// call.
        /// </summary>
        public override void Select(Player p, int o)
        {
            if (selected == item.Length - 1)
            {
                p.menuMgr.DoLevelTrans(1);
            }
            else if (charSaveChar[selected].exists)
            {
                GameStateManager.GetMainPlayer().dataIdx = selected;
                p.menuMgr.DoSpecialTrans(1);
            }
            base.Select(p, o);
        }

        /// <summary>
        /// Advances each loaded demo character's idle animation, cape, charm and cloth once per
        /// update.
        /// </summary>
        public override void SelectedUpdate(ProjectTower.player.Player p)
        {
            for (int i = 0; i < TOTAL_CHARS; i++)
            {
                if (charSaveChar[i].exists)
                {
                    charSaveChar[i].c.anim.SetAnimation("idle");
                    charSaveChar[i].c.anim.Update(Game1.frameTime, false);
                    charSaveChar[i].c.draw.updateCape = true;
                    charSaveChar[i].c.draw.updateCharm = true;
                    if (charSaveChar[i].c.draw.charCloth != null)
                        for (int j = 0; j < charSaveChar[i].c.draw.charCloth.Length; j++)
                            charSaveChar[i].c.draw.charCloth[j].Update();
                }
            }
            base.SelectedUpdate(p);
        }

        public override void Cancel(Player p, int o)
        {
            p.menuMgr.DoLevelTrans(1);
            base.Cancel(p, o);
        }
    }
}
