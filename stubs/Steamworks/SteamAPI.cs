// Stands in for the Steamworks.NET binding's SteamAPI (start, shutdown, callback pump),
// Callback<T>, CallResult<T>, SteamUser and SteamFriends. The service runs locally: its one user
// is this machine's account, kept in the folder "steamlocal" beside the program, and each result
// waits in a queue until SteamAPI.RunCallbacks hands it to the handler registered for it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
	public static class SteamAPI
	{
		internal static readonly object sync = new object();
		internal const string dir = "steamlocal";
		internal static CSteamID user;
		static ulong lastCall;
		// Key 0 marks a broadcast for Callback<T>; any other key is the call a CallResult waits on.
		static readonly List<KeyValuePair<ulong, object>> pending = new List<KeyValuePair<ulong, object>>();
		internal static readonly List<KeyValuePair<Type, Action<object, bool>>> listeners = new List<KeyValuePair<Type, Action<object, bool>>>();
		internal static readonly Dictionary<ulong, Action<object, bool>> awaiting = new Dictionary<ulong, Action<object, bool>>();

		public static bool Init()
		{
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, "user.txt");
			// An individual account id is 76561197960265728 plus the 32-bit account number.
			if (!File.Exists(path))
				File.WriteAllText(path, (76561197960265728UL + (ulong) new Random().Next(1, int.MaxValue)).ToString());
			user.m_SteamID = ulong.Parse(File.ReadAllText(path).Trim());
			SteamUserStats.Load();
			return true;
		}

		public static void Shutdown()
		{
			lock (sync)
			{
				pending.Clear();
				listeners.Clear();
				awaiting.Clear();
			}
		}

		public static void RunCallbacks()
		{
			List<KeyValuePair<Action<object, bool>, object>> due = new List<KeyValuePair<Action<object, bool>, object>>();
			lock (sync)
			{
				for (int i = 0; i < pending.Count; i++)
				{
					object result = pending[i].Value;
					Action<object, bool> handler;
					if (pending[i].Key == 0)
					{
						foreach (KeyValuePair<Type, Action<object, bool>> l in listeners)
							if (l.Key == result.GetType())
								due.Add(new KeyValuePair<Action<object, bool>, object>(l.Value, result));
					}
					else if (awaiting.TryGetValue(pending[i].Key, out handler))
					{
						awaiting.Remove(pending[i].Key);
						due.Add(new KeyValuePair<Action<object, bool>, object>(handler, result));
					}
					else
						continue;
					pending.RemoveAt(i--);
				}
			}
			foreach (KeyValuePair<Action<object, bool>, object> d in due)
				d.Key(d.Value, false);
		}

		internal static void Post(object result)
		{
			lock (sync) pending.Add(new KeyValuePair<ulong, object>(0, result));
		}

		internal static SteamAPICall_t PostResult(object result)
		{
			lock (sync)
			{
				pending.Add(new KeyValuePair<ulong, object>(++lastCall, result));
				return new SteamAPICall_t { m_SteamAPICall = lastCall };
			}
		}
	}

	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		public static Callback<T> Create(DispatchDelegate func)
		{
			lock (SteamAPI.sync) SteamAPI.listeners.Add(new KeyValuePair<Type, Action<object, bool>>(typeof(T), (o, io) => func((T) o)));
			return new Callback<T>();
		}
	}

	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		APIDispatchDelegate func;

		public static CallResult<T> Create(APIDispatchDelegate func)
		{
			return new CallResult<T> { func = func };
		}

		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func)
		{
			if (func != null) this.func = func;
			APIDispatchDelegate f = this.func;
			lock (SteamAPI.sync) SteamAPI.awaiting[hAPICall.m_SteamAPICall] = (o, io) => f((T) o, io);
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return SteamAPI.user; }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return Environment.UserName; }

		// The local service knows no one else, and Steam names an unknown user "[unknown]".
		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return steamIDFriend.m_SteamID == SteamAPI.user.m_SteamID ? GetPersonaName() : "[unknown]";
		}
	}
}
