/*
 * Loops this object along local x: it moves at speed times direction per second and jumps back to
 * spawnPos once its world x passes finishPos.
 */
using UnityEngine;

public class UiCarMove : MonoBehaviour
{
    public Transform spawnPos;
    public Transform finishPos;
    public int direction = 1;
    public float speed = 600;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.localPosition += new Vector3(Time.deltaTime * speed * direction, 0, 0);

        // With direction -1 the object moves toward lower x, so the finish test flips to
        // less-than.
        if (direction == -1)
        {
            if (transform.position.x < finishPos.position.x)
            {
                transform.position = spawnPos.position;
            }
        }
        else
        {
            if (transform.position.x > finishPos.position.x)
            {
                transform.position = spawnPos.position;
            }
        }

    }

}
