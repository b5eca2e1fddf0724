/*
 * Declares an empty Store class in the storage namespace, with no members or behaviour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.menu;


namespace ProjectTower.storage
{
    public class Store
    {
    }
}
