// Stand-in for the FOV2D asset, written for this project: the eyes find each frame the colliders
// of other objects within their view distance and view angle (no walls block the view here); the
// vision cone holds the status that the guard sets.
using System.Collections.Generic;
using UnityEngine;

public class FOV2DEyes : MonoBehaviour {
	public float viewDistance = 10f;
	public float viewAngle = 90f;
	public List<RaycastHit> hits = new List<RaycastHit>();

	void Update() {
		hits.Clear();
		foreach (GameObject other in GameObject.all) {
			Collider collider = other.GetComponent<Collider>();
			Vector3 toOther = other.transform.position - transform.position;
			if (collider != null && other != gameObject && other.activeInHierarchy && toOther.magnitude <= viewDistance
			    && Vector3.Angle(transform.forward, toOther) <= viewAngle / 2) {
				hits.Add(new RaycastHit { transform = other.transform });
			}
		}
	}
}

public class FOV2DVisionCone : MonoBehaviour {
	public enum Status { Idle, Alert }
	public Status status;
}
