/*
 * Forwards each menu input query unchanged to PlayerMgr, so menu levels read directions, accept
 * and cancel for an owner through one object. GetAcceptGamepadIdx always passes true.
 */
using ProjectTower.player;

namespace ProjectTower.menu
{
    public class MenuKeys
    {

        public int GetUp(int owner)
        {
            return PlayerMgr.GetUp(owner);
        }
        
        public int GetDown(int owner)
        {
            return PlayerMgr.GetDown(owner);
        }

        public int GetLeft(int owner)
        {
            return PlayerMgr.GetLeft(owner);
        }

        public int GetRight(int owner)
        {
            return PlayerMgr.GetRight(owner);
        }

        public int GetAccept(int owner)
        {
            return PlayerMgr.GetAccept(owner);
        }

        public int GetCancel(int owner)
        {
            return PlayerMgr.GetCancel(owner);
        }

        public int GetAcceptGamepadIdx()
        {
            return PlayerMgr.GetAcceptGamepadIdx(true);
        }
    }
}
