/*
 * Holds a two-dimensional integer grid in a public field that the constructor leaves null.
 */
namespace ProjectTower.map
{
    public class WorldMap
    {
        public int[,] map;

        public WorldMap()
        {
        }
    }
}
