using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit;
using ProjectTower.gamestate;
using ProjectTower.player;

namespace ProjectTower.hud
{
    /// <summary>
    /// The in-game HUD pass, the saving and storage indicators, and the one modal message dialog
    /// that stops menu input until its player accepts or cancels it.
    /// </summary>
    public class HUD
    {
        static bool dialogActive;
        static int dialogPlayer;
        static float dialogFrame;
        static StringBuilder dialogTitle;
        static StringBuilder[] dialogText;

        /// <summary>
        /// A player of -1 puts the dialog in front of every player. A new dialog replaces one that
        /// is showing.
        /// </summary>
        public static void AddModalDialog(int playerID, string title, string text)
        {
            dialogPlayer = playerID;
            dialogTitle = new StringBuilder(title);
            dialogText = WordWrap.Wrap(playerID > -1 ? PlayerMgr.player[playerID] : null, text, 40, 3);
            dialogFrame = 0f;
            dialogActive = true;
        }

        public static bool IsDialogActive(Player p)
        {
            return dialogActive && (dialogPlayer == -1 || dialogPlayer == p.ID);
        }

        /// <summary>
        /// The dialog fades in over a quarter second before it takes input, so the press that
        /// opened it cannot also close it.
        /// </summary>
        public static void UpdateModalDialog()
        {
            if (!dialogActive)
                return;
            if (dialogFrame < 1f)
            {
                dialogFrame += Game1.realTime * 4f;
                if (dialogFrame > 1f)
                    dialogFrame = 1f;
                return;
            }
            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                Player p = PlayerMgr.player[i];
                if (p.active && IsDialogActive(p) && (p.keyAccept || p.keyBCancel || MouseMgr.IsClick(p)))
                {
                    dialogActive = false;
                    audio.Sound.PlayAccept();
                    return;
                }
            }
        }

        public static void DrawModalDialog()
        {
            if (!dialogActive)
                return;
            float hd = ScrollManager.GetHdFactor();
            float alpha = dialogFrame;
            int w = (int)(640 * hd);
            int h = (int)((150 + dialogText.Length * 32) * hd);
            Rectangle rect = new Rectangle((int)(ScrollManager.screenSize.X - w) / 2, (int)(ScrollManager.screenSize.Y - h) / 2, w, h);

            SpriteTools.BeginAlpha();
            SpriteTools.sprite.Draw(Game1.nullTex, new Rectangle(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y), new Color(0f, 0f, 0f, 0.5f * alpha));
            InterfaceRender.DrawRect(rect, alpha);
            Text.DrawText(dialogTitle, new Vector2(rect.Center.X, rect.Y + 40 * hd), new Color(1f, 1f, 1f, alpha), 0.65f * hd, Text.CENTER);
            for (int i = 0; i < dialogText.Length; i++)
                Text.DrawText(dialogText[i], new Vector2(rect.Center.X, rect.Y + (90 + i * 32) * hd), new Color(1f, 1f, 1f, alpha), 0.55f * hd, Text.CENTER);
            Text.DrawText(InterfaceRender.CHAR_A, new Vector2(rect.Center.X, rect.Bottom - 30 * hd), new Color(1f, 1f, 1f, alpha), 0.55f * hd, Text.CENTER);
            SpriteTools.End();
        }

        /// <summary>
        /// Draws a player's HUD inside the caller's batch. The world overlays (death, vanquish and
        /// intro words) go over it here in single player; in co-op DrawPostHUD draws them once over
        /// the whole frame.
        /// </summary>
        public static void Draw(Player p)
        {
            p.Draw();
            if (GameStateManager.coopPlayerIdx < 0)
                GameStateManager.Draw();
        }

        public static void DrawPostHUD()
        {
            GameStateManager.Draw();
        }

        /// <summary>
        /// The saving mark fades out over the last unit of the saving countdown.
        /// </summary>
        public static void DrawSaving(float frame, Vector2 loc)
        {
            DrawSaving(frame, loc, frame > 1f ? 1f : frame);
        }

        public static void DrawSaving(float frame, Vector2 loc, float alpha)
        {
            DrawSpinner(InterfaceRender.ICON_CIRCLE, frame * 4f, loc, alpha);
        }

        public static void DrawStorage(float frame, Vector2 loc)
        {
            DrawSpinner(InterfaceRender.ICON_SETTINGS, frame, loc, 1f);
        }

        static void DrawSpinner(int icon, float rotation, Vector2 loc, float alpha)
        {
            SpriteTools.BeginAlpha();
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, loc, new Rectangle((icon % 13) * 64 + 192, (icon / 13) * 64, 64, 64), new Color(1f, 1f, 1f, alpha), rotation, new Vector2(32, 32), 0.75f * ScrollManager.GetHdFactor(), SpriteEffects.None, 1);
            SpriteTools.End();
        }
    }
}
