using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectTower.director
{
    /// <summary>
    /// Stands in for the refraction pass: the background target is copied into the target that
    /// everything after it draws into, without the distortion.
    /// </summary>
    public static class RefractDraw
    {
        public static void Draw(RenderTarget2D auxTarg, RenderTarget2D backTarg)
        {
            auxTarg.GraphicsDevice.SetRenderTarget(auxTarg);
            SpriteTools.BeginOpaque();
            SpriteTools.sprite.Draw(backTarg, new Rectangle(0, 0, (int)MapEdit.ScrollManager.screenSize.X, (int)MapEdit.ScrollManager.screenSize.Y), Color.White);
            SpriteTools.End();
        }
    }
}
