using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectTower.account;
using ProjectTower.player;
using ProjectTower.player.dialog;
using ProjectTower.ui;
using ProjectTower.config;
using ProjectTower.gamestate;
using ProjectTower.input;
using ProjectTower.menu;
using ProjectTower.props;
using ProjectTower.ui.elements;


namespace ProjectTower.storage
{
    /// <summary>
    /// Declares no members.
    /// </summary>
    public class Store
    {
    }
}
