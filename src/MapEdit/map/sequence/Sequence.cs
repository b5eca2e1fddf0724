using Microsoft.Xna.Framework;
using ProjectTower.map.sequence;

namespace MapEdit.map.sequence
{
    /// <summary>
    /// A named change to the map, such as a door opening or a ladder dropping: while it plays,
    /// its segments slide from where the map placed them by their offsets over duration seconds,
    /// and when it is on its collision cells take their on codes. playState 0 is off (as the map
    /// was read), 1 is on (playing until frame reaches duration, then done).
    /// </summary>
    public class Sequence
    {
        public string name;
        public Vector2 center;
        public int sequenceType;
        public float duration = 1f;
        public bool taper;
        public int playState;
        public float frame;

        public SeqSeg[] seg = new SeqSeg[0];
        public SeqCell[] cell = new SeqCell[0];

        /// <summary>
        /// A segment of layer layerIdx, moved by offset when fully on. origLoc is its loc as read.
        /// </summary>
        public class SeqSeg
        {
            public int layerIdx;
            public int segIdx;
            public Vector2 offset;
            public Vector2 origLoc;
        }

        /// <summary>
        /// A collision cell and the code it takes while the sequence is on; offCol is the code the
        /// map gave it.
        /// </summary>
        public class SeqCell
        {
            public int x;
            public int y;
            public int onCol;
            public int offCol;
        }

        /// <summary>
        /// Runs the script lines (isladder, iswooddoor, isstonedoor, setduration, taper).
        /// </summary>
        public void SetScript(string[] lines)
        {
            SequenceScript script = new SequenceScript(lines.Length, this);
            for (int i = 0; i < lines.Length; i++)
            {
                script.AddLine(i, lines[i]);
            }
            script.ReadScript();
        }

        public void Activate()
        {
            playState = 1;
            frame = 0;
        }

        public void Update(Map map, float frameTime)
        {
            if (playState == 1 && frame < duration)
            {
                frame += frameTime;
                if (frame >= duration)
                {
                    frame = duration;
                    SetCells(map, true);
                }
                MoveSegs(map);
            }
        }

        /// <summary>
        /// Puts the sequence straight into its finished on state, without playing it.
        /// </summary>
        public void SetToOn(Map map)
        {
            playState = 1;
            frame = duration;
            MoveSegs(map);
            SetCells(map, true);
        }

        public void SetToOff(Map map)
        {
            playState = 0;
            frame = 0;
            MoveSegs(map);
            SetCells(map, false);
        }

        /// <summary>
        /// With taper the move eases out: fast at first, slowing to a stop.
        /// </summary>
        private void MoveSegs(Map map)
        {
            float prog = duration > 0 ? frame / duration : 1f;
            if (taper)
            {
                prog = 1f - (1f - prog) * (1f - prog);
            }
            for (int i = 0; i < seg.Length; i++)
            {
                map.layer[seg[i].layerIdx].seg[seg[i].segIdx].loc = seg[i].origLoc + seg[i].offset * prog;
            }
        }

        private void SetCells(Map map, bool on)
        {
            for (int i = 0; i < cell.Length; i++)
            {
                map.col[cell[i].x, cell[i].y].col = on ? cell[i].onCol : cell[i].offCol;
            }
        }
    }
}
