// Stand-in for the Unity engine: the UI parts the scripts use (Text, Image, Button with onClick,
// RectTransform) and UnityEvent.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	public class RectTransform : Component {
		public enum Axis { Horizontal, Vertical }
		public Vector2 sizeDelta;

		/// <summary>
		/// This stub stores size straight in sizeDelta; in Unity the two match only when the
		/// anchors coincide on that axis.
		/// </summary>
		public void SetSizeWithCurrentAnchors (Axis axis, float size) {
			if (axis == Axis.Horizontal) {
				sizeDelta.x = size;
			} else {
				sizeDelta.y = size;
			}
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public class UnityEvent {
		readonly List<UnityAction> calls = new List<UnityAction> ();
		public void AddListener (UnityAction call) { calls.Add (call); }
		public void Invoke () { calls.ForEach (c => c ()); }
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
		public Color color = Color.white;
	}

	public class Button : Behaviour {
		public class ButtonClickedEvent : UnityEvent {
		}

		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent ();
	}
}
