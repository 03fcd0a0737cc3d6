// Stand-in for the NGUI user interface library: widgets that hold their color, alpha and text,
// tweens that move a value over time with an easing, and the localization language.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color = new Color (color.r, color.g, color.b, value); }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UI2DSprite : UIWidget { }

public static class Localization
{
	public static string language { get; set; } = "English";
}

// A tween moves its value from where it was at Begin to "to" over "duration" seconds: once, in a
// loop, or back and forth (PingPong). Enabling a finished tween plays it again.
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	float factor;
	int direction = 1;

	protected abstract void OnUpdate (float t);

	protected static T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T> () ?? go.AddComponent<T> ();
		tween.style = Style.Once;
		tween.method = Method.Linear;
		tween.duration = duration;
		tween.factor = 0f;
		tween.direction = 1;
		return tween;
	}

	protected T Play<T> () where T : UITweener
	{
		if (duration <= 0f) {
			OnUpdate (1f);
			enabled = false;
		} else enabled = true;
		return (T)this;
	}

	void OnEnable ()
	{
		if (style == Style.Once && factor >= 1f) factor = 0f;
	}

	void Update ()
	{
		// The step uses Time.deltaTime, so Time.timeScale slows or stops it, unlike NGUI, whose
		// tweens ignore the time scale by default.
		factor += direction * Time.deltaTime / duration;
		if (style == Style.Loop && factor > 1f) factor -= 1f;
		if (style == Style.PingPong && (factor > 1f || factor < 0f)) {
			factor = Mathf.Clamp01 (factor);
			direction = -direction;
		}
		OnUpdate (Ease (Mathf.Clamp01 (factor)));
		if (style == Style.Once && factor >= 1f) enabled = false;
	}

	float Ease (float f)
	{
		switch (method) {
		case Method.EaseIn: return 1f - Mathf.Sin (0.5f * Mathf.PI * (1f - f));
		case Method.EaseOut: return Mathf.Sin (0.5f * Mathf.PI * f);
		case Method.EaseInOut: return f - Mathf.Sin (2f * Mathf.PI * f) / (2f * Mathf.PI);
		case Method.BounceIn: return 1f - Bounce (1f - f);
		case Method.BounceOut: return Bounce (f);
		default: return f;
		}
	}

	static float Bounce (float f)
	{
		if (f < 1f / 2.75f) return 7.5625f * f * f;
		if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
		if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
		f -= 2.625f / 2.75f;
		return 7.5625f * f * f + 0.984375f;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public bool worldSpace;

	Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate (float t) { value = Vector3.LerpUnclamped (from, to, t); }

	public static TweenPosition Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition> (go, duration);
		tween.from = tween.value;
		tween.to = pos;
		return tween.Play<TweenPosition> ();
	}
}

public class TweenScale : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate (float t) { transform.localScale = Vector3.LerpUnclamped (from, to, t); }

	public static TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale> (go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween.Play<TweenScale> ();
	}
}

public class TweenRotation : UITweener
{
	public Quaternion from, to;

	protected override void OnUpdate (float t) { transform.localRotation = Quaternion.Slerp (from, to, t); }

	public static TweenRotation Begin (GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation> (go, duration);
		tween.from = go.transform.localRotation;
		tween.to = rot;
		return tween.Play<TweenRotation> ();
	}
}

// Color and alpha reach the widget on the object, else the material of its renderer.
public class TweenColor : UITweener
{
	public Color from, to;

	internal static Color Get (GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget> ();
		return w != null ? w.color : go.renderer.material.color;
	}

	internal static void Set (GameObject go, Color c)
	{
		UIWidget w = go.GetComponent<UIWidget> ();
		if (w != null) w.color = c;
		else go.renderer.material.color = c;
	}

	protected override void OnUpdate (float t) { Set (gameObject, Color.Lerp (from, to, t)); }

	public static TweenColor Begin (GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor> (go, duration);
		tween.from = Get (go);
		tween.to = color;
		return tween.Play<TweenColor> ();
	}
}

public class TweenAlpha : UITweener
{
	public float from, to;

	protected override void OnUpdate (float t)
	{
		Color c = TweenColor.Get (gameObject);
		c.a = from + (to - from) * t;
		TweenColor.Set (gameObject, c);
	}

	public static TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha> (go, duration);
		tween.from = TweenColor.Get (go).a;
		tween.to = alpha;
		return tween.Play<TweenAlpha> ();
	}
}
