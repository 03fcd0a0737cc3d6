using UnityEngine;

public class CameraResize : MonoBehaviour {
    void Start () {
        float screenAspect = camera.aspect;

        // Only 4:3 screens (4/3 as a float) get this size.
        if (screenAspect == 1.3333334f) {
            camera.orthographicSize = 173f;
        }
    }
}
