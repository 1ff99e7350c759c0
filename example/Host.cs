// The host program: it plays the Unity engine's part for the scripts in src/. It registers the
// scenes in build order, fills every stage with one plain layout, runs the frames and passes a
// player's commands in from standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host {
	/// <summary>
	/// Adds the scenes in build order, so a scene's index is its place in the list: Title is 0,
	/// then each building's stages in turn (Stage 1-1 is 1, Stage 2-1 is 6 with five stages a
	/// building), and PleaseWaitNextLevel comes last. Title and PleaseWaitNextLevel fill nothing,
	/// so after loading them only kept objects remain.
	/// </summary>
	public static void Register() {
		Application.AddLevel("Title", () => { });
		for (int building = 1; building <= TitleManagerScript.kMaxBuilding; building++) {
			// kMaxBuildingLevel is indexed by building - 1, so it needs at least kMaxBuilding
			// entries or this loop throws.
			for (int stage = 1; stage <= TitleManagerScript.kMaxBuildingLevel[building - 1]; stage++) {
				Application.AddLevel("Stage " + building + "-" + stage, FillStage);
			}
		}
		Application.AddLevel("PleaseWaitNextLevel", () => { });
	}

	static GameObject Make(string name, Transform parent, float x, float y, float z) {
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = new Vector3(x, y, z);
		return gameObject;
	}

	/// <summary>
	/// Press finds buttons through GameObject.Find, which returns the first active object of that
	/// name, so button names must stay unique among active objects.
	/// </summary>
	static void Button(string name, Transform parent, float x, float y) {
		Make(name, parent, x, y, 0).AddComponent<EasyButton>();
	}

	/// <summary>
	/// A pair of boxes raises trigger messages only if at least one of them is a trigger; they
	/// overlap when, on every axis, their centres are no farther apart than half their summed
	/// sizes.
	/// </summary>
	static Collider Box(GameObject gameObject, bool isTrigger, float x, float y, float z) {
		Collider box = gameObject.AddComponent<Collider>();
		box.isTrigger = isTrigger;
		box.size = new Vector3(x, y, z);
		return box;
	}

	// The player walks from the start along z to the goal, crossing the laser at z = 10 while it
	// is off; the guard at the side sees the way only when the player steps towards it.
	static void FillStage() {
		GameObject player = Make("Player", null, 0, 0, 0);
		player.tag = "Player";
		// The player's box is solid, so it meets only trigger boxes. For the goal (4 by 2 by 2 at
		// z = 20) the z reach is (1 + 2) / 2 = 1.5, so the player enters it at z = 18.5.
		Box(player, false, 1, 1, 1);

		GameObject mainCamera = Make("Main Camera", null, 0, 10, -8);
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<CameraScript>().player = player.transform;
		// The stub adds a child's offset to its parent's position, so the interface moves with the
		// camera; Show takes a missing GUIRoot to mean no stage is on screen.
		Transform guiRoot = Make("GUIRoot", mainCamera.transform, 0, 0, 1).transform;
		Make("LevelText", guiRoot, -2, 1.5f, 0).AddComponent<TextMesh>();
		GameObject timerText = Make("TimerText", guiRoot, 0, 1.5f, 0);
		timerText.AddComponent<TextMesh>();
		timerText.AddComponent<Renderer>();
		Make("BestLapText", guiRoot, 2, 1.5f, 0).AddComponent<TextMesh>();
		Button("BackButton", guiRoot, -2, -1.5f);
		Button("ReloadButton", guiRoot, 2, -1.5f);
		// GameObject.Find skips objects under an inactive parent, so this button, and those under
		// Succeed and GooglePlusPopup, can be pressed only while their parent is active.
		Button("ReloadLevel", Make("Failed", guiRoot, 0, 0, 0).transform, 0, -0.5f);
		Transform succeed = Make("Succeed", guiRoot, 0, 0, 0).transform;
		Button("NextLevel", succeed, 0.5f, -0.5f);
		Button("SubmitScore", succeed, -0.5f, -0.5f);
		Transform popup = Make("GooglePlusPopup", guiRoot, 0, 0, 0).transform;
		Button("LoginButton", popup, -0.5f, -0.5f);
		Button("CancelButton", popup, 0.5f, -0.5f);

		Make("StaticJoystick", null, 0, 0, 0).AddComponent<EasyJoystick>();
		Make("DynamicJoystick", null, 0, 0, 0).AddComponent<EasyJoystick>();

		GameObject managerObject = Make("GameManager", null, 0, 0, 0);
		GameManager gameManager = managerObject.AddComponent<GameManager>();
		gameManager.failedSound = new AudioClip("Failed");
		gameManager.succeedSound = new AudioClip("Succeed");
		gameManager.negativeButtonSound = new AudioClip("NegativeButton");
		gameManager.positiveButtonSound = new AudioClip("PositiveButton");
		gameManager.switchSound = new AudioClip("Switch");
		gameManager.enemyFootStep = new AudioClip("EnemyFootStep");
		gameManager.playerFootStep = new AudioClip("PlayerFootStep");
		gameManager.mainAudioSource = managerObject.AddComponent<AudioSource>();
		gameManager.mainAudioLoop = managerObject.AddComponent<AudioSource>();
		gameManager.mainAudioLoop.clip = new AudioClip("MainLoop");
		Make("AdManager", null, 0, 0, 0).AddComponent<AdManager>();

		Box(Make("Goal", null, 0, 0, 20), true, 4, 2, 2).gameObject.AddComponent<GoalScript>();
		GameObject laser = Make("Laser", null, 0, 0, 10);
		laser.AddComponent<Renderer>();
		// With the player's unit box, the reach is (10 + 1) / 2 = 5.5 in x and (0.5 + 1) / 2 =
		// 0.75 in z, so they overlap while |x| <= 5.5 and |z - 10| <= 0.75.
		Box(laser, true, 10, 2, 0.5f);
		LaserScript laserScript = laser.AddComponent<LaserScript>();
		laserScript.startWithBlink = true;

		// Turned 225 degrees, the guard faces (-0.71, 0, -0.71). On the path at x = 0 the player
		// is at least 8 away, beyond the view distance of 6. At (4, 0, 11) the offset is (-4, 0,
		// -4): 5.66 away and straight ahead, so the eyes list the player.
		GameObject guard = Make("Guard", null, 8, 0, 15);
		guard.transform.localEulerAngles = new Vector3(0, 225, 0);
		guard.AddComponent<GuardScript>();
		FOV2DEyes eyes = Make("Eyes", guard.transform, 0, 0, 0).AddComponent<FOV2DEyes>();
		eyes.viewDistance = 6;
		eyes.viewAngle = 60;
		Make("VisionCone", guard.transform, 0, 0, 0).AddComponent<FOV2DVisionCone>();

		GameObject enemyObject = Make("Enemy", null, -6, 0, 5);
		EnemyScript enemy = enemyObject.AddComponent<EnemyScript>();
		enemy.body = Make("Body", enemyObject.transform, 0, 0, 0);
		enemy.armRootL = Make("ArmRootL", enemy.body.transform, -0.5f, 0.5f, 0);
		enemy.armRootR = Make("ArmRootR", enemy.body.transform, 0.5f, 0.5f, 0);
		enemy.legRootL = Make("LegRootL", enemy.body.transform, -0.2f, -0.5f, 0);
		enemy.legRootR = Make("LegRootR", enemy.body.transform, 0.2f, -0.5f, 0);
		enemy.moveAndTurnBy = new[] { new Vector3(0, 0, 6), new Vector3(0, 180, 0), new Vector3(0, 0, -6), new Vector3(0, 180, 0) };
		enemy.moveAndTurnTime = new[] { 3f, 0.5f, 3f, 0.5f };

		// The unit player box reaches this plane once its y is -4 or lower, for example after move
		// 0 -4 0, while x and z stay within 50.5.
		Box(Make("DeathPlane", null, 0, -5, 0), true, 100, 1, 100).gameObject.AddComponent<DeathPlane>();
	}

	// A load is done at the end of a frame, and the new scene starts in the next.
	public static void Load(string levelName) {
		Application.LoadLevel(levelName);
		Engine.Frame();
		Engine.Frame();
	}

	// Walks the player by the offset at 5 units a second, a frame at a time, while the active
	// joystick stays enabled.
	public static void Move(Vector3 offset) {
		GameObject player = GameObject.Find("Player");
		GameObject joystickObject = GameObject.Find("StaticJoystick") ?? GameObject.Find("DynamicJoystick");
		EasyJoystick joystick = joystickObject == null ? null : joystickObject.GetComponent<EasyJoystick>();
		if (player == null || joystick == null || !joystick.enable) {
			Console.WriteLine("The joystick is disabled: nothing moves.");
			return;
		}
		// At the default 60 frames a second a step is 5 / 60, about 0.083, so move 0 0 1 takes
		// about 12 frames. A zero offset has magnitude 0, so the loop never runs and nothing is
		// divided by it.
		float step = 5 * Time.deltaTime;
		// The joystick is checked before every step, so the walk stops once it is disabled or
		// destroyed, since a destroyed joystick converts to false.
		for (float left = offset.magnitude; left > 0 && joystick && joystick.enable; left -= step) {
			// Each step goes along the unit direction by the smaller of step and what is left, so
			// the walk ends on the target. The position is set before the frame, so that frame's
			// triggers see it.
			player.transform.position = player.transform.position + offset * (Math.Min(step, left) / offset.magnitude);
			Engine.Frame();
		}
	}

	public static void Press(string buttonName) {
		GameObject buttonObject = GameObject.Find(buttonName);
		EasyButton button = buttonObject == null ? null : buttonObject.GetComponent<EasyButton>();
		if (button == null) {
			Console.WriteLine("No button " + buttonName + " is shown.");
		} else {
			button.Release();
		}
	}

	static float Number(string text) {
		return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Whole numbers are stored as ints and anything else as a string: pref Level 3 is read back by
	/// GetInt, but pref Level 3.5 is a string, so GetInt and GetFloat return their defaults.
	/// </summary>
	static void Pref(string key, string value) {
		int number;
		if (int.TryParse(value, out number)) {
			PlayerPrefs.SetInt(key, number);
		} else {
			PlayerPrefs.SetString(key, value);
		}
	}

	public static void Show() {
		Console.WriteLine("Scene " + Application.loadedLevelName + ", fade " + iTween.CameraFadeAmount.ToString("0.00") + ", saved Level " + PlayerPrefs.GetInt("Level"));
		if (GameObject.Find("GUIRoot") == null) {
			return;
		}
		string[] texts = { "LevelText", "TimerText", "BestLapText" }, parts = { "Failed", "Succeed", "SubmitScore", "GooglePlusPopup", "StaticJoystick", "DynamicJoystick" };
		Console.WriteLine(string.Join(" | ", texts.Select(t => GameObject.Find(t).GetComponent<TextMesh>().text)) + ", timer in " + GameObject.Find("TimerText").renderer.material.color);
		Console.WriteLine("Shown: " + string.Join(", ", parts.Where(part => GameObject.Find(part) != null)));
		Console.WriteLine("Player " + GameObject.Find("Player").transform.position + ", camera " + Camera.main.transform.position + ", enemy " + GameObject.Find("Enemy").transform.position
		                  + ", guard " + GameObject.Find("Guard").GetComponentInChildren<FOV2DVisionCone>().status + ", laser " + (GameObject.Find("Laser").renderer.isVisible ? "shown" : "hidden"));
	}

	public static void Execute(string line) {
		// RemoveEmptyEntries lets words be separated by several spaces; a blank line gives no
		// words and does nothing.
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (words.Length == 0 ? "" : words[0]) {
			case "":
				break;
			case "wait":
				// Seconds are rounded to whole frames: wait 1 runs 60 frames at 60 frames a
				// second, and wait 0.005 runs none.
				Engine.Run(Number(words[1]));
				break;
			case "move":
				Move(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
				break;
			case "press":
				Press(words[1]);
				break;
			case "send":
				GameObject target = GameObject.Find(words[1]);
				if (target == null) {
					Console.WriteLine("No active object " + words[1] + ".");
				} else {
					target.SendMessage(words[2]);
				}
				break;
			case "pref":
				Pref(words[1], words[2]);
				break;
			case "load":
				// Scene names contain spaces, so the rest of the line is joined again, as in load
				// Stage 1-2.
				Load(string.Join(" ", words.Skip(1)));
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("Unknown command: " + line);
				break;
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
			Console.WriteLine("Bad command, skipped: " + line);
		}
	}

	public static void Main(string[] args) {
		Register();
		Load(args.Length > 0 ? string.Join(" ", args) : "Stage 1-1");
		string line;
		while ((line = Console.ReadLine()) != null) {
			Execute(line);
		}
	}
}
