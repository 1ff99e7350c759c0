// Stand-in for Google's Play Games sign-in and game services, written for this project: nothing
// reaches a server. The local user is signed out until Authenticate signs in; refuseSignIn, which
// only a test sets, makes sign-in fail. Scores and progress are recorded in reports (and printed
// while DebugLogEnabled), and answer true only while signed in.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
		public static bool DebugLogEnabled;
		public static bool refuseSignIn;
		public static PlayGamesPlatform Instance;
		public readonly List<string> reports = new List<string>();
		bool signedIn;

		public static void Activate() {
			Instance = new PlayGamesPlatform();
			Social.Active = Instance;
		}

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return signedIn; } }

		public void Authenticate(Action<bool> callback) {
			signedIn = !refuseSignIn;
			callback(signedIn);
		}

		public void ReportScore(long score, string board, Action<bool> callback) {
			Report(board, score, callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Report(achievementID, progress, callback);
		}

		void Report(string id, double value, Action<bool> callback) {
			if (signedIn) {
				reports.Add(id + " " + value);
			}
			if (DebugLogEnabled) {
				Debug.Log("Play Games: " + id + " " + value + (signedIn ? " reported" : " refused, signed out"));
			}
			callback(signedIn);
		}
	}
}
