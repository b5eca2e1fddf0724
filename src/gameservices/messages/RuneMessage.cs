/*
 * Builds a word dictionary from a fixed range of localized strings and lets each message be
 * composed as a short sequence of picks from it, drawn as localized text with the English rendered
 * as runes above each word. Init must run first: it sorts the localized words, packs them into
 * bins of initial letters holding about 39 words each plus a final punctuation bin, and fills the
 * static letters labels and words table. Each message slot stores a bin index and an index within
 * that bin, or a free string overriding the pick; Draw and MapEnglishMessageToDictionary both
 * index words with those pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using ProjectTower.character;
using ProjectTower.gamestate;
using ProjectTower.player;
using DialogEdit;
using DialogEdit.dialog;
using System.Linq;
using ProjectTower.hud;

namespace ProjectTower.gameservices.messages
{
    public class RuneMessage
    {
        /// <summary>
        /// Per slot, the index within the chosen bin; paired with messageLetter at the same
        /// position.
        /// </summary>
        public int[] messageWord;
        /// <summary>
        /// Per slot, the bin index into words and letters.
        /// </summary>
        public int[] messageLetter;
        /// <summary>
        /// When non-null, this text is drawn for the slot instead of the dictionary pick, as both
        /// the text and the runes.
        /// </summary>
        public StringBuilder[] messageStr;
        /// <summary>
        /// Number of leading slots in use; Draw renders exactly this many.
        /// </summary>
        public int messageCurrentWord;
        public const int TOTAL_MESSAGE_WORDS=6;

        /// <summary>
        /// Holds precomputed text forms for one entry so drawing builds no strings: lower-case,
        /// capitalized and bracketed localized forms, plus lower-case and capitalized English.
        /// </summary>
        public struct DictionaryWord
        {
            public StringBuilder locText;
            public StringBuilder firstWordLocText;
            public StringBuilder bracketedLocText;
            public StringBuilder englistText;
            public StringBuilder firstWordEnglistText;
            public string locTextStr;
            public string engTextStr;

            /// <summary>
            /// Takes the localized word, then the English; for "Haus" and "House" this yields
            /// "haus", "Haus", "[Haus]", "house" and "House", while punctuation stays unbracketed.
            /// </summary>
            public DictionaryWord(string text, string engText)
            {
                engTextStr = engText.ToLower();
                locTextStr = text.ToLower();
                locText=new StringBuilder(locTextStr);
                firstWordLocText=new StringBuilder(text);
                if (text == ":" || text == "." || text == "," || text == "?" || text == "!")
                    bracketedLocText = new StringBuilder(text);
                else
                    bracketedLocText = new StringBuilder("["+text+"]");
                englistText = new StringBuilder(engTextStr);
                // A one-character English word is fully upper-cased, and an empty one stays empty.
                firstWordEnglistText = new StringBuilder(engTextStr.Length>1?Char.ToUpper(engTextStr[0])+engTextStr.Substring(1):engTextStr.ToUpper());
            }
        };
        /// <summary>
        /// Display labels of the bins, parallel to words.
        /// </summary>
        public static StringBuilder[] letters;
        /// <summary>
        /// Lower-cased German words whose source text began upper-case; Draw always capitalizes
        /// these.
        /// </summary>
        private static List<String> ucaseGermanWords;
        /// <summary>
        /// Indexed as words[bin][index]; the last bin holds punctuation.
        /// </summary>
        public static DictionaryWord[][] words;

        public RuneMessage()
        {
            // Each array holds two slots more than TOTAL_MESSAGE_WORDS; CopyFrom walks all of
            // them, so both messages must come from this constructor.
            messageWord = new int[TOTAL_MESSAGE_WORDS+2];
            messageLetter = new int[TOTAL_MESSAGE_WORDS+2];
            messageStr = new StringBuilder[TOTAL_MESSAGE_WORDS + 2];
        }

        public static void Init()
        {
            bool verbose = false;

            ucaseGermanWords = new List<string>();

            //key = english version, value = localized version
            Dictionary<String, String> dictionaryTmp = new Dictionary<String, String>();
            // Inclusive range of string ids that make up the dictionary; ids with empty English
            // text are skipped.
            int dictionaryLow = 527;
            int dictionaryHigh = 899;
            for (int i = dictionaryLow; i <= dictionaryHigh; i++)
                if(DialogMgr.GetEnglishLocStr(i).Length>0)
                {
                    String engWord = DialogMgr.GetEnglishLocStr(i);
                    String word = LocStrings.GetLocStr(i);
                    // This check runs before the capitalization below, so it records words that
                    // are upper-case in the source text, such as German nouns.
                    if (Game1.language == (int)LanguageIdx.German)
                        if (word.Length > 0 && word.ToUpper()[0] == word[0])
                            ucaseGermanWords.Add(word.ToLower());
                    if (engWord.Length > 1)
                        engWord = Char.ToUpper(engWord[0]) + engWord.Substring(1);
                    else
                        engWord = engWord.ToUpper();
                    if (word.Length > 1)
                        word = Char.ToUpper(word[0]) + word.Substring(1);
                    else
                        word = word.ToUpper();
                    if (verbose)
                        GameConsole.WriteLine("Adding " + engWord + ", " + word + ".");
                    // Empty translations show as "???". English text must be unique across the
                    // range, since Add throws ArgumentException on a repeated key.
                    if (word.Length > 0)
                        dictionaryTmp.Add(engWord, word);
                    else
                        dictionaryTmp.Add(engWord, "???");
                }

            //sort by localized word
            Dictionary<String, String> dictionary = new Dictionary<String, String>();
            // The ordered pairs are re-added one by one so that later loops over dictionary walk
            // the words in localized order.
            foreach (KeyValuePair<String, String> pair in dictionaryTmp.OrderBy(key => key.Value))
            {
                if (verbose)
                    GameConsole.WriteLine("Adding outlist " + pair.Key+", "+pair.Value + ".");
                dictionary.Add(pair.Key, pair.Value);
            }

            //now, break these down into manageable chunks of no more than 39 words
            List<String> alphabet=new List<String>();
            List<Dictionary<String, String>> wordList = new List<Dictionary<String, String>>();
            // Every language takes the default branch.
            switch (Game1.language)
            {
                default:
                    //collect them by first letter
                    Dictionary<char, Dictionary<String, String>> alphaTmp = new Dictionary<char, Dictionary<String, String>>();
                    char osl = ' ';
                    foreach (KeyValuePair<String, String> pair in dictionary)
                    {
                        // Values are never empty here, because missing translations became "???".
                        char sl=pair.Value.ToUpper()[0];
                        // Folds accented capitals onto their base letter, so a word starting with
                        // É joins the E bucket; Å, Ç, Ð, ×, Ø and any other letter keep a bucket
                        // of their own.
                        switch (sl)
                        {
                            case 'À':case 'Á':case 'Â':case 'Ã':case 'Ä':case 'Æ':
                            sl='A';
                            break;
                            case 'È':case 'É':case 'Ê':case 'Ë':
                            sl='E';
                            break;
                            case 'Ì':case 'Í':case 'Î':case 'Ï':
                            sl='I';
                            break;
                            case 'Ò':case 'Ó':case 'Ô':case 'Õ':case 'Ö':case 'Œ':
                            sl='O';
                            break;
                            case 'Å':
                            break;
                            case 'Ç':
                            break;
                            case 'Ù':case 'Ú':case 'Û':case 'Ü':
                            sl='U';
                            break;
                            case 'Ý':
                            case 'Ÿ':
                            sl='Y';
                            break;
                            case 'Ñ':
                            sl='N';
                            break;
                            case 'Ð':
                            break;
                            case '×':
                            break;
                            case 'Ø':
                            break;
                        }
                        // Creates a bucket the first time a letter appears; osl is set only after
                        // that letter's bucket exists, so both branches amount to this.
                        if (!alphaTmp.ContainsKey(sl))
                        {
                            if (osl == ' ')
                            {
                                if (verbose)
                                    GameConsole.WriteLine("Adding alphabet: "+sl+".");
                                alphaTmp.Add(sl, new Dictionary<String, String>());
                            }
                            else if (sl != osl)
                            {
                                if (verbose)
                                    GameConsole.WriteLine("Adding alphabet: "+sl+".");
                                alphaTmp.Add(sl, new Dictionary<String, String>());
                            }
                        }
                        if (verbose)
                            GameConsole.WriteLine("Adding word: "+sl+", "+pair.Key+", "+pair.Value+".");
                        alphaTmp[sl].Add(pair.Key, pair.Value);
                        osl = sl;
                    }
                    //and add them bin by bin
                    {
                        // Counts the words already placed in the current bin and decides whether
                        // the next letter's bucket still fits.
                        int dsCount=0;
                        foreach (KeyValuePair<char, Dictionary<String, String>> entityPair in alphaTmp)
                        {
                            bool newBin=false;
                            int binSize = entityPair.Value.Count;
                            // A letter that would bring the bin to 39 or more opens a new bin
                            // under its own label; otherwise it joins the current bin and extends
                            // that label. With buckets A(20), B(15) and C(10), A opens "A", B fits
                            // at 35 and the label becomes "AB", and C would reach 45 so it opens
                            // "C".
                            if (dsCount + binSize >= 39)
                            {
                                dsCount = 0;
                                alphabet.Add(entityPair.Key+"");
                                newBin=true;
                            }
                            else if (alphabet.Count <= 0)
                            {
                                alphabet.Add(entityPair.Key+"");
                                newBin=true;
                            }
                            else
                                alphabet[alphabet.Count-1] += entityPair.Key;
                            if (newBin)
                                wordList.Add(new Dictionary<String, String>());

                            int iStart = 0;
                            foreach (KeyValuePair<String, String> pair in entityPair.Value)
                            {
                                // A letter with more than 39 words is split: once the current bin
                                // holds 39, another bin with the same letter label opens, so that
                                // letter heads several consecutive labels.
                                if (wordList[wordList.Count - 1].Count >= 39)
                                {
                                    binSize -= iStart + 1;
                                    dsCount = 0;
                                    alphabet.Add(entityPair.Key+"");
                                    wordList.Add(new Dictionary<String, String>());
                                }
                                if (verbose)
                                    GameConsole.WriteLine("Adding wordlist: "+pair.Key+", "+pair.Value);
                                wordList[wordList.Count-1].Add(pair.Key, pair.Value);
                                iStart++;
                            }
                            dsCount += binSize;
                        }
                            if (verbose)
                                GameConsole.WriteLine("Adding punctuation.");
                            // Punctuation always forms the last bin, labelled "#", with each mark
                            // serving as both the English and the localized text.
                            Dictionary<String, String> punctuationList = new Dictionary<String, String>();
                            punctuationList.Add(":", ":");
                            punctuationList.Add(".", ".");
                            punctuationList.Add(",", ",");
                            punctuationList.Add("?", "?");
                            punctuationList.Add("!", "!");
                            alphabet.Add("#");
                            wordList.Add(punctuationList);

                            int i = 0;
                            letters = new StringBuilder[alphabet.Count];
                            foreach (String sl in alphabet)
                            {
                                // Labels longer than three letters shrink to first-dash-last, so
                                // "ABCDE" becomes "A-E" while "ABC" stays as it is.
                                if (sl.Length > 3)
                                    letters[i] = new StringBuilder(sl.Substring(0, 1) + "-" + sl.Substring(sl.Length-1,1));
                                else
                                    letters[i] = new StringBuilder(sl);
                                i++;
                            }

                            // letters and words come out the same length, because alphabet and
                            // wordList gain entries at the same points.
                            words = new DictionaryWord[wordList.Count][];
                            int j = 0;
                            foreach (Dictionary<String, String> list in wordList)
                            {
                                words[j] = new DictionaryWord[list.Count];
                                int k = 0;
                                foreach (KeyValuePair<String, String> pair in list)
                                {
                                    // The localized text goes first, then the English.
                                    words[j][k] = new DictionaryWord(pair.Value, pair.Key);
                                    k++;
                                }
                                j++;
                            }
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the picks and the count, and gives each override string its own StringBuilder so
        /// later edits to one message don't show in the other.
        /// </summary>
        internal void CopyFrom(RuneMessage runeMessage)
        {
            for (int i = 0; i < messageWord.Length; i++)
                messageWord[i] = runeMessage.messageWord[i];
            for (int i = 0; i < messageLetter.Length; i++)
                messageLetter[i] = runeMessage.messageLetter[i];
            for (int i = 0; i < messageStr.Length; i++)
                messageStr[i] = runeMessage.messageStr[i] == null ? null : new StringBuilder(runeMessage.messageStr[i].ToString());
            messageCurrentWord = runeMessage.messageCurrentWord;
        }

        /// <summary>
        /// Lays out messageCurrentWord words centred in dRect, on one line or, when tL is 2, split
        /// at messageCurrentWord / 2 into two lines. Each word takes the wider of its rune and text
        /// widths plus a 50-unit gap, all multiplied by scale.
        /// </summary>
        internal void Draw(Player p, Rectangle dRect, int tL, float alpha, float messageAlpha, float scale)
        {
            float totalWidth=0;
            float totalWidth2 = 0;
            float gap=50;
            bool custom = false;
            // Lolcat shows every dictionary word in bracketed form.
            if (Game1.language == (int)LanguageIdx.Lolcat)
                custom = true;

            for(int i=0; i<messageCurrentWord; i++)
            {
                StringBuilder wordSB;
                if (messageStr[i] != null)
                    wordSB = messageStr[i];
                else if (custom)
                    wordSB = words[messageLetter[i]][messageWord[i]].bracketedLocText;
                else
                    if (i == 0)
                        wordSB = words[messageLetter[i]][messageWord[i]].firstWordLocText;
                    else
                        wordSB = words[messageLetter[i]][messageWord[i]].locText;
                // Measured the same way the drawing loop advances, so the totals match the drawn
                // width.
                float width = Math.Max(Text.GetRuneSpace(wordSB, 0.55f),Text.GetStringSpace(wordSB, 0.44000003f, p, 2));
                if (tL == 2 && i >= messageCurrentWord / 2)
                {
                    totalWidth2 += width * scale;
                    totalWidth2 += gap * scale;
                }
                else
                {
                    totalWidth += width * scale;
                    totalWidth += gap * scale;
                }
            }
            float lineScale = 1;
            // When the first line is wider than 800 × scale, both lines shrink by lineScale and
            // the first line is measured again; scale 1 and width 1000 give lineScale 0.8 and a
            // width near 800.
            if (totalWidth > 800*scale)
            {
                lineScale = 800*scale / totalWidth;
                totalWidth = 0;
                for (int i = 0; i < (tL == 2 ? messageCurrentWord / 2 : messageCurrentWord); i++)
                {
                    StringBuilder wordSB;
                    if (messageStr[i] != null)
                        wordSB = messageStr[i];
                    else if (custom)
                        wordSB = words[messageLetter[i]][messageWord[i]].bracketedLocText;
                    else
                        if (i == 0)
                            wordSB = words[messageLetter[i]][messageWord[i]].firstWordLocText;
                        else
                            wordSB = words[messageLetter[i]][messageWord[i]].locText;
                    float width = Math.Max(Text.GetRuneSpace(wordSB, 0.55f), Text.GetStringSpace(wordSB, 0.44000003f, p, 2));
                    totalWidth += width * lineScale * scale;
                    totalWidth += gap * lineScale * scale;
                }
            }

            for (int j = 0; j < tL; j++)
            {
                Vector2 loc = new Vector2(dRect.Center.X, dRect.Y + 130 * scale);
                int start = 0;
                int end = messageCurrentWord;
                if (tL == 2)
                    loc.Y += +5*scale;
                if (j == 0)
                {
                    // Shifts left by half the line width minus one gap, because the total includes
                    // a gap after the last word.
                    loc.X -= (totalWidth - gap) / 2;
                    if (tL == 2)
                        end = messageCurrentWord / 2;
                }
                else
                {
                    loc.Y += +32*scale;
                    loc.X -= (totalWidth2 - gap) / 2;
                    if (tL == 2)
                        start = messageCurrentWord / 2;
                }
                {
                    for (int i = start; i < end; i++)
                    {
                        // A word is capitalized at the start of the message or after a word whose
                        // localized text begins with '.', '?' or '!'.
                        bool firstOne = i == 0;
                        if (i > 0)
                        {
                            char lastc = words[messageLetter[i - 1]][messageWord[i - 1]].locText[0];
                            if (lastc == '.' || lastc == '?' || lastc == '!')
                                firstOne = true;
                        }
                        // German capitalizes the nouns Init recorded; Italian and Bork capitalize
                        // every word.
                        switch (Game1.language)
                        {
                            case (int)LanguageIdx.German:
                            if (ucaseGermanWords.Contains(words[messageLetter[i]][messageWord[i]].locTextStr))
                                firstOne = true;
                            break;
                            case (int)LanguageIdx.Italian:
                            case (int)LanguageIdx.Bork:
                            firstOne = true;
                            break;
                        }
                        StringBuilder wordSB;
                        if (messageStr[i] != null)
                            wordSB = messageStr[i];
                        else if (custom)
                            wordSB = words[messageLetter[i]][messageWord[i]].bracketedLocText;
                        else
                            if (firstOne)
                                wordSB = words[messageLetter[i]][messageWord[i]].firstWordLocText;
                            else
                                wordSB = words[messageLetter[i]][messageWord[i]].locText;
                        StringBuilder wordSB2;
                        if (messageStr[i] != null)
                            wordSB2 = messageStr[i];
                        else
                            wordSB2 = words[messageLetter[i]][messageWord[i]].englistText;
                        Text.DrawText(wordSB, loc, new Color(1, 1, 1, alpha * messageAlpha), (tL==2?0.55f:0.65f) * lineScale*scale, 0, p,2);
                        // Runes are centred over the word by offsetting half its text width, and
                        // raised 35 × scale on one line or 85 × scale on two, with the second line
                        // set 10 × scale lower.
                        Text.DrawRunes(wordSB2,
                            loc + new Vector2(
                            Text.GetStringSpace(wordSB, 0.44000003f, p, 0) * scale / 2, (tL == 2 ? -85 : -35) * scale+(j==1?10:0)*scale),
                            new Color(1, 1, 1, alpha * messageAlpha), (tL==2?0.65f:0.65f) * lineScale*scale, 1);
                        // Advances by the same width used when measuring, so words land where the
                        // centring assumed.
                        loc.X += Math.Max(Text.GetRuneSpace(wordSB, 0.55f), Text.GetStringSpace(wordSB, 0.44000003f, p, 2)) * lineScale*scale;
                        loc.X += gap * lineScale*scale;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the bins in order for the first entry whose lower-case English equals wordLower,
        /// then stores its bin and index in slot i and clears any override string. If nothing
        /// matches, slot i is left unchanged; wordLower must already be lower case.
        /// </summary>
        internal static void MapEnglishMessageToDictionary(int i, RuneMessage message, string wordLower)
        {
            for (int j = 0; j < letters.Length; j++)
                for (int k = 0; k < words[j].Length; k++)
                {
                    if (words[j][k].engTextStr == wordLower)
                    {
                        message.messageLetter[i] = j;
                        message.messageWord[i] = k;
                        message.messageStr[i] = null;
                        return;
                    }
                }
        }
    }
}
