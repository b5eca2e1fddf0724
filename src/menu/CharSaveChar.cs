/*
 * Holds one save slot's deserialized player and equipment along with summary flags, and a list
 * class that owns ten such slots and their file names. Read fills a slot from a stream and derives
 * its challenge and permanent-death flags; Load copies the slot into a live player and equipment.
 * The list guards its slot array with a Monitor lock on charSaveSemaphore that waits up to 1000
 * ms. When the lock times out, queries report no free slot and no saves.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;

using ProjectTower.character;
using ProjectTower.player;
using ProjectTower.storage;

namespace ProjectTower.menu
{
	public class CharSaveChar
	{
		public Player p;
		public Character c;

		public int ID;
		public bool exists;
		public bool challengeMode;
		public bool deadForever;

		public CharSaveChar(int ID)
		{
			p = new Player(0);
			c = new Character(0);

			// The placeholder Character owns the equipment object that Read fills and Load later
			// copies from.
			c.Init("hero", new Microsoft.Xna.Framework.Vector2(), 0, 0, 0);

			c.playerIdx = -1;

			exists = false;

			this.ID = ID;
		}

		public void Read(BinaryReader reader)
		{
            // Flags are reset on every read so a reused slot does not keep a previous character's
            // challenge or permanent-death state.
            challengeMode = false;
            deadForever = false;
            exists = true;

            p.Read(reader, c.equipment);

            // All seven categories are scanned, but only indices 0 to 4 can turn challengeMode on.
            for (int a = 0; a < 7; a++)
            {
                if (p.challenge.category[a].activeChallenge > -1 && a < 5)
                {
                    challengeMode = true;
                }
            }

			// Permanent death is reported only when category 0 has challenge 0 active and the
			// flags also contain the marker string.
			if (p.challenge.category[0].activeChallenge == 0)
			{
				if (p.flags.Contains("_#_DED4EVAR_#_"))
				{
					deadForever = true;
				}
			}
		}

		public void ReadRandomizerExtension(BinaryReader reader)
		{
			p.ReadRandomizerExt(reader);
		}

		internal void Load(Player p, ProjectTower.character.CharEquipment charEquipment)
		{
			p.CopyFrom(this.p, false);

			charEquipment.CopyFrom(this.c.equipment);
		}
	}

	public class CharSaveList
		{
		public CharSaveChar[] charSaveChar;

		public static string[] saveName;
		public static string[] randName;
		public const int TOTAL_CHAR_SAVE_CHARS = 10;

		public bool busy;
		public bool inited;

		/// <summary>
		/// Used only as the lock object, never as text.
		/// </summary>
		public System.Text.StringBuilder charSaveSemaphore;

		/// <summary>
		/// Monitor.TryEnter's timeout, in milliseconds.
		/// </summary>
		public const int CHAR_SAVE_TICKS = 1000;

		public CharSaveList()
		{
			charSaveSemaphore = new StringBuilder("save");
		}

		public void InitFields()
		{
			// If the lock is not taken within the timeout, the slot array is not rebuilt, but the
			// file names below are still set.
			if (System.Threading.Monitor.TryEnter(charSaveSemaphore, CHAR_SAVE_TICKS))
			{
				try
				{
					charSaveChar = new CharSaveChar[TOTAL_CHAR_SAVE_CHARS];

					for (int i = 0; i < charSaveChar.Length; i++)
					{
						charSaveChar[i] = new CharSaveChar(i);
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(charSaveSemaphore);
				}
			}

			saveName = new String[TOTAL_CHAR_SAVE_CHARS];
			randName = new String[TOTAL_CHAR_SAVE_CHARS];

			for (int i = 0; i < saveName.Length; i++)
			{
				// Slot 3, for example, maps to dat3.slv and dat3.rand.
				saveName[i] = "dat" + i + ".slv";
				randName[i] = "dat" + i + ".rand";
			}
		}

		public void Init(Player p)
		{
			InitFields();

			// Queues the storage job only after InitFields has created the empty slots.
			StorageJobMgr.AddJob(2, p.ID, -1);
		}

		internal int GetFreeSlot()
		{
			if (System.Threading.Monitor.TryEnter(charSaveSemaphore, CHAR_SAVE_TICKS))
			{
				int retVal = -1;
				try
				{
					for (int i = 0; i < charSaveChar.Length; i++)
					{
						// Returns the lowest-index empty slot, or -1 when all ten slots are used.
						if (!charSaveChar[i].exists)
						{
							retVal = i;
							break;
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(charSaveSemaphore);
				}

				return retVal;
			}

			return -1;
		}

		internal bool HasSaves()
		{
			if (System.Threading.Monitor.TryEnter(charSaveSemaphore, CHAR_SAVE_TICKS))
			{
				bool retVal = false;
				try
				{
					for (int i = 0; i < charSaveChar.Length; i++)
					{
						// No break: the loop scans every slot even after a match, with the same
						// result.
						if (charSaveChar[i].exists)
						{
							retVal = true;
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(charSaveSemaphore);
				}

				return retVal;
			}

			return false;
		}
	}
}
