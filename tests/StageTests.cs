/*
 * Tests that load stages, step them through the engine's frame loop and check on-screen text,
 * saved PlayerPrefs values and lines written to the console. Each test gets a fresh instance whose
 * constructor resets the engine and the saved preferences and sends console output into a private
 * writer, which Count then searches. Because the engine, PlayerPrefs and Console are shared static
 * state, the assembly attribute turns off parallel test runs. Succeed is the common shortcut for
 * finishing a stage.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads a stage of the example's layout and runs it by the engine's frame loop.
public class StageTests {
	/// <summary>
	/// Holds everything written to the console since this test began; Count searches all of it, so
	/// tests that count again later must clear it first.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public StageTests() {
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		Host.Register();
		Console.SetOut(output);
	}

	static GameObject Find(string name) { return GameObject.Find(name); }
	static string Text(string name) { return Find(name).GetComponent<TextMesh>().text; }
	static Vector3 Position(string name) { return Find(name).transform.position; }
	static void Put(string name, float x, float y, float z) { Find(name).transform.position = new Vector3(x, y, z); }
	/// <summary>
	/// Counts lines, not occurrences, so a line containing the text twice counts once.
	/// </summary>
	int Count(string text) { return output.ToString().Split('\n').Count(line => line.Contains(text)); }

	/// <summary>
	/// Waits one second before putting the player at z 20, the goal spot that the other tests also
	/// use, so the lap time is above zero.
	/// </summary>
	static void Succeed(string stage) {
		Host.Load(stage);
		Engine.Run(1);
		Put("Player", 0, 0, 20);
		Engine.Frame();
	}

	[Fact]
	public void AStageStarts() {
		Host.Load("Stage 1-1");
		Assert.All(new[] { "Failed", "Succeed", "SubmitScore", "GooglePlusPopup" }, panel => Assert.Null(Find(panel)));
		Assert.Equal("Stage 1-1", Text("LevelText"));
		Assert.Equal("Best Lap: --:--:--", Text("BestLapText"));
		// The timer starts just under 60 seconds; after 31 more seconds it shows 59 − 31 = 28, and
		// its green channel drops from 1 to 0.
		Assert.Matches(@"^Remained: 00:59:\d\d$", Text("TimerText"));
		Assert.Equal(1, Find("TimerText").renderer.material.color.g);
		Engine.Run(31);
		Assert.Matches(@"^Remained: 00:28:\d\d$", Text("TimerText"));
		Assert.Equal(0, Find("TimerText").renderer.material.color.g);
		PlayerPrefs.SetFloat("Stage 1-1", 75.5f);
		Host.Load("Stage 1-1");
		// A saved best lap of 75.5 seconds shows as 1 minute, 15 seconds and 50 hundredths.
		Assert.Equal("Best Lap: 01:15:50", Text("BestLapText"));
	}

	[Fact]
	public void SettingsApplyAtTheStart() {
		PlayerPrefs.SetInt("IsMusicOn", 0);
		PlayerPrefs.SetInt("IsEffectOn", 0);
		PlayerPrefs.SetString("JoystickType", "dynamic");
		Host.Load("Stage 1-1");
		Assert.Equal(0, UnityEngine.Object.FindObjectOfType<GameManager>().mainAudioLoop.volume);
		Assert.Equal(0, FsmVariables.GlobalVariables.FindFsmFloat("GlobalVolume").Value);
		Assert.Null(Find("StaticJoystick"));
		Host.Move(new Vector3(0, -5, 0));
		Assert.NotNull(Find("Failed"));
		// With effects off, the failure plays no sound at all.
		Assert.Equal(0, Count("Sound:"));
	}

	[Fact]
	public void ReachingTheGoalSavesProgressAndBestLap() {
		Host.Load("Stage 1-1");
		// Two moves half a second apart reach the goal in 4 to 5 seconds of elapsed time, which is
		// then saved as the best lap.
		Host.Move(new Vector3(0, 0, 8));
		Engine.Run(0.5f);
		Host.Move(new Vector3(0, 0, 12));
		Assert.NotNull(Find("Succeed"));
		Assert.Matches(@"^Elapsed: 00:04:\d\d$", Text("TimerText"));
		Assert.Equal(1, Find("TimerText").renderer.material.color.g);
		Assert.False(Find("StaticJoystick").GetComponent<EasyJoystick>().enable);
		Assert.Equal(102, PlayerPrefs.GetInt("Level"));
		float bestLap = PlayerPrefs.GetFloat("Stage 1-1");
		Assert.InRange(bestLap, 4, 5);
		// Leaving the goal and entering it again must not play the success sound a second time.
		Put("Player", 0, 0, 0);
		Engine.Frame();
		Put("Player", 0, 0, 20);
		Engine.Run(1);
		Assert.Equal(1, Count("Sound: Succeed"));

		// A slower run of over 5 seconds must leave the saved best lap unchanged.
		Host.Load("Stage 1-1");
		Engine.Run(5);
		Put("Player", 0, 0, 20);
		Engine.Frame();
		Assert.Equal(bestLap, PlayerPrefs.GetFloat("Stage 1-1"));
		Succeed("Stage 1-5");
		Assert.Equal(201, PlayerPrefs.GetInt("Level"));
		Succeed("Stage 3-5");
		// Finishing Stage 3-5 leaves the saved level at 201.
		Assert.Equal(201, PlayerPrefs.GetInt("Level"));
	}

	[Fact]
	public void FailingShowsTheFailedPanelOnce() {
		Host.Load("Stage 1-1");
		Put("Player", 0, 0, 10);
		// Between 0.5 and 1.5 seconds at z 10, the failure appears; after a further second there
		// is still only one failure sound.
		Engine.Run(0.5f);
		Assert.Null(Find("Failed"));
		Engine.Run(1);
		Assert.NotNull(Find("Failed"));
		Engine.Run(1);
		Assert.Equal(1, Count("Sound: Failed"));

		Host.Load("Stage 1-1");
		// A collider at y −5 alone triggers nothing; the panel appears only once the player is put
		// there.
		GameObject crate = new GameObject("Crate");
		crate.AddComponent<Collider>();
		crate.transform.position = new Vector3(0, -5, 0);
		Engine.Run(0.1f);
		Assert.Null(Find("Failed"));
		Put("Player", 0, -5, 0);
		Engine.Frame();
		Assert.NotNull(Find("Failed"));

		Host.Load("Stage 1-1");
		Assert.Equal(FOV2DVisionCone.Status.Idle, Find("Guard").GetComponentInChildren<FOV2DVisionCone>().status);
		Put("Player", 4, 0, 15);
		Engine.Run(0.5f);
		Assert.Equal(FOV2DVisionCone.Status.Alert, Find("Guard").GetComponentInChildren<FOV2DVisionCone>().status);
		Assert.NotNull(Find("Failed"));
		Put("Player", 0, 0, 0);
		Engine.Frame();
		Assert.Equal(FOV2DVisionCone.Status.Idle, Find("Guard").GetComponentInChildren<FOV2DVisionCone>().status);

		Host.Load("Stage 1-1");
		// After 61 seconds the timer stops at zero instead of going negative, and the stage fails.
		Engine.Run(61);
		Assert.Equal("Remained: 00:00:00", Text("TimerText"));
		Assert.NotNull(Find("Failed"));
	}

	[Fact]
	public void ScoresAndAchievementsNeedSignIn() {
		Succeed("Stage 1-1");
		Assert.NotNull(Find("SubmitScore"));
		Host.Press("SubmitScore");
		Assert.NotNull(Find("GooglePlusPopup"));
		Host.Press("CancelButton");
		Assert.Null(Find("GooglePlusPopup"));
		Host.Press("SubmitScore");
		PlayGamesPlatform.refuseSignIn = true;
		Host.Press("LoginButton");
		PlayGamesPlatform.refuseSignIn = false;
		// Passing a default of 1 shows that the refused sign-in wrote 0, not just left the key
		// unset.
		Assert.Equal(0, PlayerPrefs.GetInt("Logon", 1));
		Assert.Empty(PlayGamesPlatform.Instance.reports);
		Host.Press("LoginButton");
		Assert.Equal(1, PlayerPrefs.GetInt("Logon"));
		Assert.Null(Find("GooglePlusPopup"));
		Assert.Null(Find("SubmitScore"));
		// Each report is an id and a value separated by a space; one finish gives a score between
		// 1000 and 1100.
		string[] score = PlayGamesPlatform.Instance.reports.Single().Split(' ');
		Assert.Equal("YOUR_LEADERBOARD_1_1_ID", score[0]);
		Assert.InRange(long.Parse(score[1]), 1000, 1100);

		// Two rounds of wins and timeouts still report each of the first four achievements exactly
		// once.
		for (int i = 0; i < 2; i++) {
			Succeed("Stage 1-1");
			Succeed("Stage 1-5");
			Host.Load("Stage 1-1");
			Engine.Run(61);
		}
		foreach (string achievement in TitleManagerScript.kArchievements.Take(4)) {
			Assert.Single(PlayGamesPlatform.Instance.reports, report => report.StartsWith(achievement));
		}
	}

	[Fact]
	public void ButtonsLoadAfterTheFade() {
		Host.Load("Stage 1-1");
		Host.Press("BackButton");
		// The scene changes only between 0.5 and 1.5 seconds after the press, after the fade.
		Engine.Run(0.5f);
		Assert.Equal("Stage 1-1", Application.loadedLevelName);
		Engine.Run(1);
		Assert.Equal("Title", Application.loadedLevelName);

		Host.Load("Stage 1-1");
		Put("Player", 0, -5, 0);
		Engine.Frame();
		Host.Press("ReloadLevel");
		Engine.Run(1.5f);
		Assert.Null(Find("Failed"));
		Assert.Equal(0, Position("Player").y);
		Host.Press("ReloadButton");
		Engine.Run(1.5f);
		Assert.Equal("Stage 1-1", Application.loadedLevelName);
		// Each of the three presses, BackButton, ReloadLevel and ReloadButton, plays the negative
		// sound once.
		Assert.Equal(3, Count("Sound: NegativeButton"));

		foreach (string[] next in new[] { new[] { "Stage 1-1", "Stage 1-2" }, new[] { "Stage 1-5", "Stage 2-1" }, new[] { "Stage 3-5", "PleaseWaitNextLevel" } }) {
			Succeed(next[0]);
			Host.Press("NextLevel");
			Engine.Run(1.5f);
			Assert.Equal(next[1], Application.loadedLevelName);
		}
	}

	[Fact]
	public void TheEnemyPatrolsWithItsOwnSteps() {
		Host.Load("Stage 1-1");
		Engine.Run(3.1f);
		// The enemy reaches z 11 by 3.1 s, has turned to face 180° by 3.6 s, and is back at z 5 by
		// 6.6 s.
		Assert.Equal(11, Position("Enemy").z, 1);
		Engine.Run(0.5f);
		Assert.Equal(180, Find("Enemy").transform.localEulerAngles.y, 1);
		Engine.Run(3);
		Assert.Equal(5, Position("Enemy").z, 1);
		Assert.Equal(0, Count("PlayerFootStep"));
		Assert.Equal(14, Count("Sound: EnemyFootStep"));

		PlayerPrefs.SetInt("IsEffectOn", 0);
		// Clearing the writer keeps earlier footsteps from being counted again.
		output.GetStringBuilder().Clear();
		Host.Load("Stage 1-1");
		Engine.Run(2);
		Assert.Equal(0, Count("FootStep"));
	}

	[Fact]
	public void TheGuardSweepsAndTheLaserBlinks() {
		Host.Load("Stage 1-1");
		Transform guard = Find("Guard").transform;
		Engine.Run(1);
		// The guard turns from 315° to 225° in one second, and after StopMoving it keeps that
		// heading.
		Assert.Equal(315, guard.localEulerAngles.y, 0);
		Engine.Run(1);
		Assert.Equal(225, guard.localEulerAngles.y, 0);
		Host.Execute("send Guard StopMoving");
		Engine.Run(0.5f);
		Assert.Equal(225, guard.localEulerAngles.y, 0);

		Host.Load("Stage 1-1");
		Renderer laser = Find("Laser").renderer;
		// The laser is still hidden at 0.9 s, is visible by 1.1 s, and TurnOff hides it at once.
		Engine.Run(0.9f);
		Assert.False(laser.isVisible);
		Engine.Run(0.2f);
		Assert.True(laser.isVisible);
		Host.Execute("send Laser TurnOff");
		Assert.False(laser.isVisible);
	}

	[Fact]
	public void TheCameraKeepsItsOffset() {
		Host.Load("Stage 1-1");
		Put("Player", 3, 0, 4);
		Engine.Run(1);
		// A player at (3, 0, 4) puts the camera at (3, 10, −4), an offset of 10 up and 8 back;
		// comparing as strings ignores float noise below the printed precision.
		Assert.Equal(new Vector3(3, 10, -4).ToString(), Position("Main Camera").ToString());
	}

	[Fact]
	public void OneAdManagerOutlivesLoads() {
		// The first banner load fails, so a second banner request must follow within 30 seconds.
		BannerView.failNextLoad = true;
		Application.LoadLevel("Stage 1-1");
		Engine.Frame();
		AdManager first = AdManager.instance;
		Engine.Frame();
		Host.Load("Stage 1-2");
		Assert.Same(first, AdManager.instance);
		// A second manager made by the next load is destroyed, so the first instance stays.
		Assert.Equal(1, Count("Banner destroyed"));
		Assert.Equal(1, Count("Ad request: banner"));
		Engine.Run(30);
		Assert.Equal(2, Count("Ad request: banner"));
		UnityEngine.Object.Destroy(first.gameObject);
		Assert.Null(UnityEngine.Object.FindObjectOfType<AdManager>());
	}
}
