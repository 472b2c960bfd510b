// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour). A destroyed object compares equal to null, as the scripts expect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int count;
		internal readonly int id = ++count;
		internal bool destroyed;
		public string name;

		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null) && !o.destroyed; }
		public static bool operator == (Object a, Object b) { return a && b ? ReferenceEquals (a, b) : !a && !b; }
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return ReferenceEquals (this, o); }
		public override int GetHashCode () { return id; }
		public override string ToString () { return name; }

		/// <summary>Clones a GameObject (or a component's GameObject) with its children; references
		/// inside the clone point at the clones. Its behaviours get Awake at once.</summary>
		public static T Instantiate<T> (T original) where T : Object {
			var go = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object> ();
			var copy = go.Clone (null, map);
			foreach (var pair in map) {
				if (pair.Key is Component c && !(c is Transform)) {
					Copy (c, (Component)pair.Value, map);
				}
			}
			Host.Wake (copy);
			return (T)map [original];
		}

		static void Copy (Component from, Component to, Dictionary<Object, Object> map) {
			for (var t = from.GetType (); t != typeof (Component); t = t.BaseType) {
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var v = f.GetValue (from);
					// Unlike Unity, which copies only serialized fields, this copies private
					// fields too and skips lists, arrays and other references. A clone therefore
					// keeps the lists its own initializers made.
					if (f.IsDefined (typeof (NonSerializedAttribute)) || !(v == null || v is ValueType || v is string || v is Object)) {
						continue;
					}
					f.SetValue (to, v is Object o && map.TryGetValue (o, out var m) ? m : v);
				}
			}
		}

		public static void Destroy (Object obj, float t = 0) {
			if (!ReferenceEquals (obj, null)) {
				Host.doomed.Add ((obj, Time.time + t));
			}
		}

		public static void DestroyImmediate (Object obj) {
			if (!ReferenceEquals (obj, null)) {
				Host.Kill (obj);
			}
		}

		public static T[] FindObjectsOfType<T> () {
			return Host.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ()).ToArray ();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool inScene = true;
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject (string name = "GameObject") {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add (transform);
			Host.objects.Add (this);
		}

		/// <summary>
		/// Unlike Unity, no OnEnable or OnDisable is sent, and turning an object off calls nothing.
		/// </summary>
		public void SetActive (bool value) {
			activeSelf = value;
			if (value) {
				Host.Wake (this);
			}
		}

		public T AddComponent<T> () where T : Component { return (T)Add (typeof (T)); }

		internal Component Add (Type type) {
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			components.Add (c);
			Host.Wake (this);
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }

		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> ().FirstOrDefault (); }

		/// <summary>Inactive objects are skipped.</summary>
		public T[] GetComponentsInChildren<T> () {
			if (!activeInHierarchy) {
				return new T[0];
			}
			return components.OfType<T> ().Concat (transform.children.SelectMany (c => c.gameObject.GetComponentsInChildren<T> ())).ToArray ();
		}

		/// <summary>Starts at this object itself.</summary>
		public T GetComponentInParent<T> () {
			for (var t = transform; t != null; t = t.parent) {
				var c = t.gameObject.GetComponent<T> ();
				if (c != null) {
					return c;
				}
			}
			return default (T);
		}

		internal GameObject Clone (Transform parent, Dictionary<Object, Object> map) {
			// The clone keeps the original's name, where Unity adds "(Clone)".
			var go = new GameObject (name) { activeSelf = activeSelf };
			go.transform.parent = parent;
			go.transform.localPosition = transform.localPosition;
			go.transform.localEulerAngles = transform.localEulerAngles;
			go.transform.localScale = transform.localScale;
			map [this] = go;
			map [transform] = go.transform;
			foreach (var c in components.Where (c => !(c is Transform))) {
				var n = (Component)Activator.CreateInstance (c.GetType ());
				n.gameObject = go;
				go.components.Add (n);
				map [c] = n;
			}
			foreach (var child in transform.children.ToList ()) {
				child.gameObject.Clone (go.transform, map);
			}
			return go;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return gameObject.GetComponentsInChildren<T> (); }
		public T GetComponentInParent<T> () { return gameObject.GetComponentInParent<T> (); }
		public override string ToString () { return gameObject.name + " (" + GetType ().Name + ")"; }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	/// <summary>Its message methods (Awake, Start, Update, ...) are called by name.</summary>
	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute {
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class TextAreaAttribute : Attribute {
		public TextAreaAttribute (int minLines, int maxLines) {
		}
	}
}
