/*
 * Turns the object each frame, after Update runs, to face the main camera.
 */
using UnityEngine;
public class Bilweas : MonoBehaviour {
    private void LateUpdate() {
        transform.LookAt(Camera.main.transform);
    }
}
