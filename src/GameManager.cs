/*
 * Runs one level: the countdown timer, the outcome, the result screens, saved progress,
 * leaderboard scores, achievements, and the buttons on those screens. Other scripts only set flags
 * through Failed or Succeeded. LateUpdate counts the time down and, on the first frame a flag is
 * seen, plays a sound, shows the matching screen and disables the joysticks. It then latches
 * isProcessed so that handling runs once. Level names are split on spaces and dashes into three
 * tokens, with the building second and the stage third; these give the progress code
 * building*100+stage, the leaderboard id and the next scene. Navigation buttons fade the camera
 * out and load the scene in the fade's completion callback.
 */
using UnityEngine;
using System.Threading;

public class GameManager : MonoBehaviour {
	public float givenTime = 60.0f;
	bool isFailed = false;
	bool isSucceeded = false;
	/// <summary>
	/// Once true, LateUpdate stops the timer and never handles an outcome again in this scene.
	/// </summary>
	bool isProcessed = false;
	bool isSubmited = false;
	
	GameObject failedGUI;
	GameObject succeedGUI;
	GameObject loginGUI;
	GameObject submitButton;
	TextMesh levelText;
	TextMesh timerText;
	TextMesh bestLapText;

	float remainedTime;

	private bool isMusicOn = true;
	private bool isEffectOn = true;
	
	public AudioClip failedSound;
	public AudioClip succeedSound;
	public AudioClip negativeButtonSound;
	public AudioClip positiveButtonSound;
	public AudioClip switchSound;
	
	public AudioClip enemyFootStep;
	public AudioClip playerFootStep;
	
	public AudioSource mainAudioSource;
	public AudioSource mainAudioLoop;
	
	void OnEnable()
	{
		Application.targetFrameRate = 60;
		// Subscribes to a static event, so OnDisable and OnDestroy must remove the handler again.
		EasyButton.On_ButtonUp += On_ButtonUp;

		// GUI
		Transform guiRoot = Camera.main.transform.FindChild("GUIRoot");
		// These children are looked up by name under the main camera's GUIRoot, and each must
		// exist there.
		failedGUI = guiRoot.FindChild("Failed").gameObject;
		succeedGUI = guiRoot.FindChild("Succeed").gameObject;
		loginGUI = guiRoot.FindChild("GooglePlusPopup").gameObject;

		GameObject levelTextObject = guiRoot.FindChild("LevelText").gameObject;
		levelText = levelTextObject.GetComponent<TextMesh>();
		if(levelText != null)
		{
			levelText.text = Application.loadedLevelName;
		}
		
		GameObject timerTextObject = guiRoot.FindChild("TimerText").gameObject;
		timerText = timerTextObject.GetComponent<TextMesh>();
		if(timerText != null)
		{
			// This text is only shown until the first LateUpdate overwrites it with the real
			// countdown.
			timerText.text = "Remained : 01:30:00";
		}
		
		GameObject bestLapTextObject = guiRoot.FindChild("BestLapText").gameObject;
		bestLapText = bestLapTextObject.GetComponent<TextMesh>();
		if(bestLapText != null)
		{
			// Initialize
			float bestLap = PlayerPrefs.GetFloat(Application.loadedLevelName, 10000000.0f);
			if(bestLap >= 10000000.0f) {
				bestLapText.text = "Best Lap: --:--:--";
			} else {
				bestLapText.text = "Best Lap: " + GetFormatedStringFromFloat(bestLap);
			}
		}

		// Hidden until a score submission fails or cannot be made.
		submitButton = succeedGUI.transform.FindChild("SubmitScore").gameObject;
		submitButton.SetActive(false);

		failedGUI.SetActive(false);
		succeedGUI.SetActive(false);
		loginGUI.SetActive(false);
		
		if(PlayerPrefs.GetInt("IsMusicOn", 1) == 1) {
			isMusicOn = true;
		} else {
			isMusicOn = false;
		}
		
		if(PlayerPrefs.GetInt("IsEffectOn", 1) == 1) {
			isEffectOn = true;
		} else {
			isEffectOn = false;
		}
		
		// GameObject.Find only returns active objects, so both joysticks must be active when this
		// runs; the unselected one is then deactivated.
		GameObject staticJoystick = GameObject.Find("StaticJoystick");
		GameObject dynamicJoystick = GameObject.Find("DynamicJoystick");
		if(PlayerPrefs.GetString("JoystickType", "static").Equals("dynamic")) {
			staticJoystick.SetActive(false);
			dynamicJoystick.SetActive(true);
		} else {
			staticJoystick.SetActive(true);
			dynamicJoystick.SetActive(false);
		}
		
		Debug.Log("isMusicOn = " + isMusicOn + ", isEffectOn = " + isEffectOn);
		if(isMusicOn == false) {
			mainAudioLoop.volume = 0.0f;
		} else {
			mainAudioLoop.volume = 1.0f;
		}

		// The effects setting is mirrored into the PlayMaker global GlobalVolume as 0 or 1, and
		// this is skipped if that variable is not defined.
		HutongGames.PlayMaker.FsmFloat fsmVariablesGlobalVolume = HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmFloat("GlobalVolume");
		if(null != fsmVariablesGlobalVolume) {
			if(isEffectOn == false) {
				fsmVariablesGlobalVolume.Value = 0.0f;
			} else {
				fsmVariablesGlobalVolume.Value = 1.0f;
			}
		}
	}
	
