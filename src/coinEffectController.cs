/*
 * Animates a spawned coin from startPos to the target's local position and scale with ease-out
 * tweens, then destroys it when the tween time is up.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class coinEffectController : MonoBehaviour
{
    public Transform target;
    public float duration;
    public Transform startPos;
    private Vector3 tpos;

    private TweenPosition tp;
    private TweenScale ts;

    // Use this for initialization
    void Start()
    {
        transform.position = startPos.position;

        tpos = target.localPosition;

        tp = TweenPosition.Begin(gameObject, duration, tpos);
        tp.method = UITweener.Method.EaseOut;
        tp.worldSpace = false;

        ts = TweenScale.Begin(gameObject, duration, target.transform.localScale);
        ts.method = UITweener.Method.EaseOut;

        // Uses the same delay as the tweens, so the object is removed as the animation ends.
        Invoke("destroyObj", duration);
    }

    void destroyObj()
    {
        if (gameObject != null)
        {
            DestroyImmediate(gameObject);
        }
    }
}
