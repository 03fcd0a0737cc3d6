/*
 * Spins the object about its vertical axis every physics step, with the angle growing by speed
 * times the shared settings.sm factor.
 */
using UnityEngine;

public class playerSpin : MonoBehaviour {
	public float speed;
	public float currentAngle;
	public float  carRot = 270.0f;
    public float maxRotation = 30.0f;
    // Use this for initialization
    void Start () {
	     currentAngle = 1.0f;
	}

    void FixedUpdate()
    {
		transform.rotation = Quaternion.Euler (0.0f, currentAngle, 0.0f);
		currentAngle += speed * settings.sm;
	}
}
