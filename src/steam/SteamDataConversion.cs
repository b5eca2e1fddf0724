/*
 * Packs integers into short printable strings and strings into int arrays, and back. Integers
 * become base-212 digits, each stored as a char offset by 32. Strings become four bytes per int,
 * shifted into signed range. The shared static workingBuffer is not allocated here, so it must be
 * assigned, large enough, before either array conversion runs.
 */
using System;
using ProjectTower.gamestate;

namespace ProjectTower.steam
{
	public class SteamDataConversion
	{
		/// <summary>
		/// PLACE_1 is the base; PLACE_2 and PLACE_3 are 212 squared and cubed, the place values of
		/// the second and third digits.
		/// </summary>
		private const byte PLACE_0 = 32; // Starts at " "
		private const int PLACE_1 = 212;
		private const int PLACE_2 = 44944;
		private const int PLACE_3 = 9528128;
		public static long[] workingBuffer; //each long exists for the sake of storing  up to 4 bytes at a time for string manipulation,
											// but must be [-2147483648 to 2147483647] when we put into the GameState
		public static String Int8ToString(int i)
		{
			// i%212 keeps one digit, so output chars run from 32 to 243.
			return ((char)((byte)(i%PLACE_1)+PLACE_0)).ToString();
		}
		
		public static int StringToInt8(String s, int idx)
		{
			// Returns -1 when the string has no char at idx.
			if(s.Length < (idx+1))
            {
                return -1;
            }
			
			return ((byte)s[idx])-PLACE_0;
		}	
		
		public static String Int16ToString(int i)
		{
			i %= PLACE_2;
			// Example: 500 gives digits 2 and 76, chars 34 and 108; StringToInt16 gives back
			// (34-32)*212+(108-32)=500.
			return ((char)((byte)(i/PLACE_1)+PLACE_0)).ToString()+((char)((byte)(i%PLACE_1)+PLACE_0)).ToString();
			
		}
		
		public static int StringToInt16(String s, int idx)
		{
			if(s.Length < (idx+2))
            {
                return -1;
            }
			
			return (((byte)s[idx])-PLACE_0)*PLACE_1 + (((byte)s[idx+1])-PLACE_0);
		}	
		
		public static String Int24ToString(int i)
		{
			
			i %= PLACE_3;
			return ((char)((byte)(i/PLACE_2)+PLACE_0)).ToString()+((char)((byte)((i%PLACE_2)/PLACE_1)+PLACE_0)).ToString()+((char)((byte)(i%PLACE_1)+PLACE_0)).ToString();
			
		}
		
		public static int StringToInt24(String s, int idx)
		{
			if(s.Length < (idx+3))
            {
                return -1;
            }
			
			return (((byte)s[idx])-PLACE_0)*PLACE_2 + (((byte)s[idx+1])-PLACE_0)*PLACE_1 + (((byte)s[idx+2])-PLACE_0);
		}
		
		public static int GetRequiredIntArraySize(String s)
		{
			//n bytes -> (n/4)+1 longs;
			return (s.Length/4)+1;
		}
		
		/// <summary>
		/// Packs chars little-endian, so the first char is the lowest byte. The (byte) cast keeps
		/// only the low 8 bits of each char. Example: "AB" gives 65+66*256=16961.
		/// </summary>
		public static void StringToIntArray(String s, int []i_array, int offset, int len)
		{
			//assert len*4 >= s.Length
			int subplace = 0;
			long subPLACE_1 = 1;
			
			int subid = 0;
			
			//clear the workingBuffer array
			for(int i = 0; i < i_array.Length; i++)
				workingBuffer[i] = 0;
			
			for(int i = 0; i < s.Length; i++)
			{
				//fill the 4 bytes of the selected long
				workingBuffer[subid] += ((byte)s[i])*subPLACE_1;
				subPLACE_1 *= 256;
				
				++subplace;

				if(subplace >= 4)
				{
					//move to next long in queue
					subplace = 0;
					subPLACE_1 = 1;
					++subid;
				}
			}
			
			for(int i = 0; i < len; i++)
			{
				// Shifts down by 2^31 so the value fits an int: 16961 is stored as -2147466687.
				workingBuffer[i] += -2147483648;
				i_array[i+offset] = (int)workingBuffer[i];
			}
			
		}
		
		public static String IntArrayToString(int []i_array, int offset, int len)
		{
			String s = "";
			for(int i = 0; i < len; i++)
			{
				//move range to [0, 2^32]
				workingBuffer[i] = i_array[i+offset];
				// Undoes the shift, so -2147466687 returns to 16961.
				workingBuffer[i] -= -2147483648;
			}
			
			
			for(int i = 0; i < len; i++)
			{
				long val = workingBuffer[i];
				// Emits low bytes first while the remainder is positive, so zero high bytes of the
				// last, partly filled int add no chars.
				while(val > 0)
				{
					//uncap the 4 bytes of the selected long, per long ber appendation
					long div = val%256;
					val /= 256;
					s += ((char)((byte)div)).ToString();
				}
			}
			return s;
		}
		//utility
		public static byte[] GetBytesFromString(String str)
		{
			// Each char maps to one byte, keeping only its low 8 bits.
			byte []b = new byte[str.Length];
			for(int i = 0; i < str.Length; i++)
			{
				b[i] = (byte)str[i];
			}
			
			if(SteamServiceMgr.verbose)
			{
				String s = "";
				for(int i = 0; i < b.Length; ++i)
				{
					s += (i!=0?"|":"")+b[i];
				}
				GameConsole.WriteLine("String ["+str+"]");
				GameConsole.WriteLine("to Bytes ["+s+"]");
			}
			return b;
		}
		//utility
		public static String GetStringFromBytes(byte []b)
		{
			String s = "";
			
			for(int i = 0; i < b.Length; i++)
			{
				s += ((char)b[i]).ToString();
			}
			
			if(SteamServiceMgr.verbose)
			{
				String str = "";
				for(int i = 0; i < b.Length; ++i)
				{
					str += (i!=0?"|":"")+b[i];
				}
				GameConsole.WriteLine("Bytes ["+str+"]");
				GameConsole.WriteLine("to String ["+s+"]");
			}
			return s;
		}
	}
}
