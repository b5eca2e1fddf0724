/*
 * Asks the player to confirm desecrating the sanctuary their character stands in, using a
 * two-button horizontal menu that this level draws itself. Init must run before drawing, because
 * it builds the wrapped message lines that SelectedDraw reads. Confirming marks the sanctuary as
 * desecrating and sets the player's standing with its creed to -1. Declining or cancelling returns
 * to the main icon level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;
using ProjectTower.character;
using ProjectTower.sanctuary;
using ProjectTower.map;
using DialogEdit;
using ProjectTower.hud;

namespace ProjectTower.player.dialog.levels
{
    public class DesecrateYouSure : DialogMenuLevel
    {
        private const int YES = 0;

        private const int NO = 1;

        private const int WORD_WRAP = 40;

        /// <summary>
        /// Wrapped message lines built by Init; they stay unset until Init finds a sanctuary under
        /// the player's character.
        /// </summary>
        private StringBuilder[] lines;

        public DesecrateYouSure()
        {
            item = new DialogMenuItem[2]
            {
                new DialogMenuItem(YES, LocStrings.GetLocStr(208)),
                new DialogMenuItem(NO, LocStrings.GetLocStr(209))
            };
            hijackDraw = true;
            horizontalButtons = true;
            title = LocStrings.GetLocString(263);
            showParent = DialogMenuMgr.LEVEL_ICON_MAIN;
        }

        public void Init(Player p)
        {
            global::ProjectTower.character.Character playerCharacter = CharMgr.GetPlayerCharacter(p);
            if (playerCharacter != null)
            {
                int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(playerCharacter);
                if (sanctuaryIn > -1)
                {
                    global::ProjectTower.sanctuary.Sanctuary sanctuary = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn];
                    // The four localized strings are joined with newlines before wrapping. Each
                    // "[c]" is then replaced by the creed's entry in PlayerStats.strs, whose creed
                    // names start at index 34 for creed 0.
                    string text = LocStrings.GetLocStr(276) + "\n";
                    text = text + LocStrings.GetLocStr(277) + "\n";
                    text = text + LocStrings.GetLocStr(278) + "\n";
                    text = text + LocStrings.GetLocStr(279) + "\n";
                    text = text.Replace("[c]", PlayerStats.strs[34 + sanctuary.creed].ToString());
                    lines = WordWrap.Wrap(p, text, WORD_WRAP, 3);
                }
            }
        }

        public override void SelectedDraw(float scale, float alpha, int xOffset, Player p)
        {
            int width = 480;
            int height = 420;
            // The 480 by 420 panel is centered on screen before CoopAdjustRect moves it for co-op
            // players.
            Rectangle rectangle = new Rectangle((int)MapEdit.ScrollManager.screenSize.X / 2 - width / 2, (int)MapEdit.ScrollManager.screenSize.Y / 2 - height / 2, width, height);
            rectangle = CoopAdjustRect(rectangle, p, 0);
            InterfaceRender.DrawRect(rectangle, alpha);
            // Draws one ornament per corner. i % 2 picks left or right and i / 2 picks top or
            // bottom, so 0 is top-left, 1 top-right flipped horizontally, 2 bottom-left flipped
            // vertically and 3 bottom-right flipped both ways; the origin shifts by 320 and 256 on
            // flipped axes so each copy anchors on its own corner.
            for (int i = 0; i < 4; i++)
            {
                SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, new Vector2((i % 2 == 0) ? rectangle.X : rectangle.Right, (i / 2 == 0) ? rectangle.Y : rectangle.Bottom), new Rectangle(128, 128, 448, 384), new Color(1f, 1f, 1f, alpha * 0.45f), 0f, new Vector2(64f + ((i % 2 != 0) ? 320f : 0f), 64f + ((i / 2 > 0) ? 256f : 0f)), 0.65f, ((i % 2 != 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | ((i / 2 > 0) ? SpriteEffects.FlipVertically : SpriteEffects.None), 1f);
            }
            for (int j = 0; j < lines.Length; j++)
            {
                Text.DrawText(lines[j], new Vector2(rectangle.Center.X, rectangle.Y + 40f + j * 30f), new Color(0.9f, 0.9f, 0.9f, alpha), 0.55f, 1);
            }
            for (int k = 0; k < item.Length; k++)
            {
                // Buttons divide the width into item.Length + 1 equal gaps, so two items sit at
                // one third and two thirds across, 160 and 320 units into a 480-wide panel.
                // Unselected text draws at half alpha and brightens with sel.
                Vector2 buttonPos = new Vector2(rectangle.X + rectangle.Width * ((float)(1 + k) / (item.Length + 1)), rectangle.Bottom - 62f);
                Text.DrawText(item[k].str[0], buttonPos, new Color(1f, 1f, 1f, alpha * (0.5f + item[k].sel * 0.5f)), 0.55f, 1);
                if (item[k].sel > 0f)
                {
                    InterfaceRender.DrawRect(new Rectangle((int)buttonPos.X - 40, (int)buttonPos.Y - 18, 80, 38), alpha * item[k].sel * 0.85f, 1);
                }
            }
        }

        public override void Select(Player p)
        {
            switch (selected)
            {
                case YES:
                    if (p != null)
                    {
                        global::ProjectTower.character.Character playerCharacter = CharMgr.GetPlayerCharacter(p);
                        if (playerCharacter != null)
                        {
                            int sanctuaryIn = MapMgr.sanctuaryMgr.GetSanctuaryIn(playerCharacter);
                            if (sanctuaryIn > -1)
                            {
                                global::ProjectTower.sanctuary.Sanctuary sanctuary = MapMgr.sanctuaryMgr.sanctuaries[sanctuaryIn];
                                // Starts the desecration at frame 1, on wave 1 of 3. The player's
                                // standing with the sanctuary's creed then drops to -1 and the
                                // menu runs its done transition.
                                sanctuary.desecrationFrame = 1f;
                                sanctuary.desecrationWave = 1;
                                sanctuary.desecrationWavesTotal = 3;
                                p.creedStanding[sanctuary.creed] = -1;
                                p.dialog.menuMgr.DoSpecialTrans(DialogMenuMgr.SPECIAL_DONE);
                            }
                        }
                    }
                    break;
                case NO:
                    p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ICON_MAIN);
                    break;
            }
            base.Select(p);
        }

        /// <summary>
        /// Cancel returns to the main icon level, the same as choosing No.
        /// </summary>
        public override void Cancel(Player p)
        {
            p.dialog.menuMgr.DoLevelTrans(DialogMenuMgr.LEVEL_ICON_MAIN);
            base.Cancel(p);
        }
    }
}
