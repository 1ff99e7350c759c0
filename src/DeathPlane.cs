/*
 * Fails the level when an object tagged Player enters this trigger, if Start found a GameManager.
 */
using UnityEngine;

public class DeathPlane : MonoBehaviour
{
	private GameManager gameManager;

	// Use this for initialization
	void Start ()
	{
		gameManager = FindObjectOfType<GameManager>();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag.Equals("Player") && gameManager)
		{
			gameManager.Failed();
		}
	}
}
