/*
 * Drives an enemy car around a circle by rotating this object's yaw every fixed step, with
 * direction, start angle and speed randomized per spawn. Start caches the car2 child, its light
 * parts and shadow, and rolls the first values. setCarState re-rolls them on every call after the
 * first, fades the car, shadow and lights in from transparent, and enables the car's collider only
 * after the fade.
 */
using System.Collections;
using UnityEngine;

public class enemySpin : MonoBehaviour
{
    public float startingAngle;
    public float speed;
    public int direction; // 1 clock-wise -1 counter-clock-wise
    private float currentAngle;
    private Transform t;
    public bool lightState = false;
    private GameObject lightObject;
    private GameObject lightChild;
    private GameObject shadowObj;
    private Material m;
    private int temp;

    public float minSpeed = 0.7f;
    public float maxSpeed = 2.7f;

    private float fadeInTime = 1f;
    private bool first = true;

    // Use this for initialization
    void Start()
    {
        // Integer Range excludes the max, so temp is 0 or 1: 0 gives direction -1 and a 0 degree
        // model yaw, and 1 gives direction 1 and a 180 degree yaw.
        temp = Random.Range(0, 2);
        t = transform.Find("car2");
        m = t.gameObject.renderer.material;

        lightObject = t.Find("isik").gameObject;
        lightChild = lightObject.transform.Find("child").gameObject;

        shadowObj = t.Find("shadow_plane").gameObject;

        t.localRotation = Quaternion.Euler(-90, temp * 180, t.localRotation.eulerAngles.z);

        direction = temp * 2 - 1;


        speed = Random.Range(minSpeed, maxSpeed);

        if (direction == -1)
        {
            // This is an integer range, so the angle is 150 to 219 degrees; the clockwise case
            // below gives -30 to 39.
            startingAngle = Random.Range(150, 220);
        }
        else if (direction == 1)
        {
            startingAngle = Random.Range(-30, 40);
        }

        currentAngle = startingAngle;


    }

    /// <summary>
    /// speed is angular speed 
    /// </summary>
    void FixedUpdate()
    {
        transform.rotation = Quaternion.Euler(0, currentAngle, 0);

        // The angle is advanced per fixed step, not per second, and is scaled by settings.sm; the
        // new value is applied on the next step.
        currentAngle += speed * direction * settings.sm;

    }

    public void setLightState(bool newState)
    {
        lightObject.SetActive(newState);
    }

    public void setCarState(bool newState)
    {

        m.color = new Color(m.color.r, m.color.g, m.color.b, 0);

        // The first call keeps the values rolled in Start.
        if (!first)
        {
            temp = Random.Range(0, 2);

            direction = temp * 2 - 1;

            t.localRotation = Quaternion.Euler(-90, temp * 180, t.localRotation.eulerAngles.z);

            if (direction == -1)
            {
                startingAngle = Random.Range(150, 220);
            }
            else if (direction == 1)
            {
                startingAngle = Random.Range(-30, 40);
            }
            speed = Random.Range(minSpeed, maxSpeed);

            currentAngle = startingAngle;
        }

        first = false;

        t.gameObject.SetActive(newState);

        // Kept off during the fade-in so a car that is still appearing cannot trigger collisions;
        // enableCar turns it back on after fadeInTime.
        t.collider.enabled = false;

        lightObject.renderer.material.color = new Color(1, 1, 1, 0);
        lightChild.renderer.material.color = new Color(1, 1, 1, 0);
        shadowObj.renderer.material.color = new Color(0, 0, 0, 0);



        TweenColor.Begin(t.gameObject, fadeInTime, new Color(m.color.r, m.color.g, m.color.b, 1)).method =
            UITweener.Method.EaseIn;
        TweenColor.Begin(shadowObj, fadeInTime, new Color(0, 0, 0, 0.5f)).method = UITweener.Method.EaseIn;
        TweenColor.Begin(lightObject, fadeInTime, new Color(1, 1, 1, 1f)).method = UITweener.Method.EaseIn;
        TweenColor.Begin(lightChild, fadeInTime, new Color(1, 1, 1, 1f)).method = UITweener.Method.EaseIn;


        StartCoroutine(enableCar());
    }

    public void setCarColor(Color newC)
    {
        m.color = newC;
    }

    IEnumerator enableCar()
    {
        yield return new WaitForSeconds(fadeInTime);
        t.collider.enabled = true;
    }
}
