using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MapEdit.glows;
using MapEdit.map.sequence;
using ProjectTower.map;
using ProjectTower.map.triggers;
using ProjectTower.player;
using ProjectTower.texturesheet;

namespace MapEdit.map
{
    /// <summary>
    /// The world: a grid of collision cells 64 wide and 32 high (col[x, y].col is the collision
    /// code, col[x, y].layer the area whose tint and sounds apply there), 20 layers of segments,
    /// and the sequences that change them. delta is the shared animation clock.
    /// </summary>
    public class Map
    {
        public const int TOTAL_LAYERS = 20;

        public struct Col
        {
            public int col;
            public int layer;
        }

        public Col[,] col = new Col[0, 0];
        public Layer[] layer;
        public int xUnits;
        public int yUnits;

        public float delta;
        public float pDelta;
        public float glowBrite;
        public int background;
        public bool camp;

        public TriggerMgr triggerMgr;
        public SequenceMgr sequenceMgr;
        public MapDraw mapDraw;
        public MapGrid mapGrid;
        public MapEditDraw mapEditDraw;
        public MapUpdate mapUpdate;

        public Map()
        {
            layer = new Layer[TOTAL_LAYERS];
            for (int i = 0; i < layer.Length; i++)
            {
                layer[i] = new Layer();
            }
            triggerMgr = new TriggerMgr();
            sequenceMgr = new SequenceMgr();
            mapDraw = new MapDraw();
            mapGrid = new MapGrid();
            mapEditDraw = new MapEditDraw(this);
            mapUpdate = new MapUpdate(this);
        }

