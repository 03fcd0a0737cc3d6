/*
 * Sets orthographic size 173 at start only when aspect is exactly 4:3.
 */
using UnityEngine;

public class CameraResize : MonoBehaviour {
    void Start () {
        if (camera.aspect == 1.3333334f) {
            camera.orthographicSize = 173f;
        }
    }
}
