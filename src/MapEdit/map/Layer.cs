namespace MapEdit.map
{
    /// <summary>
    /// The segments of one map layer, in the order the map file gives them. Layers 0 to 18 are
    /// drawn; 5 and 15 also hold the outdoor and indoor zones and entities, and 19 the monsters.
    /// </summary>
    public class Layer
    {
        public Seg[] seg = new Seg[0];
    }
}
