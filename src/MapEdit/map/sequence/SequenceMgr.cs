namespace MapEdit.map.sequence
{
    /// <summary>
    /// The map's sequences, in file order; triggers name theirs by index (the segment's intFlag).
    /// </summary>
    public class SequenceMgr
    {
        public Sequence[] sequences = new Sequence[0];

        /// <summary>
        /// Starts every idle sequence named flag; a null flag matches none.
        /// </summary>
        public void Fire(string flag)
        {
            for (int i = 0; i < sequences.Length; i++)
            {
                if (sequences[i].name == flag && sequences[i].playState == 0)
                {
                    sequences[i].Activate();
                }
            }
        }
    }
}
