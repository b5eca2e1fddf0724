namespace MapEdit.map
{
    /// <summary>
    /// Splits the map into 3200x1600 chunks; each chunk lists, per layer, the indices of the
    /// segments whose loc lies in it, so the effect scan only visits segments near the camera.
    /// </summary>
    public class MapGrid
    {
        public const int CHUNK_WIDTH = 3200;
        public const int CHUNK_HEIGHT = 1600;

        public int tX;
        public int tY;
        public Chunk[,] chunk = new Chunk[0, 0];

        public class Chunk
        {
            public int[][] layer;
        }

        /// <summary>
        /// Segments outside the grid (left of or above 0, or past the collision area) belong to no
        /// chunk.
        /// </summary>
        public void Build(Map map)
        {
            tX = (map.xUnits * 64 + CHUNK_WIDTH - 1) / CHUNK_WIDTH;
            tY = (map.yUnits * 32 + CHUNK_HEIGHT - 1) / CHUNK_HEIGHT;
            chunk = new Chunk[tX, tY];
            System.Collections.Generic.List<int>[,,] lists = new System.Collections.Generic.List<int>[tX, tY, map.layer.Length];
            for (int l = 0; l < map.layer.Length; l++)
            {
                for (int i = 0; i < map.layer[l].seg.Length; i++)
                {
                    int x = (int)(map.layer[l].seg[i].loc.X / CHUNK_WIDTH);
                    int y = (int)(map.layer[l].seg[i].loc.Y / CHUNK_HEIGHT);
                    if (map.layer[l].seg[i].loc.X < 0 || map.layer[l].seg[i].loc.Y < 0 || x >= tX || y >= tY)
                        continue;
                    if (lists[x, y, l] == null)
                        lists[x, y, l] = new System.Collections.Generic.List<int>();
                    lists[x, y, l].Add(i);
                }
            }
            for (int x = 0; x < tX; x++)
            {
                for (int y = 0; y < tY; y++)
                {
                    chunk[x, y] = new Chunk();
                    chunk[x, y].layer = new int[map.layer.Length][];
                    for (int l = 0; l < map.layer.Length; l++)
                        chunk[x, y].layer[l] = lists[x, y, l] == null ? new int[0] : lists[x, y, l].ToArray();
                }
            }
        }
    }
}
