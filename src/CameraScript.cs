/*
 * Makes the main camera follow the player while keeping their starting offset. Start records both
 * positions, and LateUpdate moves the camera toward its start position plus the player's
 * displacement since then.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {
    public Transform player;
    Vector3 initialPlayerPosition;
    Vector3 initialCameraPosition;
 
    // Use this for initialization
    void Start () {
        initialPlayerPosition = new Vector3 (
            player.position.x,
            player.position.y,
            player.position.z
            );
        
        initialCameraPosition = new Vector3 (
            Camera.main.transform.position.x,
            Camera.main.transform.position.y,
            Camera.main.transform.position.z
            );
    }
 
    void LateUpdate () {
        Vector3 relativePlayerPosition = player.position - initialPlayerPosition;
        // The blend factor is deltaTime*16, about 0.27 at 60 fps, so each frame closes roughly a
        // quarter of the gap. Frames longer than 1/16 s push it past 1, where Lerp clamps and the
        // camera snaps to the target.
        Camera.main.transform.position = Vector3.Lerp (
            Camera.main.transform.position,
            initialCameraPosition + relativePlayerPosition,
            Time.deltaTime * 16
            );
    }
}
