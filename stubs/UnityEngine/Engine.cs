// Stand-in for the Unity engine's player loop: scenes built in code, lifecycle calls, frames in
// simulated game time, coroutines, Invoke timers and trigger contacts. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each frame advances game time by this fixed 0.02 s times Time.timeScale, however long
		/// the frame really took, while Unity measures the real time between frames.
		/// </summary>
		public const float FrameTime = 0.02f;
		const float FixedStep = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static readonly List<Routine> routines = new List<Routine> ();
		static readonly List<Timer> timers = new List<Timer> ();
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		static bool building;
		static double time, fixedTime;
		static string pendingLevel;

		static int frameCount;
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray (); } }
		public static string loadedLevel { get; private set; }

		// Called at the end of every frame (the ad stand-in closes its ads here).
		public static event Action frameEnded;

		class Routine { public MonoBehaviour owner; public IEnumerator body; public object wait; public double until; public int frame; }
		class Timer { public MonoBehaviour owner; public string method; public double at; public float repeat; }

		public static void RegisterScene (string name, Action build) { scenes[name] = build; }

		// Destroys every object not kept by DontDestroyOnLoad, builds the scene and wakes its scripts.
		public static void LoadScene (string name)
		{
			foreach (var o in objects.ToArray ())
				if (!o.destroyed && ReferenceEquals (o.transform.parent, null) && !o.keep) DestroyObject (o);
			building = true;
			try { scenes[name] (); } finally { building = false; }
			loadedLevel = name;
			foreach (var o in objects.ToArray ())
				if (ReferenceEquals (o.transform.parent, null)) Wake (o);
		}

		internal static void LoadLevelAtEndOfFrame (string name) { pendingLevel = name; }

		// Clears every object, routine, timer and contact: a fresh start for a new game run.
		public static void Reset ()
		{
			foreach (var o in objects.ToArray ()) if (!o.destroyed && ReferenceEquals (o.transform.parent, null)) DestroyObject (o);
			objects.Clear (); routines.Clear (); timers.Clear (); contacts.Clear ();
			pendingLevel = null;
			Time.timeScale = 1f;
			Input.Clear ();
		}

		public static void Run (float seconds)
		{
			for (int i = 0, n = (int)Math.Round (seconds / FrameTime); i < n; i++) Frame ();
		}

		public static void Frame ()
		{
			frameCount++;
			Input.NextFrame ();
			RunStarts ();
			double dt = FrameTime * Time.timeScale;
			time += dt;
			Time.deltaTime = (float)dt;
			Time.time = (float)time;
			fixedTime += dt;
			while (fixedTime >= FixedStep - 1e-6) {
				fixedTime -= FixedStep;
				Broadcast ("FixedUpdate");
				StepContacts ();
			}
			Broadcast ("Update");
			StepRoutines (false);
			RunTimers ();
			Broadcast ("LateUpdate");
			StepRoutines (true);
			frameEnded?.Invoke ();
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene (level);
			}
		}

		// Sends a message to the scripts of every active object (OnApplicationPause from the host).
		public static void SendToAll (string message, params object[] args)
		{
			foreach (var mb in Behaviours ()) if (mb.awoken) Call (mb, message, args);
		}

		static IEnumerable<MonoBehaviour> Behaviours ()
		{
			foreach (var o in objects.ToArray ()) {
				if (o.destroyed || !o.activeInHierarchy) continue;
				foreach (var mb in o.components.OfType<MonoBehaviour> ().ToArray ())
					if (!mb.destroyed && mb.enabled && o.activeInHierarchy) yield return mb;
			}
		}

		static void Broadcast (string message)
		{
			foreach (var mb in Behaviours ()) if (mb.started) Call (mb, message);
		}

		static void RunStarts ()
		{
			for (int pass = 0; pass < 100; pass++) {
				var pending = Behaviours ().Where (mb => mb.awoken && !mb.started).ToList ();
				if (pending.Count == 0) return;
				foreach (var mb in pending) {
					if (mb.started) continue;
					mb.started = true;
					if (Call (mb, "Start") is IEnumerator e) StartCoroutine (mb, e);
				}
			}
		}

		internal static object Call (MonoBehaviour mb, string name, params object[] args)
		{
			var key = (mb.GetType (), name);
			if (!methods.TryGetValue (key, out MethodInfo m)) {
				for (Type t = mb.GetType (); t != null && m == null; t = t.BaseType)
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault (x => x.Name == name && x.GetParameters ().Length == args.Length);
				methods[key] = m;
			}
			if (m == null) return null;
			try {
				return m.Invoke (mb, args);
			} catch (TargetInvocationException e) {
				LogException (e.InnerException);
				return null;
			}
		}

		// Exceptions thrown by scripts are logged, and the engine goes on.
		static void LogException (Exception e)
		{
			Console.WriteLine ("[exception] " + e);
		}

		internal static void ComponentAdded (Component c)
		{
			if (!building && c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake (mb);
		}

		static void Wake (MonoBehaviour mb)
		{
			if (!mb.awoken) {
				mb.awoken = true;
				Call (mb, "Awake");
			}
			if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call (mb, "OnEnable");
		}

		// Wakes the scripts of an object tree that has just come into the scene.
		internal static void Wake (GameObject root)
		{
			if (building || !root.activeInHierarchy) return;
			foreach (var mb in root.components.OfType<MonoBehaviour> ().ToArray ())
				if (!mb.awoken) Wake (mb);
			foreach (var child in root.transform.children.ToArray ()) Wake (child.gameObject);
		}

		internal static void ActivationChanged (GameObject root, bool active)
		{
			if (building) return;
			foreach (var mb in root.components.OfType<MonoBehaviour> ().ToArray ()) {
				if (active) Wake (mb);
				else {
					if (mb.enabled && mb.awoken) Call (mb, "OnDisable");
					StopCoroutines (mb);
				}
			}
			foreach (var child in root.transform.children.ToArray ())
				if (child.gameObject.activeSelf) ActivationChanged (child.gameObject, active);
		}

		internal static void EnabledChanged (MonoBehaviour mb, bool enabled)
		{
			if (building) return;
			if (enabled) Wake (mb);
			else if (mb.awoken) Call (mb, "OnDisable");
		}

		/// <summary>
		/// Scripts get OnDisable here but never OnDestroy, which Unity sends to every script of a
		/// destroyed object.
		/// </summary>
		internal static void DestroyObject (GameObject o)
		{
			if (o.activeInHierarchy) ActivationChanged (o, false);
			o.transform.SetParentRaw (null);
			MarkDestroyed (o);
		}

		static void MarkDestroyed (GameObject o)
		{
			o.destroyed = true;
			objects.Remove (o);
			foreach (var c in o.components) c.destroyed = true;
			foreach (var child in o.transform.children) MarkDestroyed (child.gameObject);
		}

		internal static void RemoveComponent (Component c)
		{
			if (c is MonoBehaviour mb && mb.enabled && c.gameObject.activeInHierarchy) Call (mb, "OnDisable");
			c.gameObject.components.Remove (c);
			c.destroyed = true;
		}

		// Coroutines: a routine runs to its first yield at once, then resumes when what it yielded is
		// met: null (next frame), WaitForSeconds (game time), WaitForEndOfFrame, or a WWW (done).
		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator body)
		{
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, body = body };
			routines.Add (r);
			Advance (r);
			return new Coroutine ();
		}

		static void Advance (Routine r)
		{
			bool more;
			try {
				more = r.body.MoveNext ();
			} catch (Exception e) {
				LogException (e);
				more = false;
			}
			if (!more) {
				routines.Remove (r);
				return;
			}
			r.wait = r.body.Current;
			r.frame = frameCount;
			if (r.wait is WaitForSeconds w) r.until = time + w.seconds;
		}

		static void StepRoutines (bool endOfFrame)
		{
			foreach (var r in routines.ToArray ()) {
				if (!routines.Contains (r)) continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) {
					routines.Remove (r);
					continue;
				}
				if ((r.wait is WaitForEndOfFrame) != endOfFrame) continue;
				if (!endOfFrame && r.frame == frameCount) continue;
				if (r.wait is WaitForSeconds && time < r.until - 1e-6) continue;
				// The frame blocks here until the request has finished, while Unity keeps running
				// frames and resumes the coroutine in a later one.
				if (r.wait is WWW www) www.WaitUntilDone ();
				Advance (r);
			}
		}

		internal static void StopCoroutines (MonoBehaviour owner) { routines.RemoveAll (r => r.owner == owner); }

		internal static void AddTimer (MonoBehaviour owner, string method, float delay, float repeat)
		{
			timers.Add (new Timer { owner = owner, method = method, at = time + delay, repeat = repeat });
		}

		internal static void CancelTimers (MonoBehaviour owner, string method)
		{
			timers.RemoveAll (t => t.owner == owner && (method == null || t.method == method));
		}

		static void RunTimers ()
		{
			foreach (var t in timers.ToArray ()) {
				if (!timers.Contains (t) || time < t.at - 1e-6) continue;
				if (t.owner.destroyed) {
					timers.Remove (t);
					continue;
				}
				if (t.repeat > 0f) t.at += t.repeat;
				else timers.Remove (t);
				Call (t.owner, t.method);
			}
		}

		// Trigger contacts: enabled colliders of active objects overlap when their centres are
		// closer than the sum of their radii.
		static void StepContacts ()
		{
			// No rigidbody or isTrigger flag is checked, and every collider is a sphere of the
			// given radius, while Unity sends trigger messages only for trigger colliders where
			// one side has a rigidbody.
			var live = objects.Where (o => o.activeInHierarchy)
				.SelectMany (o => o.components.OfType<Collider> ()).Where (c => c.enabled).ToArray ();
			var now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++) {
					Collider a = live[i], b = live[j];
					if (a.gameObject == b.gameObject) continue;
					if (Vector3.Distance (a.transform.position, b.transform.position) < a.radius + b.radius) now.Add ((a, b));
				}
			foreach (var pair in now.Where (p => !contacts.Contains (p)).ToArray ()) Contact (pair, "OnTriggerEnter");
			foreach (var pair in contacts.Where (p => !now.Contains (p)).ToArray ()) {
				if (live.Contains (pair.Item1) && live.Contains (pair.Item2)) Contact (pair, "OnTriggerExit");
			}
			contacts.Clear ();
			contacts.UnionWith (now);
		}

		static void Contact ((Collider, Collider) pair, string message)
		{
			foreach (var mb in pair.Item1.gameObject.components.OfType<MonoBehaviour> ().ToArray ())
				if (mb.enabled && mb.started && pair.Item1.gameObject.activeInHierarchy) Call (mb, message, pair.Item2);
			foreach (var mb in pair.Item2.gameObject.components.OfType<MonoBehaviour> ().ToArray ())
				if (mb.enabled && mb.started && pair.Item2.gameObject.activeInHierarchy) Call (mb, message, pair.Item1);
		}
	}
}
