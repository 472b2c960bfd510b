// Stand-in for the Unity engine: the player loop, Time, Input, Debug, Application and
// SceneManager. Host is what the example calls to build scenes, run frames and feed input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Host {
		public const float step = 0.02f;
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<(Object obj, float at)> doomed = new List<(Object, float)> ();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		internal static string sceneName, sceneToLoad;
		static bool loading;
		static float physicsTime;
		public static bool quit;
		/// <summary>What the main camera's OnRenderImage writes each frame.</summary>
		public static RenderTexture screen = new RenderTexture ();

		public static void AddScene (string name, Action build) { scenes [name] = build; }

		/// <summary>Takes an object out of the scene: it gets no messages, is found by no search,
		/// and survives scene loads.</summary>
		public static void Prefab (GameObject go) {
			go.inScene = false;
			objects.Remove (go);
			foreach (var child in go.transform.children) {
				Prefab (child.gameObject);
			}
		}

		public static void Load (string name) {
			SceneManager.LoadScene (name);
			EndFrame ();
		}

		public static void Mouse (float x, float y) { Input.mousePosition = new Vector3 (x, y, 0); }
		public static void Press (int button) { Input.held.Add (button); Input.down.Add (button); }
		public static void Release (int button) { Input.held.Remove (button); Input.up.Add (button); }
		public static void Key (KeyCode key) { Input.keys.Add (key); }

		public static void Frame () {
			// Time moves by a fixed step times timeScale each frame, where Unity's deltaTime is
			// the real length of the last frame.
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			SendAll ("Start");
			// Physics runs in fixed steps, but unlike Unity no FixedUpdate message is sent.
			for (physicsTime += Time.deltaTime; physicsTime >= step - 1e-4f; physicsTime -= step) {
				Physics2D.Step (step);
			}
			EventSystem.Process ();
			SendAll ("Update");
			SendAll ("LateUpdate");
			if (Camera.main) {
				Send (Camera.main.gameObject, "OnRenderImage", new RenderTexture (), screen);
			}
			Input.down.Clear ();
			Input.up.Clear ();
			Input.keys.Clear ();
			EndFrame ();
		}

		static void EndFrame () {
			foreach (var d in doomed.Where (d => d.at <= Time.time).ToList ()) {
				doomed.Remove (d);
				Kill (d.obj);
			}
			if (sceneToLoad != null) {
				objects.Where (g => g.transform.parent == null).ToList ().ForEach (Kill);
				sceneName = sceneToLoad;
				sceneToLoad = null;
				Input.held.Clear ();
				EventSystem.Reset ();
				loading = true;
				scenes [sceneName] ();
				loading = false;
				objects.Where (g => g.transform.parent == null).ToList ().ForEach (Wake);
			}
		}

		internal static void Kill (Object o) {
			if (o.destroyed) {
				return;
			}
			if (o is GameObject g) {
				g.transform.children.ToList ().ForEach (c => Kill (c.gameObject));
				g.components.ToList ().ForEach (Kill);
				g.transform.parent?.children.Remove (g.transform);
				objects.Remove (g);
			} else if (o is Component c) {
				if (c is MonoBehaviour m && m.awoken) {
					Call (m, "OnDestroy");
				}
				c.gameObject.components.Remove (c);
			}
			o.destroyed = true;
		}

		/// <summary>Awake for the behaviours of an active scene object and its children, once.</summary>
		internal static void Wake (GameObject g) {
			if (loading || !g.inScene) {
				return;
			}
			foreach (var m in g.components.OfType<MonoBehaviour> ().ToList ()) {
				if (g.activeInHierarchy && !m.awoken) {
					m.awoken = true;
					Call (m, "Awake");
				}
			}
			foreach (var child in g.transform.children.ToList ()) {
				Wake (child.gameObject);
			}
		}

		static void SendAll (string message) {
			var all = Object.FindObjectsOfType<MonoBehaviour> ().Where (m => m.awoken).ToList ();
			foreach (var m in all) {
				if (!m || !m.enabled || !m.gameObject.activeInHierarchy) {
					continue;
				}
				if (!m.started) {
					m.started = true;
					Call (m, "Start");
				}
				if (message != "Start") {
					Call (m, message);
				}
			}
		}

		/// <summary>A message to every behaviour on one object, such as OnTriggerEnter2D.</summary>
		internal static void Send (GameObject g, string message, params object[] args) {
			foreach (var m in g.components.OfType<MonoBehaviour> ().ToList ()) {
				if (m.awoken && m.enabled) {
					Call (m, message, args);
				}
			}
		}

		static void Call (MonoBehaviour m, string name, params object[] args) {
			var key = (m.GetType (), name);
			if (!methods.TryGetValue (key, out var method)) {
				methods [key] = method = m.GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			try {
				method?.Invoke (m, args);
			} catch (TargetInvocationException e) {
				Console.WriteLine ("Exception in " + m + "." + name + ": " + e.InnerException);
			}
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public enum KeyCode { None = 0, Escape = 27, P = 112 }

	public static class Input {
		internal static HashSet<int> held = new HashSet<int> (), down = new HashSet<int> (), up = new HashSet<int> ();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButton (int button) { return held.Contains (button); }
		public static bool GetMouseButtonDown (int button) { return down.Contains (button); }
		public static bool GetMouseButtonUp (int button) { return up.Contains (button); }
		/// <summary>A key fed by the host is pressed and released within one frame.</summary>
		public static bool GetKeyDown (KeyCode key) { return keys.Contains (key); }
		public static bool GetKeyUp (KeyCode key) { return keys.Contains (key); }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
		/// <summary>
		/// Only prints; Unity's Debug.Break pauses the editor.
		/// </summary>
		public static void Break () { Console.WriteLine ("Debug.Break: play is paused"); }
	}

	public static class Application {
		/// <summary>
		/// Only sets the flag that ends the example's input loop, where Unity closes the player.
		/// </summary>
		public static void Quit () { Host.quit = true; }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		/// <summary>The scene is built again at the end of the frame.</summary>
		public static void LoadScene (string name) { Host.sceneToLoad = name; }
		public static Scene GetActiveScene () { return new Scene { name = Host.sceneName }; }
	}
}
