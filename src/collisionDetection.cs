/*
 * Reacts to trigger hits on this collider: with crash set, an enemy hit plays a clip, may vibrate
 * and restarts through gameController, and a line crossing adds a round and flashes the green
 * light; without crash, fast enemy contact only plays a clip.
 */
using System.Collections;
using UnityEngine;

public class collisionDetection : MonoBehaviour
{

    private GameObject greenLight;

    public bool crash = true;
    // Use this for initialization
    void Start()
    {
        if (crash == true)
        {
            // Looked up only when crash is set, which is also the only branch that starts
            // greenLit, so other instances never touch it.
            greenLight = GameObject.Find("green_light");
            greenLight.renderer.enabled = false;
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// collision control for enemy cars
    /// </summary>
    /// <param name="col">Col.</param>
    void OnTriggerEnter(Collider col)
    {

        if (crash == true)
        {
            if (col.tag == "enemy")
            {
                gameController.playClip(0);
                // Vibration runs only when the setting equals 1.
                if (settings.vibration == 1)
                {
                    Handheld.Vibrate();
                }

                gameController.stopClip(1);
                gameController.restart(col.gameObject);
            }
            else if (col.tag == "line")
            {
                gameController.increaseRound();
                gameController.playClip(2);
                StartCoroutine(greenLit());
            }
        }
        else
        {
            if (col.tag == "enemy")
            {
                if (gameController.getSpeed() > 2.5f)
                {
                    gameController.playClip(1);
                }
            }
        }
    }

    IEnumerator greenLit()
    {
        greenLight.renderer.enabled = true;
        yield return new WaitForSeconds(0.4f);
        greenLight.renderer.enabled = false;
    }


    void OnTriggerExit(Collider col)
    {

    }
}