        /// <summary>
        /// Reads map/data{path}.zmx, a text file of one record a line ('#' starts a comment):
        ///   size X Y                        grid of X by Y collision cells
        ///   key C N                         the character C stands for collision code N
        ///   rows K CCCC...                  the next K rows of the grid, one character a cell
        ///   tint T X0 Y0 X1 Y1              cells X0..X1, Y0..Y1 (inclusive) lie in area T
        ///   seg L TEX IDX X Y ROT SX SY DEPTH INTFLAG [STRFLAG]
        ///                                   a segment of layer L; \n in STRFLAG starts a new line
        ///   sequence NAME CX CY             a sequence centred at CX, CY; the lines below add to it:
        ///   script LINE                     a script line (isladder, setduration 150, taper...)
        ///   move L I DX DY                  segment I of layer L slides by DX, DY
        ///   cell X Y N                      collision cell X, Y is code N while the sequence is on
        /// When this is the world's map (MapMgr.map), its triggers and entities are then set up.
        /// </summary>
        public void Read(string path)
        {
            string[] lines = File.ReadAllLines("map/data" + path + ".zmx");

            Dictionary<char, int> key = new Dictionary<char, int>();
            List<Seg>[] segs = new List<Seg>[TOTAL_LAYERS];
            for (int i = 0; i < segs.Length; i++)
            {
                segs[i] = new List<Seg>();
            }
            List<Sequence> seqs = new List<Sequence>();
            List<List<string>> scripts = new List<List<string>>();
            List<List<Sequence.SeqSeg>> seqSegs = new List<List<Sequence.SeqSeg>>();
            List<List<Sequence.SeqCell>> seqCells = new List<List<Sequence.SeqCell>>();
            int row = 0;

            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].TrimEnd('\r');
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] p = line.Split(' ');
                int last = seqs.Count - 1;
                switch (p[0])
                {
                    case "size":
                        xUnits = ToInt(p[1]);
                        yUnits = ToInt(p[2]);
                        col = new Col[xUnits, yUnits];
                        break;
                    case "key":
                        key[p[1][0]] = ToInt(p[2]);
                        break;
                    case "rows":
                        for (int k = ToInt(p[1]); k > 0; k--, row++)
                        {
                            for (int x = 0; x < xUnits; x++)
                            {
                                col[x, row].col = key[p[2][x]];
                            }
                        }
                        break;
                    case "tint":
                        for (int x = ToInt(p[2]); x <= ToInt(p[4]); x++)
                        {
                            for (int y = ToInt(p[3]); y <= ToInt(p[5]); y++)
                            {
                                col[x, y].layer = ToInt(p[1]);
                            }
                        }
                        break;
                    case "seg":
                        {
                            Seg seg = new Seg();
                            seg.texture = p[2];
                            seg.idx = ToInt(p[3]);
                            seg.loc = new Vector2(ToFloat(p[4]), ToFloat(p[5]));
                            seg.rotation = ToFloat(p[6]);
                            seg.scaling = new Vector2(ToFloat(p[7]), ToFloat(p[8]));
                            seg.depth = ToInt(p[9]);
                            seg.intFlag = ToInt(p[10]);
                            seg.strFlag = p.Length > 11 ? string.Join(" ", p, 11, p.Length - 11).Replace("\\n", "\n") : "";
                            segs[ToInt(p[1])].Add(seg);
                        }
                        break;
                    case "sequence":
                        {
                            Sequence seq = new Sequence();
                            seq.name = p[1];
                            seq.center = new Vector2(ToFloat(p[2]), ToFloat(p[3]));
                            seqs.Add(seq);
                            scripts.Add(new List<string>());
                            seqSegs.Add(new List<Sequence.SeqSeg>());
                            seqCells.Add(new List<Sequence.SeqCell>());
                        }
                        break;
                    case "script":
                        scripts[last].Add(line.Substring(7));
                        break;
                    case "move":
                        {
                            Sequence.SeqSeg s = new Sequence.SeqSeg();
                            s.layerIdx = ToInt(p[1]);
                            s.segIdx = ToInt(p[2]);
                            s.offset = new Vector2(ToFloat(p[3]), ToFloat(p[4]));
                            seqSegs[last].Add(s);
                        }
                        break;
                    case "cell":
                        {
                            Sequence.SeqCell c = new Sequence.SeqCell();
                            c.x = ToInt(p[1]);
                            c.y = ToInt(p[2]);
                            c.onCol = ToInt(p[3]);
                            seqCells[last].Add(c);
                        }
                        break;
                }
            }

            for (int i = 0; i < TOTAL_LAYERS; i++)
            {
                layer[i].seg = segs[i].ToArray();
                // Layer 19 names monsters, not sheets.
                if (i < TOTAL_LAYERS - 1)
                {
                    for (int j = 0; j < layer[i].seg.Length; j++)
                    {
                        layer[i].seg[j].textureIdx = Textures.GetTextureIdx(layer[i].seg[j].texture);
                    }
                }
            }

            for (int i = 0; i < seqs.Count; i++)
            {
                foreach (Sequence.SeqSeg s in seqSegs[i])
                {
                    s.origLoc = layer[s.layerIdx].seg[s.segIdx].loc;
                }
                foreach (Sequence.SeqCell c in seqCells[i])
                {
                    c.offCol = col[c.x, c.y].col;
                }
                seqs[i].seg = seqSegs[i].ToArray();
                seqs[i].cell = seqCells[i].ToArray();
                seqs[i].SetScript(scripts[i].ToArray());
            }
            sequenceMgr = new SequenceMgr();
            sequenceMgr.sequences = seqs.ToArray();

            mapGrid.Build(this);
            delta = 0;
            camp = false;

            // The triggers and entities are the world's: set up only for the map it plays on.
            if (MapMgr.map == this)
            {
                triggerMgr.Init(this);
                MapMgr.GameInit(this);
            }
        }

        static int ToInt(string s)
        {
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        static float ToFloat(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Puts the map back as it was read: every sequence off and the clock at 0.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < sequenceMgr.sequences.Length; i++)
            {
                sequenceMgr.sequences[i].SetToOff(this);
            }
            delta = 0;
            camp = false;
        }

        /// <summary>
        /// Draws layers start to end - 1 into the open batch, each tinted for the player's area
        /// (the first area without a player) and faded by alpha, and queues the glows of lit
        /// segments. The effect is the batch's, already begun by the caller.
        /// </summary>
        public void Draw(int start, int end, GlowMgr glowMgr, Effect bloomTintEffect, float alpha, Player p)
        {
            int curLayer = 0, prevLayer = 0;
            float layerProg = 0;
            if (p != null)
            {
                curLayer = p.camMgr.curLayer;
                prevLayer = p.camMgr.prevLayer;
                layerProg = p.camMgr.layerTransitionFrame;
            }
            for (int l = start; l < end; l++)
            {
                mapDraw.DrawLayer(this, l, curLayer, prevLayer, layerProg, alpha, glowMgr, false);
            }
        }
    }
}
