/*
 * Makes a laser fail the level while any collider stays in its trigger and its renderer is
 * visible, and can make it blink. Blink toggles renderer.enabled and schedules itself again after
 * offTime or onTime through LeanTween, and OnDestroy cancels the pending call.
 */
using UnityEngine;

public class LaserScript : MonoBehaviour {
	GameManager gameManager;
	bool blinkState = false;
	public bool startWithBlink = false;
	public float onTime = 1.0f;
	public float offTime = 1.0f;

	// Use this for initialization
	void Start () {
		gameManager = FindObjectOfType<GameManager>();
		if(startWithBlink) {
			Blink();
		}
	}

	void Blink() {
		// Each state waits its own duration: hidden for offTime, then shown for onTime.
		if(gameObject != null) {
			if(gameObject.renderer.enabled == true) {
				gameObject.renderer.enabled = false;
				LeanTween.delayedCall(gameObject, offTime, Blink);
			} else {
				gameObject.renderer.enabled = true;
				LeanTween.delayedCall(gameObject, onTime, Blink);
			}
		}
	}

	void TurnOff() {
		gameObject.renderer.enabled = false;
	}

	void OnTriggerStay(Collider other) {
		// isVisible is false while the renderer is disabled, so a laser that has blinked off does
		// not fail the player. It is also false when no camera sees it.
		if(gameObject.renderer.isVisible) {
			gameManager.Failed();
		}
	}

	void OnDestroy() {
		LeanTween.cancel(this.gameObject);
	}
}