	void OnDisable() {
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}

	void OnDestroy() {
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}

	// Use this for initialization
	void Start () {
		// The level starts fully faded and fades in, and the countdown restarts from givenTime.
		iTween.CameraFadeAdd();
		iTween.CameraFadeFrom(iTween.Hash("amount",1f));
		remainedTime = givenTime;
	}

	/// <summary>
	/// An offset of 0 records the current level, and any other offset advances past it. For "Level
	/// 2-3", the tokens are Level, 2 and 3, and the result would be 204 or, if 3 is building 2's
	/// last stage, 301.
	/// </summary>
	void SaveUserLevelInfo (int offset) {
		int stageNumber = 1; // 1-x
		int buildingNumber = 1; // x-1
		int currentLevel = 101; // 1610 -> 16-1, 10 -> 16 * 100 + 10 == 1610
		string[] substrings = Application.loadedLevelName.Split(new char[] { ' ', '-' },
		                                               System.StringSplitOptions.RemoveEmptyEntries);
		if(substrings.Length != 3) {
			Debug.Log("Failed to parse loadedLevelName: " + Application.loadedLevelName);
			return;
		}
		buildingNumber = int.Parse(substrings[1]);
		stageNumber = int.Parse(substrings[2]);
		currentLevel = buildingNumber * 100 + stageNumber;

		// Reads 0 when no level was saved yet.
		int savedLevel = PlayerPrefs.GetInt("Level");
		int savedBuilding = savedLevel / 100;
		int savedLevelInBuilding = savedLevel % 100;
		int nextLevel = 0;
		
		if(offset != 0) {
			// kMaxBuildingLevel is indexed by building-1 and holds that building's number of
			// stages.
			if(stageNumber + offset > TitleManagerScript.kMaxBuildingLevel[buildingNumber - 1]) {
				// clear building #buildingNumber.
				if(Social.localUser.authenticated == true) {
					if(buildingNumber == 1 && PlayerPrefs.GetInt("FirstClearBuilding1", 1) == 1) {
						Social.ReportProgress(TitleManagerScript.kArchievements[3], 
						                      100.0f, 
						                      (bool success) => {
							if(success == true) {
								PlayerPrefs.SetInt("FirstClearBuilding1", 0);
							}
						});
					}
					
					if(buildingNumber == 2 && PlayerPrefs.GetInt("FirstClearBuilding2", 1) == 1) {
						Social.ReportProgress(TitleManagerScript.kArchievements[4], 
						                      100.0f, 
						                      (bool success) => {
							if(success == true) {
								PlayerPrefs.SetInt("FirstClearBuilding2", 0);
							}
						});
					}
				}
				
				// After the last building, nothing is saved.
				if(buildingNumber + 1 > TitleManagerScript.kMaxBuilding) {
					Debug.Log("Please wait until release next building....");
					return;
				} else {
					nextLevel = (buildingNumber + 1) * 100 + 1;
				}
			} else {
				nextLevel = buildingNumber * 100 + stageNumber + 1;
			}
		} else {
			nextLevel = buildingNumber * 100 + stageNumber;
		}
		
		// Progress only rises: clearing 2-1 (next 202) while 305 is saved leaves 305.
		if(nextLevel > savedLevel) {
			PlayerPrefs.SetInt("Level", nextLevel);
			Debug.Log("PlayerPrefs.SetInt(" + nextLevel + ")");
		}
	}

