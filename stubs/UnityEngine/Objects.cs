// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Lifecycle calls go through Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool Gone (Object o) { return ReferenceEquals (o, null) || o.destroyed; }

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b)
		{
			if (Gone (a) || Gone (b)) return Gone (a) && Gone (b);
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return ReferenceEquals (this, o); }
		public override int GetHashCode () { return base.GetHashCode (); }
		public override string ToString () { return name; }

		public static Object Instantiate (Object original)
		{
			// Only a GameObject can be cloned here, so passing a component fails the cast, while
			// Unity copies the component's object and returns the matching component.
			return ((GameObject)original).Clone (null);
		}

		// The first component of the type on an active object, or null.
		public static Object FindObjectOfType (Type type)
		{
			return Engine.objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components).FirstOrDefault (type.IsInstanceOfType);
		}

		/// <summary>
		/// Destruction happens at once, while Unity's Destroy takes effect after the current
		/// frame's updates.
		/// </summary>
		public static void Destroy (Object o) { DestroyImmediate (o); }

		public static void DestroyImmediate (Object o)
		{
			if (Gone (o)) return;
			if (o is GameObject g) Engine.DestroyObject (g);
			else if (o is Component c) Engine.RemoveComponent (c);
			else o.destroyed = true;
		}

		public static void DontDestroyOnLoad (Object o)
		{
			GameObject g = o as GameObject ?? ((Component)o).gameObject;
			g.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeField = true;
		internal bool keep;
		public string tag = "Untagged";

		public Transform transform { get; }

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeField; } }
		public bool activeInHierarchy
		{
			get { return activeField && !destroyed && (ReferenceEquals (transform.parent, null) || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			if (value == activeField) return;
			bool was = activeInHierarchy;
			activeField = value;
			if (was != activeInHierarchy) Engine.ActivationChanged (this, !was);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			components.Add (c);
			Engine.ComponentAdded (c);
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }
		public T[] GetComponents<T> () { return components.OfType<T> ().ToArray (); }

		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }

		public static GameObject Find (string name)
		{
			// Matches the name only, so a path containing '/' finds nothing, while Unity resolves
			// such a path through the hierarchy.
			return Engine.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			return Engine.objects.Where (o => o.tag == tag && o.activeInHierarchy).ToArray ();
		}

		// A copy of this object, its components and its children, under the given parent.
		internal GameObject Clone (Transform parent)
		{
			var copy = new GameObject (name) { tag = tag, activeField = activeField };
			copy.transform.CopyFrom (transform);
			copy.transform.SetParentRaw (parent);
			foreach (var c in components.Where (c => !(c is Transform))) {
				var cc = c.CloneFor (copy);
				copy.components.Add (cc);
			}
			foreach (var child in transform.children.ToArray ()) child.gameObject.Clone (copy.transform);
			if (ReferenceEquals (parent, null)) Engine.Wake (copy);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
		public Camera camera { get { return gameObject.camera; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public T[] GetComponents<T> () { return gameObject.GetComponents<T> (); }

		internal virtual Component CloneFor (GameObject owner)
		{
			// This is a shallow copy, so fields that point at objects in the original tree still
			// point there, while Unity redirects them to the matching copies.
			var c = (Component)MemberwiseClone ();
			c.gameObject = owner;
			if (c is MonoBehaviour mb) mb.awoken = mb.started = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set {
				if (enabledField == value) return;
				enabledField = value;
				if (this is MonoBehaviour mb && gameObject.activeInHierarchy) Engine.EnabledChanged (mb, value);
			}
		}
	}

	public class Coroutine { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine (this, routine); }
		public void StopAllCoroutines () { Engine.StopCoroutines (this); }
		public void Invoke (string methodName, float time) { Engine.AddTimer (this, methodName, time, 0f); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { Engine.AddTimer (this, methodName, time, repeatRate); }
		public void CancelInvoke () { Engine.CancelTimers (this, null); }
		public void CancelInvoke (string methodName) { Engine.CancelTimers (this, methodName); }
	}

	public class Transform : Component
	{
		Transform parentField;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the world position and rotation, as the engine does.
		public Transform parent
		{
			get { return parentField; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				bool was = gameObject.activeInHierarchy;
				SetParentRaw (value);
				// The local scale is left unchanged, while Unity also adjusts it so that the world
				// scale is kept.
				position = p;
				rotation = r;
				if (was != gameObject.activeInHierarchy) Engine.ActivationChanged (gameObject, !was);
			}
		}

		internal void SetParentRaw (Transform value)
		{
			if (!ReferenceEquals (parentField, null)) parentField.children.Remove (this);
			parentField = value;
			if (!ReferenceEquals (value, null)) value.children.Add (this);
		}

		internal void CopyFrom (Transform t)
		{
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
		}

		public Transform root { get { return ReferenceEquals (parentField, null) ? this : parentField.root; } }

		public Vector3 lossyScale
		{
			get { return ReferenceEquals (parentField, null) ? localScale : Vector3.Scale (parentField.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return ReferenceEquals (parentField, null) ? localPosition : parentField.TransformPoint (localPosition); }
			set { localPosition = ReferenceEquals (parentField, null) ? value : parentField.InverseTransformPoint (value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals (parentField, null) ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = ReferenceEquals (parentField, null) ? value : Quaternion.Inverse (parentField.rotation) * value; }
		}

		public Vector3 TransformPoint (Vector3 p) { return position + rotation * Vector3.Scale (lossyScale, p); }

		public Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 l = Quaternion.Inverse (rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3 (s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}

		// Finds a child by a path of names ("carParent/car"), inactive children included.
		public Transform Find (string path)
		{
			Transform t = this;
			foreach (string part in path.Split ('/')) {
				t = t.children.FirstOrDefault (c => c.name == part);
				if (ReferenceEquals (t, null)) return null;
			}
			return t;
		}
	}
}
