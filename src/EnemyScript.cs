/*
 * Animates an enemy's walk cycle and moves it along a looping patrol, both driven by LeanTween
 * completion callbacks. The walk cycle ping-pongs between OnAnimationForward and
 * OnAnimationBackward, which swing the arms ±45° and the legs ±20° over animTime; a footstep plays
 * on each forward swing when effects are on. The patrol reads moveAndTurnBy and moveAndTurnTime at
 * the same index: even entries are world-space moves and odd entries are yaw turns by their y
 * component.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour {
	// LeanTween Parameters
	float animTime;
	public GameObject body;
	public GameObject armRootL;
	public GameObject armRootR;
	public GameObject legRootL;
	public GameObject legRootR;
	enum AnimationState
	{
		Idle = 0,
		Animating,
	};
	AnimationState animState;
	
	public Vector3[] moveAndTurnBy;
	public float[] moveAndTurnTime;
	/// <summary>
	/// This index is shared by both patrol arrays, so moveAndTurnTime must be at least as long as
	/// moveAndTurnBy.
	/// </summary>
	int currentIndex = 0;
	
	private GameManager gameManager;
	private bool isEffectOn = true;

	// Walking
	void OnAnimationBackward() {
		LeanTween.moveLocal(body, new Vector3(0, -0.1f, 0), animTime);
		LeanTween.rotateLocal(armRootR, new Vector3(-45.0f, 0, 0), animTime);
		LeanTween.rotateLocal(armRootL, new Vector3(45.0f, 0, 0), animTime);
		LeanTween.rotateLocal(legRootR, new Vector3(20.0f, 0, 0), animTime);
		LeanTween.rotateLocal(legRootL, new Vector3(-20.0f, 0, 0), animTime).setOnComplete(OnAnimationForward);
	}

	// Walking
	void OnAnimationForward()
	{
		LeanTween.moveLocal(body, new Vector3(0, -0.1f, 0), animTime);
		LeanTween.rotateLocal(armRootR, new Vector3(45.0f, 0, 0), animTime);
		LeanTween.rotateLocal(armRootL, new Vector3(-45.0f, 0, 0), animTime);
		LeanTween.rotateLocal(legRootR, new Vector3(-20.0f, 0, 0), animTime);
		LeanTween.rotateLocal(legRootL, new Vector3(20.0f, 0, 0), animTime).setOnComplete(OnAnimationBackward);
		
		// Null when no GameManager was found in the scene.
		if(gameManager != null && isEffectOn) {
			AudioSource.PlayClipAtPoint(gameManager.enemyFootStep, transform.position);
		}
	}

	// Patrolling
	void OnMoveAndTurnStart()
	{
		// For example, with moveAndTurnBy {(0,0,5),(0,90,0)} the enemy moves 5 units along z,
		// turns 90°, and then repeats from its new position and heading.
		if(currentIndex % 2 == 0) {
			// The destination comes from the position at the start of each segment, so the offsets
			// add up along the route.
			Vector3 destPos = this.transform.position + moveAndTurnBy[currentIndex];
			LeanTween.move(this.gameObject, destPos, moveAndTurnTime[currentIndex]).setOnComplete(OnMoveAndTurnStart);
		} else {
			LeanTween.rotateAroundLocal(this.gameObject, Vector3.up, moveAndTurnBy[currentIndex].y, moveAndTurnTime[currentIndex]).setOnComplete(OnMoveAndTurnStart);
		}

		// The index moves on after the tween is scheduled, so the next completion callback uses
		// the next entry.
		currentIndex++;
		
		if(currentIndex >= moveAndTurnBy.Length) {
			currentIndex = 0;
		}
	}
	
	// Use this for initialization
	void Start () {
		// animTime must be set before OnAnimationForward reads it below.
		animTime = 0.25f;
		animState = AnimationState.Idle;
		gameManager = FindObjectOfType<GameManager>();
		
		// Defaults to 1, so effects are on when the setting was never saved.
		if(PlayerPrefs.GetInt("IsEffectOn", 1) == 1) {
			isEffectOn = true;
		} else {
			isEffectOn = false;
		}
		
		OnAnimationForward();
		OnMoveAndTurnStart();
	}
}
