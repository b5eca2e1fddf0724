using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

namespace xCharEdit.Character
{
    /// <summary>
    /// A character's frames (poses) and named animations, read from a text file under
    /// character/data. Lines, each split at spaces; '#' starts a comment line:
    ///   frame                                    starts the next frame (frames are numbered from 0)
    ///   part IDX PARENT X Y ROTATION SX SY FLIP  adds a part to the last frame (PARENT -1: none)
    ///   anim NAME                                starts the next animation
    ///   key FRAME DURATION [lerp]                adds a keyframe to the last animation
    ///   do COMMAND [PARAM]                       adds a script line to the last keyframe
    /// After reading, path holds the definition's name (the file name without extension), which
    /// is what a monster's def names.
    /// </summary>
    public class CharDef
    {
        public string path;
        public Animation[] animation;
        public Frame[] frame;

        public CharDef(string path)
        {
            this.path = path;
            ReadShort(false);
        }

        /// <summary>
        /// Reads the file at path, replacing every frame and animation. reload is true when a
        /// definition already in use is read again from a changed file.
        /// </summary>
        public void ReadShort(bool reload)
        {
            List<Frame> frames = new List<Frame>();
            List<List<Part>> frameParts = new List<List<Part>>();
            List<Animation> anims = new List<Animation>();
            List<List<KeyFrame>> animKeys = new List<List<KeyFrame>>();
            List<List<string>> keyScripts = new List<List<string>>();
            List<KeyFrame> allKeys = new List<KeyFrame>();

            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] s = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (s[0])
                {
                    case "frame":
                        frameParts.Add(new List<Part>());
                        break;
                    case "part":
                        {
                            Part p = new Part();
                            p.idx = Int(s[1]);
                            p.parent = Int(s[2]);
                            p.location = new Vector2(Float(s[3]), Float(s[4]));
                            p.rotation = Float(s[5]);
                            p.scaling = new Vector2(Float(s[6]), Float(s[7]));
                            p.flip = Int(s[8]);
                            frameParts[frameParts.Count - 1].Add(p);
                            break;
                        }
                    case "anim":
                        {
                            Animation a = new Animation();
                            a.name = s[1];
                            anims.Add(a);
                            animKeys.Add(new List<KeyFrame>());
                            break;
                        }
                    case "key":
                        {
                            KeyFrame k = new KeyFrame();
                            k.frameRef = Int(s[1]);
                            k.duration = Int(s[2]);
                            k.lerp = s.Length > 3 && s[3] == "lerp";
                            animKeys[animKeys.Count - 1].Add(k);
                            allKeys.Add(k);
                            keyScripts.Add(new List<string>());
                            break;
                        }
                    case "do":
                        keyScripts[keyScripts.Count - 1].Add(line.Substring(2).Trim());
                        break;
                    default:
                        throw new InvalidDataException(path + ": unknown line '" + line + "'");
                }
            }

            for (int i = 0; i < frameParts.Count; i++)
            {
                Frame f = new Frame(frameParts[i].ToArray());
                SetParentOffsets(f);
                frames.Add(f);
            }
            for (int i = 0; i < allKeys.Count; i++)
            {
                allKeys[i].SetScriptLength((byte)keyScripts[i].Count);
                for (int j = 0; j < keyScripts[i].Count; j++)
                {
                    allKeys[i].SetScript(j, keyScripts[i][j]);
                }
            }
            for (int i = 0; i < anims.Count; i++)
            {
                anims[i].keyFrame = animKeys[i].ToArray();
            }

            frame = frames.ToArray();
            animation = anims.ToArray();
            path = Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// A child's offset is its pose seen from its parent's pose; the draw pose starts as the
        /// frame's own pose.
        /// </summary>
        private static void SetParentOffsets(Frame f)
        {
            for (int i = 0; i < f.part.Length; i++)
            {
                Part p = f.part[i];
                p.drawLoc = p.location;
                p.drawRotation = p.rotation;
                p.drawScale = p.scaling;
                if (p.parent < 0 || p.parent >= f.part.Length) continue;
                Part par = f.part[p.parent];
                Vector2 d = p.location - par.location;
                float cos = (float)Math.Cos(-par.rotation);
                float sin = (float)Math.Sin(-par.rotation);
                p.parentLocOffset = new Vector2(d.X * cos - d.Y * sin, d.X * sin + d.Y * cos);
                p.parentRotationOffset = p.rotation - par.rotation;
                p.drawParentLocOffset = p.parentLocOffset;
                p.drawParentRotationOffset = p.parentRotationOffset;
            }
        }

        private static int Int(string s)
        {
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        private static float Float(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public bool GetHasAnimation(string name)
        {
            return GetAnimationIdx(name) > -1;
        }

        public int GetAnimationIdx(string name)
        {
            for (int i = 0; i < animation.Length; i++)
            {
                if (animation[i] != null && animation[i].name == name) return i;
            }
            return -1;
        }
    }
}
