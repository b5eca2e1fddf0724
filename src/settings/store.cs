/*
 * Declares an empty Store class with no members or behaviour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;

namespace ProjectTower.settings
{
    public class Store
    {
    }
}