	public bool GetIsEnded() {
		if(isFailed == true || isSucceeded == true) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// This only sets the flag; the next LateUpdate shows the failure screen.
	/// </summary>
	public void Failed() {
		isFailed = true;
	}

	public void Succeeded() {
		isSucceeded = true;
	}

	// GUI
	void LoadTitle() {
		Application.LoadLevel("Title");
	}

	/// <summary>
	/// Scenes are loaded by build index, so the build order must follow the level order. After the
	/// last stage of the last building, the PleaseWaitNextLevel scene loads instead.
	/// </summary>
	void LoadNextLevel() {
		int stageNumber = 1; // 1-x
		int buildingNumber = 1; // x-1
		string[] substrings = Application.loadedLevelName.Split(new char[] { ' ', '-' },
		                                                         System.StringSplitOptions.RemoveEmptyEntries);
		if(substrings.Length != 3) {
			Debug.Log("Failed to parse loadedLevelName: " + Application.loadedLevelName);
			return;
		}
		buildingNumber = int.Parse(substrings[1]);
		stageNumber = int.Parse(substrings[2]);
		
		if(stageNumber + 1 > TitleManagerScript.kMaxBuildingLevel[buildingNumber - 1]
		   && buildingNumber + 1 > TitleManagerScript.kMaxBuilding) {
			Application.LoadLevel("PleaseWaitNextLevel");
		}
		else {
			Application.LoadLevel(Application.loadedLevel + 1);
		}
	}

	void ReloadLevel() {
		Application.LoadLevel(Application.loadedLevel);
	}
	
	/// <summary>
	/// iTween calls methodName by name on this object after a 1-second fade, so renaming LoadTitle,
	/// ReloadLevel or LoadNextLevel stops the load.
	/// </summary>
	void FadeAction(string methodName) {
		iTween.CameraFadeTo(iTween.Hash("amount",1.0f, "time", 1f, "oncomplete", methodName, "oncompletetarget", gameObject));
	}

	void FadeAndLoadTitle() {
		if(isEffectOn == true) {
			mainAudioSource.clip = negativeButtonSound;
			mainAudioSource.Play();
		}
		FadeAction("LoadTitle");
	}
	
	void FadeAndReloadLevel() {
		if(isEffectOn == true) {
			mainAudioSource.clip = negativeButtonSound;
			mainAudioSource.Play();
		}
		FadeAction("ReloadLevel");
	}
	
	void FadeAndLoadNextLevel() { 
		if(isEffectOn == true) {
			mainAudioSource.clip = positiveButtonSound;
			mainAudioSource.Play();
		}
		FadeAction("LoadNextLevel");
	}
	
	/// <summary>
	/// Either joystick may be missing, and each missing root or component is skipped.
	/// </summary>
	void DisableJoystick() {
		GameObject staticJoystickRoot = GameObject.Find("StaticJoystick");
		if(staticJoystickRoot != null) {
			EasyJoystick staticJoystick = staticJoystickRoot.GetComponentInChildren<EasyJoystick>();
			if(staticJoystick != null) {
				staticJoystick.enable = false;
			}
		}
		
		GameObject dynamicJoystickRoot = GameObject.Find("DynamicJoystick");
		if(dynamicJoystickRoot != null) {
			EasyJoystick dynamicJoystick = dynamicJoystickRoot.GetComponentInChildren<EasyJoystick>();
			if(dynamicJoystick != null) {
				dynamicJoystick.enable = false;
			}
		}
	}
	
	/// <summary>
	/// A null leaderboard or a signed-out user shows the submit button so the player can retry by
	/// hand.
	/// </summary>
	void SubmitScore(string leaderBoard) {
		if(leaderBoard == null) {
			submitButton.SetActive(true);
			return;			
		}

		if (!Social.localUser.authenticated) {
			submitButton.SetActive(true);
			return;
		}

		// The score is the elapsed time in milliseconds: givenTime 60 and remainedTime 42.5 report
		// 17500.
		long elapsedTime = (long)((givenTime - remainedTime) * 1000);
		Social.ReportScore(elapsedTime, leaderBoard, (bool success) => {
			Debug.Log("success or failed : " + success);
			if (success) {
				isSubmited = true;
				submitButton.SetActive(false);
			} else {
				submitButton.SetActive(true);
			}
		});
	}

	/// <summary>
	/// When signed out, the success screen is swapped for the login popup; LoginGooglePlus or
	/// CancelGooglePlus swaps it back.
	/// </summary>
	void EnsureLoginAndSubmitScore () {
		if (Social.localUser.authenticated) {
			SubmitScore(GetLeaderBoard());
		} else {
			loginGUI.SetActive(true);
			succeedGUI.SetActive(false);
		}
	}
	
	void LoginGooglePlus () {
		// On success this stores Logon=1, submits the score and restores the success screen. On
		// failure the popup stays open.
		Social.localUser.Authenticate((bool success) => {
			if (success) {
				PlayerPrefs.SetInt("Logon", 1);
				SubmitScore(GetLeaderBoard());
				loginGUI.SetActive(false);
				succeedGUI.SetActive(true);
			} else {
				PlayerPrefs.SetInt("Logon", 0);
			}
		});
	}

	void CancelGooglePlus () {
		loginGUI.SetActive(false);
		succeedGUI.SetActive(true);
	}
	
	/// <summary>
	/// Only buildings 1–3 have tables, indexed by stage-1. Any other building, or a name that does
	/// not parse, returns null, which makes SubmitScore show the button.
	/// </summary>
	string GetLeaderBoard() {
		int stageNumber = 1; // 1-x
		int buildingNumber = 1; // x-1
		string[] substrings = Application.loadedLevelName.Split(new char[] { ' ', '-' },
		                                                        System.StringSplitOptions.RemoveEmptyEntries);
		if(substrings.Length != 3) {
			Debug.Log("Failed to parse loadedLevelName: " + Application.loadedLevelName);
			return null;
		}
		
		buildingNumber = int.Parse(substrings[1]);
		stageNumber = int.Parse(substrings[2]);
		
		if(buildingNumber == 1) {
			return TitleManagerScript.kLeaderboardBuilding1[stageNumber - 1];
		}
		else if(buildingNumber == 2) {
			return TitleManagerScript.kLeaderboardBuilding2[stageNumber - 1];
		}
		else if(buildingNumber == 3) {
			return TitleManagerScript.kLeaderboardBuilding3[stageNumber - 1];
		}
		
		return null;
	}
	
	/// <summary>
	/// For 75.456 this gives mins 1, then 15.456, so sec 15, then 0.456, so hundredths 45, and the
	/// result is "01:15:45". The third field is hundredths, not seconds.
	/// </summary>
	string GetFormatedStringFromFloat(float time) {
		float tempTime = time;
		int mins = (int) ((tempTime / 60));
		tempTime -= mins * 60;
		int sec = (int)(tempTime);
		tempTime -= sec;
		int hundredths = (int)(tempTime * 100.00f);
		
		return string.Format("{0:00}:{1:00}:{2:00}", mins, sec, hundredths);
	}

	// Update is called once per frame
	void LateUpdate () {
		if(isProcessed == false) {
			// Update Timer
			if(timerText != null) {
				remainedTime -= Time.deltaTime;
				// Running out sets isFailed, so the failure branch below handles it in the same
				// frame.
				if(remainedTime < 0) {
					timerText.text = "Remained: 00:00:00";
					isFailed = true;

					if(Social.localUser.authenticated == true) {
						// The first-expiry achievement is reported at most once per level, because
						// isProcessed latches right after.
						if(PlayerPrefs.GetInt("FirstExpired", 1) == 1) {
							Social.ReportProgress(TitleManagerScript.kArchievements[2], 
							                      100.0f, 
							                      (bool success) => {
								if(success == true) {
									PlayerPrefs.SetInt("FirstExpired", 0);
								}
							});
						}
					}
				} else {
					timerText.text = "Remained: " + GetFormatedStringFromFloat(remainedTime);
					
					// The text turns red in the last 30 seconds.
					if(remainedTime < 30.0f) {
						timerText.renderer.material.color = new Color(1, 0, 0);
					}
				}
			}
			
			if(isFailed == true) {
				mainAudioLoop.Stop();

				if(isEffectOn == true) {
					mainAudioSource.clip = failedSound;
					mainAudioSource.Play();
				}
				
				failedGUI.SetActive(true);
				succeedGUI.SetActive(false);
				
				DisableJoystick();
				isProcessed = true;
				
				if(Social.localUser.authenticated == true) {
					if(PlayerPrefs.GetInt("FirstFailed", 1) == 1) {
						Social.ReportProgress(TitleManagerScript.kArchievements[1], 
						                      100.0f, 
						                      (bool success) => {
							if(success == true) {
								PlayerPrefs.SetInt("FirstFailed", 0);
							}
						});
					}
				}
			}
			
			// If both flags are set by the same frame, this branch runs second and its screen
			// replaces the failure screen.
			if(isSucceeded == true) {
				mainAudioLoop.Stop();

				if(isEffectOn == true) {
					mainAudioSource.clip = succeedSound;
					mainAudioSource.Play();
				}

				failedGUI.SetActive(false);
				succeedGUI.SetActive(true);
				
				DisableJoystick();
				
				// save
				SaveUserLevelInfo(1);
				
				// submit
				SubmitScore(GetLeaderBoard());
				
				float elaspedTime = givenTime - remainedTime;
				timerText.text = "Elapsed: " + GetFormatedStringFromFloat(elaspedTime);
				timerText.renderer.material.color = new Color(1, 1, 1);
				
				// The best lap is stored under the scene name and is overwritten only by a faster
				// time.
				if(PlayerPrefs.GetFloat(Application.loadedLevelName, 10000000.0f) > elaspedTime) {
					PlayerPrefs.SetFloat(Application.loadedLevelName, elaspedTime);
				}
				
				// Is Processed
				isProcessed = true;
				
				if(Social.localUser.authenticated == true) {
					if(PlayerPrefs.GetInt("FirstSuccess", 1) == 1) {
						Social.ReportProgress(TitleManagerScript.kArchievements[0], 
						                      100.0f, 
						                      (bool success) => {
							if(success == true) {
								PlayerPrefs.SetInt("FirstSuccess", 0);
							}
						});
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Button names must match exactly. ReloadButton and ReloadLevel both reload the level.
	/// </summary>
	void On_ButtonUp ( string buttonName ){
		Debug.Log("On_ButtonUp : " + buttonName);
		if(buttonName.Equals("BackButton")) {
			FadeAndLoadTitle();
		}
		
		if(buttonName.Equals("ReloadButton")) {
			FadeAndReloadLevel();
		}

		if(buttonName.Equals("ReloadLevel")) {
			FadeAndReloadLevel();
		}

		if(buttonName.Equals("SubmitScore")) {
			EnsureLoginAndSubmitScore();
		}

		if(buttonName.Equals("NextLevel")) {
			FadeAndLoadNextLevel();
		}

		if(buttonName.Equals("LoginButton")) {
			LoginGooglePlus();
		}

		if(buttonName.Equals("CancelButton")) {
			CancelGooglePlus();
		}
	}
}
