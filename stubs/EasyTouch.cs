// Stand-in for the EasyTouch asset's EasyButton and EasyJoystick, written for this project. There
// is no touch screen: the host releases buttons and moves the player through an enabled joystick.
using System;
using UnityEngine;

public class EasyButton : MonoBehaviour {
	public static event Action<string> On_ButtonUp;

	// Only a button on an active object can be pressed and released.
	public void Release() {
		if (gameObject.activeInHierarchy && enabled && On_ButtonUp != null) {
			On_ButtonUp(gameObject.name);
		}
	}
}

public class EasyJoystick : MonoBehaviour {
	public bool enable = true;
}
