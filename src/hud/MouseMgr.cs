using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.player;

namespace ProjectTower.hud
{
    /// <summary>
    /// The mouse, read once per frame. It becomes the active input when it moves, clicks or
    /// scrolls, and stays so until a pad press clears activeFrame. Clicks and scrolls are the
    /// edges since the last EndDraw. The mouse belongs to the main player.
    /// </summary>
    public class MouseMgr
    {
        public static Vector2 mLoc;
        public static float activeFrame;
        public static bool isActive;
        public static bool isClick;
        public static bool isRightClick;
        public static float isScrollUp;
        public static float isScrollDown;

        static MouseState ms;
        static MouseState pms;
        static bool read;

        public static void Update()
        {
            ms = Mouse.GetState();
            // The first reading only places the pointer; where it starts is no use of the mouse.
            if (read && (ms.X != pms.X || ms.Y != pms.Y || ms.LeftButton == ButtonState.Pressed || ms.RightButton == ButtonState.Pressed || ms.ScrollWheelValue != pms.ScrollWheelValue))
                activeFrame = 1f;
            mLoc = new Vector2(ms.X, ms.Y);

            isActive = activeFrame > 0f && GameStateManager.activeFocus && InputMgr.inputProfile[0].mouseEnable;
            isClick = isActive && ms.LeftButton == ButtonState.Pressed && pms.LeftButton == ButtonState.Released;
            isRightClick = isActive && ms.RightButton == ButtonState.Pressed && pms.RightButton == ButtonState.Released;
            isScrollUp = isActive && ms.ScrollWheelValue > pms.ScrollWheelValue ? 1f : 0f;
            isScrollDown = isActive && ms.ScrollWheelValue < pms.ScrollWheelValue ? 1f : 0f;
        }

        public static bool IsMouseInRect(Player p, Rectangle rect)
        {
            return isActive && p != null && p.ID == GameStateManager.mainPlayerIdx && rect.Contains((int)mLoc.X, (int)mLoc.Y);
        }

        public static bool IsClick(Player p)
        {
            return isClick && p != null && p.ID == GameStateManager.mainPlayerIdx;
        }

        /// <summary>
        /// The pointer, drawn while the mouse is the active input, its tip at the mouse.
        /// </summary>
        public static void Draw()
        {
            if (!isActive)
                return;
            int icon = InterfaceRender.ICON_ARROW;
            SpriteTools.BeginAlpha();
            SpriteTools.sprite.Draw(InterfaceRender.interfaceTex, mLoc, new Rectangle((icon % 13) * 64 + 192, (icon / 13) * 64, 64, 64), Color.White, 0f, Vector2.Zero, 0.5f * MapEdit.ScrollManager.GetHdFactor(), SpriteEffects.None, 1);
            SpriteTools.End();
        }

        public static void EndDraw()
        {
            pms = ms;
            read = true;
        }
    }
}
