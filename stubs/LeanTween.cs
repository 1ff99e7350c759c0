// Stand-in for the LeanTween asset, written for this project from its callers: the tweens that
// src/ starts really advance each frame, from an updater object that scene loads keep, and call
// their completion. Tweens of destroyed objects are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr {
	internal GameObject target;
	internal float time;
	internal float passed;
	internal Action<float> apply;
	internal Action onComplete;
	bool clamp;
	bool pingPong;

	public LTDescr setOnComplete(Action onComplete) {
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setLoopPingPong() {
		pingPong = true;
		return this;
	}

	public LTDescr setLoopClamp() {
		clamp = true;
		return this;
	}

	// Applies the tween's ratio after dt more seconds, and tells whether it has finished.
	internal bool Advance(float dt) {
		passed += dt;
		float ratio = time > 0 ? Math.Min(passed / time, 1f) : 1f;
		if (pingPong) {
			float cycle = passed / time % 2;
			ratio = cycle <= 1 ? cycle : 2 - cycle;
		} else if (clamp) {
			ratio = passed / time % 1;
		}
		apply(ratio);
		return !pingPong && !clamp && passed >= time;
	}
}

public class LeanTween : MonoBehaviour {
	static List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween updater;

	static LTDescr Add(GameObject target, float time, Action<float> apply) {
		if (updater == null) {
			GameObject updaterObject = new GameObject("~LeanTween");
			updater = updaterObject.AddComponent<LeanTween>();
			DontDestroyOnLoad(updaterObject);
		}
		LTDescr tween = new LTDescr { target = target, time = time, apply = apply };
		tweens.Add(tween);
		return tween;
	}

	void Update() {
		foreach (LTDescr tween in tweens.ToArray()) {
			if (!tweens.Contains(tween)) {
				continue;
			}
			if (!tween.target) {
				tweens.Remove(tween);
			} else if (tween.Advance(Time.deltaTime)) {
				tweens.Remove(tween);
				if (tween.onComplete != null) {
					tween.onComplete();
				}
			}
		}
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) {
		Vector3 from = gameObject.transform.position;
		return Add(gameObject, time, ratio => gameObject.transform.position = Vector3.Lerp(from, to, ratio));
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) {
		Vector3 from = gameObject.transform.localPosition;
		return Add(gameObject, time, ratio => gameObject.transform.localPosition = Vector3.Lerp(from, to, ratio));
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) {
		Vector3 from = gameObject.transform.localEulerAngles;
		return Add(gameObject, time, ratio => gameObject.transform.localEulerAngles = Vector3.Lerp(from, to, ratio));
	}

	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time) {
		Vector3 from = gameObject.transform.localEulerAngles;
		// Adds the turned angle to the Euler angles, where LeanTween turns the local rotation
		// about the axis; the two agree only when the object turns about that one axis.
		return Add(gameObject, time, ratio => gameObject.transform.localEulerAngles = from + axis * (add * ratio));
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) {
		return Add(gameObject, delayTime, ratio => { }).setOnComplete(callback);
	}

	public static void cancel(GameObject gameObject) {
		tweens.RemoveAll(tween => tween.target == gameObject);
	}
}
