// Stand-in for the iTween asset, written for this project from its callers: Hash and a camera
// fade. The fade amount (0 clear, 1 fully faded) tweens over "time" (1 s when not given); then
// "oncomplete" is sent to "oncompletetarget" by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	static iTween cameraFade;
	float amount;
	float from;
	float to;
	float time;
	float passed;
	bool running;
	string oncomplete;
	GameObject oncompletetarget;

	public static float CameraFadeAmount { get { return cameraFade ? cameraFade.amount : 0; } }

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void CameraFadeAdd() {
		cameraFade = new GameObject("iTween Camera Fade").AddComponent<iTween>();
	}

	public static void CameraFadeFrom(Hashtable args) {
		Fade((float)args["amount"], cameraFade.amount, args);
	}

	public static void CameraFadeTo(Hashtable args) {
		Fade(cameraFade.amount, (float)args["amount"], args);
	}

	static void Fade(float from, float to, Hashtable args) {
		cameraFade.amount = cameraFade.from = from;
		cameraFade.to = to;
		cameraFade.time = args.ContainsKey("time") ? (float)args["time"] : 1f;
		cameraFade.passed = 0;
		cameraFade.running = true;
		cameraFade.oncomplete = args["oncomplete"] as string;
		cameraFade.oncompletetarget = args["oncompletetarget"] as GameObject;
	}

	void Update() {
		if (!running) {
			return;
		}
		passed += Time.deltaTime;
		amount = from + (to - from) * Math.Min(passed / time, 1f);
		if (passed >= time) {
			running = false;
			if (oncomplete != null) {
				oncompletetarget.SendMessage(oncomplete);
			}
		}
	}
}
