/*
 * Makes a guard that sweeps by rotating about its up axis and fails the level when its eyes see
 * the player. Start begins a LeanTween rotation by rotateDegree over rotateTime, looping ping-pong
 * or clamped, and skips it when rotateTime is 0. LateUpdate scans the FOV2DEyes hits each frame
 * and sets the vision cone to Alert or Idle.
 */
using UnityEngine;

public class GuardScript : MonoBehaviour {
	FOV2DEyes eyes;
	FOV2DVisionCone visionCone;
	
	GameManager gameManager;

	float speed = -5.0f;
	public float rotateDegree = 90.0f;
	public float rotateTime = 1.0f;
	public bool isPingPong = true;

	// Use this for initialization
	void Start () {
		eyes = GetComponentInChildren<FOV2DEyes>();
		visionCone = GetComponentInChildren<FOV2DVisionCone>();
		gameManager = FindObjectOfType<GameManager>();

		if(rotateTime != 0.0f) {
			if(isPingPong) {
				LeanTween.rotateAroundLocal(this.gameObject, Vector3.up, rotateDegree, rotateTime).setLoopPingPong();
			}
			else {
				LeanTween.rotateAroundLocal(this.gameObject, Vector3.up, rotateDegree, rotateTime).setLoopClamp();
			}
		}
	}

	/// <summary>
	/// Cancels every LeanTween on this object, which ends the sweep.
	/// </summary>
	void StopMoving() {
		LeanTween.cancel(this.gameObject);
	}

	void LateUpdate() {
		bool isAlerted = false;
		// A hit is checked for a transform before its tag, and one Player hit is enough to raise
		// the alert.
		foreach(RaycastHit hit in eyes.hits) {
			if(hit.transform && hit.transform.tag == "Player") {
				isAlerted = true;
			}
		}
		
		if(isAlerted == true) {
			visionCone.status = FOV2DVisionCone.Status.Alert;
			if(gameManager) {
				gameManager.Failed();
			}
		} else {
			visionCone.status = FOV2DVisionCone.Status.Idle;
		}
	}
}
