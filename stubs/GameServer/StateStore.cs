// Stand-in for the game's backend: its state (users, SMS codes, progress, results, wallets, owned packages, classes, blockers), kept in memory and saved to a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public sealed class User
	{
		public string Id { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string Spid { get; set; }
		public string NickName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Gender { get; set; }
		public string Phone { get; set; }
		public string Email { get; set; }
		public string BirthDate { get; set; }
		public string PhotoUrl { get; set; }
		public string Nationality { get; set; }
		public string SchoolId { get; set; }
		public string SchoolName { get; set; }
		public string Role { get; set; } = "student";
		public int PhoneVerified { get; set; }
		public int EmailVerified { get; set; }
		public long CreatedAt { get; set; }
		public int TpVersion { get; set; }
		public long BlockerDuration { get; set; } = -1;
		public long BlockerDayLimit { get; set; } = -1;
		public bool IsDemo { get; set; }
		public string UnionId { get; set; }
		public string SigninId { get; set; }
	}

	public sealed class SmsCode
	{
		public string Contact { get; set; }
		public string Code { get; set; }
		public long Expires { get; set; }
	}

	public sealed class LessonResult
	{
		public string Guid { get; set; }
		public string UserId { get; set; }
		public string PackageId { get; set; }
		public string TopicId { get; set; }
		public string LessonId { get; set; }
		public int Points { get; set; }
		public int Stars { get; set; }
		public long Timestamp { get; set; }
		public bool HasOutro { get; set; }
		public string Raw { get; set; }
	}

	public sealed class Ownership
	{
		public long Expires { get; set; } = -1;
		public long ActivationDate { get; set; } = -1;
		public int OrderByTopic { get; set; }
		public int OrderByLesson { get; set; }
		public int TopicLimit { get; set; } = -1;
	}

	public sealed class StudyClass
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string TeacherId { get; set; }
		public string SchoolId { get; set; }
		public List<string> Members { get; set; } = new List<string>();
	}

	public sealed class Blocker
	{
		public int PackageId { get; set; }
		public int TopicId { get; set; }
		public long StartTimestamp { get; set; }
		public long EndTimestamp { get; set; }
	}

	public sealed class StateData
	{
		public long NextUserId { get; set; } = 100001;
		public long NextClassId { get; set; } = 5001;
		public Dictionary<string, User> Users { get; set; } = new Dictionary<string, User>();
		public Dictionary<string, SmsCode> SmsCodes { get; set; } = new Dictionary<string, SmsCode>();
		/// <summary>userId → packageId → when the user started learning it (ms).</summary>
		public Dictionary<string, Dictionary<string, long>> PackageStarts { get; set; } = new Dictionary<string, Dictionary<string, long>>();
		public List<LessonResult> Results { get; set; } = new List<LessonResult>();
		/// <summary>userId → wallet type → amount.</summary>
		public Dictionary<string, Dictionary<string, int>> Wallets { get; set; } = new Dictionary<string, Dictionary<string, int>>();
		/// <summary>userId → packageId → ownership.</summary>
		public Dictionary<string, Dictionary<string, Ownership>> Owned { get; set; } = new Dictionary<string, Dictionary<string, Ownership>>();
		public Dictionary<string, StudyClass> Classes { get; set; } = new Dictionary<string, StudyClass>();
		/// <summary>Wallet transaction ids already booked (a resent one is not booked twice).</summary>
		public HashSet<string> Transactions { get; set; } = new HashSet<string>();
		/// <summary>userId → progress blockers.</summary>
		public Dictionary<string, List<Blocker>> Blockers { get; set; } = new Dictionary<string, List<Blocker>>();
	}

	/// <summary>The server's state. Every method locks; every change is written to the file at once.</summary>
	public sealed class StateStore
	{
		private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { WriteIndented = true };
		private readonly object _lock = new object();

		public StateStore(string path)
		{
			Path = path;
			if (File.Exists(path))
				Data = JsonSerializer.Deserialize<StateData>(File.ReadAllText(path), _options) ?? new StateData();
			else
				Data = new StateData();
		}

		public string Path { get; }
		public StateData Data { get; }

		public static long NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		/// <summary>Runs a read under the lock.</summary>
		public T Read<T>(Func<StateData, T> read)
		{
			lock (_lock) return read(Data);
		}

		/// <summary>Runs a change under the lock and saves the state.</summary>
		public T Write<T>(Func<StateData, T> change)
		{
			lock (_lock)
			{
				var result = change(Data);
				Save();
				return result;
			}
		}

		public void Write(Action<StateData> change)
		{
			Write<object>(d => { change(d); return null; });
		}

		private void Save()
		{
			var dir = System.IO.Path.GetDirectoryName(Path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			var tmp = Path + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(Data, _options));
			File.Move(tmp, Path, true);
		}

		public User FindUser(string userId)
		{
			return Read(d => userId != null && d.Users.TryGetValue(userId, out var u) ? u : null);
		}

		public User FindUserByName(string name)
		{
			return Read(d => d.Users.Values.FirstOrDefault(u =>
				string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase) ||
				(!string.IsNullOrEmpty(u.Phone) && u.Phone == name) ||
				(!string.IsNullOrEmpty(u.Email) && string.Equals(u.Email, name, StringComparison.OrdinalIgnoreCase))));
		}

		public User CreateUser(string userName, string password, string spid, bool isDemo = false)
		{
			return Write(d =>
			{
				var user = new User
				{
					Id = (d.NextUserId++).ToString(),
					UserName = userName,
					NickName = userName,
					Password = password,
					Spid = spid,
					CreatedAt = NowMs,
					IsDemo = isDemo
				};
				d.Users[user.Id] = user;
				return user;
			});
		}

		/// <summary>The demo user of a SPID, made on first use.</summary>
		public User DemoUser(string spid, string userName, string password)
		{
			var existing = Read(d => d.Users.Values.FirstOrDefault(u => u.IsDemo && u.Spid == spid));
			return existing ?? CreateUser(userName, password, spid, true);
		}

		/// <summary>Makes a new SMS code for a phone or e-mail and prints it, as a dev server does.</summary>
		public string NewSmsCode(string contact)
		{
			var code = Random.Shared.Next(100000, 1000000).ToString();
			Write(d => d.SmsCodes[contact] = new SmsCode { Contact = contact, Code = code, Expires = NowMs + 10 * 60 * 1000 });
			Console.WriteLine($"[sms] code for {contact}: {code}");
			return code;
		}

		public bool CheckSmsCode(string contact, string code)
		{
			return Write(d =>
			{
				if (!d.SmsCodes.TryGetValue(contact, out var sms)) return false;
				if (sms.Code != code || sms.Expires < NowMs) return false;
				d.SmsCodes.Remove(contact);
				return true;
			});
		}
	}
}
