/*
 * Reports level success to the GameManager when any collider enters this trigger, with no tag
 * check.
 */
using UnityEngine;

public class GoalScript : MonoBehaviour
{
	private GameManager gameManager;

	// Use this for initialization
	void Start ()
	{
		gameManager = FindObjectOfType<GameManager>();
	}

	void OnTriggerEnter(Collider other) {
		gameManager.Succeeded();
	}
}
