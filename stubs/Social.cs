// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local
// platform in memory, as Unity's editor has. Scores and achievements are recorded and shown.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityHost;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
	}

	public interface ILocalUser
	{
		string userName { get; }
		string id { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public string userName { get { return "Local User"; } }
			public string id { get { return "1000"; } }
			public bool underage { get { return false; } }
			/// <summary>
			/// Authentication always succeeds at once in this stub, with no prompt and no failure
			/// path.
			/// </summary>
			public void Authenticate(Action<bool> callback) { callback(true); }
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100; } }
		}

		public static Dictionary<string, long> scores = new Dictionary<string, long>();
		public static Dictionary<string, double> achievements = new Dictionary<string, double>();
		static ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			scores[board] = score;
			if (callback != null)
			{
				callback(true);
			}
		}

		public static void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			achievements[achievementId] = progress;
			if (callback != null)
			{
				callback(true);
			}
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			var list = new List<IAchievement>();
			foreach (var pair in achievements)
			{
				list.Add(new Achievement { id = pair.Key, percentCompleted = pair.Value });
			}
			callback(list.ToArray());
		}

		/// <summary>
		/// This stub prints each board's last reported score to the log instead of opening a UI.
		/// </summary>
		public static void ShowLeaderboardUI()
		{
			Host.Print("Leaderboard:");
			foreach (var pair in scores)
			{
				Host.Print("  " + pair.Key + " " + pair.Value);
			}
		}

		public static void ShowAchievementsUI()
		{
			Host.Print("Achievements:");
			foreach (var pair in achievements)
			{
				Host.Print("  " + pair.Key + " " + pair.Value + "%");
			}
		}

		internal static void Clear()
		{
			scores.Clear();
			achievements.Clear();
		}
	}
}
